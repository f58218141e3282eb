/*
 * Restores the player's options from GLPlayerPrefs under the "Option" namespace when the object
 * wakes, and pushes each flag to where it takes effect: TextMesh colors, whether audio containers
 * are active, QualitySettings, the gyroscope and CameraController's VSync flag. Each On* method is
 * a toggle handler that flips one flag, applies the same effects at once and writes the new value
 * back. A stored version string is checked first, and a mismatch or absence wipes the stored
 * prefs, so each option below then falls to its default. The public bools are the live state the
 * toggles read.
 */
using UnityEngine;
using System.Collections;
using Gamelogic;
using Holoville.HOTween;

public class OptionManager : Singleton<OptionManager> {

    // Keys && strings
    private const string OptionNameSpace = "Option";
    private const string AAKey = "AASMOOTH8X";
    private const string InfoKey = "Info";
    private const string SoundKey = "Sound";
    private const string MusicKey = "Music";
    private const string VoicesKey = "Voices";
    private const string VSyncKey = "VSync";
    private const string GyroKey = "Gyro";
    private const string HintKey = "Hints";
    /// <summary>
    /// Compared by string equality with the stored "VERSION_NUMBER" entry; after the wipe the new
    /// value is stored, so the deletion happens once per change, not on every start.
    /// </summary>
    private const string VERSION_NUMBER = "2"; // change that to delete previous save

    //Text
    public TextMesh AAText;
    public TextMesh InfoText;
    public TextMesh SoundText;
    public TextMesh MusicText;
    public TextMesh VoicesText;
    public TextMesh VSyncText;
    public TextMesh GyroText;
    public TextMesh HintText;

    //Text Color
    public Color Active;
    /// <summary>
    /// Each option's TextMesh is painted Active while its flag is on and Deactive while it is off.
    /// </summary>
    public Color Deactive;

    //Bool
    public bool AAbool;
    public bool Infobool;
    public bool Soundbool;
    public bool Musicbool;
    public bool VoicesBool;
    public bool Vsyncbool;
    public bool Gyrobool;
    public bool HintBool;

    //Animation
    public GameObject InfoToModify;
    public GameObject InfoToMofify2;
    public GameObject SoundContainer;
    public GameObject MusicContainer;
    public GameObject EndMusicContainer;
    public GameObject VoiceContainer;

    /// <summary>
    /// Loading in Awake applies options before any Start runs; LoadPrefs dereferences
    /// CameraController's instance and every TextMesh and container it uses, so those must already
    /// be assigned and reachable.
    /// </summary>
    private void Awake () {
        LoadPrefs();
    }

    public void LoadPrefs () {

        //Version
        if (GLPlayerPrefs.HasKey(OptionNameSpace, "VERSION_NUMBER")) {
            if (GLPlayerPrefs.GetString(OptionNameSpace, "VERSION_NUMBER") != VERSION_NUMBER) {
                GLPlayerPrefs.DeleteAll();
                GLPlayerPrefs.SetString(OptionNameSpace, "VERSION_NUMBER", VERSION_NUMBER);
            }
        } else {
            GLPlayerPrefs.DeleteAll();
            GLPlayerPrefs.SetString(OptionNameSpace, "VERSION_NUMBER", VERSION_NUMBER);
        }

        //Sound
        if (GLPlayerPrefs.HasKey(OptionNameSpace, SoundKey)) {
            Soundbool = GLPlayerPrefs.GetBool(OptionNameSpace, SoundKey);

            if (Soundbool == true) {
                SoundContainer.SetActive(true);
                SoundText.color = Active;
            } else {
                SoundContainer.SetActive(false);
                SoundText.color = Deactive;
            }
        } else {
            Soundbool = true;
            GLPlayerPrefs.SetBool(OptionNameSpace, SoundKey, Soundbool);
            SoundContainer.SetActive(true);
            SoundText.color = Active;
        }

        //Music
        if (GLPlayerPrefs.HasKey(OptionNameSpace, MusicKey)) {
            Musicbool = GLPlayerPrefs.GetBool(OptionNameSpace, MusicKey);

            if (Musicbool == true) {
                MusicContainer.SetActive(true);
                // The end-music container is switched together with the main music container under
                // the same flag.
                EndMusicContainer.SetActive(true);
                MusicText.color = Active;
            } else {
                MusicContainer.SetActive(false);
                EndMusicContainer.SetActive(false);
                MusicText.color = Deactive;
            }
        } else {
            Musicbool = true;
            GLPlayerPrefs.SetBool(OptionNameSpace, MusicKey, Musicbool);
            MusicContainer.SetActive(true);
            EndMusicContainer.SetActive(true);
            MusicText.color = Active;
        }

        //Voice
        if (GLPlayerPrefs.HasKey(OptionNameSpace, VoicesKey)) {
            VoicesBool = GLPlayerPrefs.GetBool(OptionNameSpace, VoicesKey);

            if (VoicesBool == true) {
                VoiceContainer.SetActive(true);
                VoicesText.color = Active;
            } else {
                VoiceContainer.SetActive(false);
                VoicesText.color = Deactive;
            }
        } else {
            VoicesBool = true;
            GLPlayerPrefs.SetBool(OptionNameSpace, VoicesKey, VoicesBool);
            VoiceContainer.SetActive(true);
            VoicesText.color = Active;
        }

        //Hint
        if (GLPlayerPrefs.HasKey(OptionNameSpace, HintKey)) {
            HintBool = GLPlayerPrefs.GetBool(OptionNameSpace, HintKey);

            if (HintBool == true) {
                HintText.color = Active;
            } else {
                HintText.color = Deactive;
            }
        } else {
            HintBool = true;
            GLPlayerPrefs.SetBool(OptionNameSpace, HintKey, HintBool);
            HintText.color = Active;
        }

        //Vsync
        if (GLPlayerPrefs.HasKey(OptionNameSpace, VSyncKey)) {
            Vsyncbool = GLPlayerPrefs.GetBool(OptionNameSpace, VSyncKey);

            if (Vsyncbool == true) {
                VSyncText.color = Active;
                QualitySettings.vSyncCount = 0;
            } else {
                VSyncText.color = Deactive;
                QualitySettings.vSyncCount = 1;
            }

            // CameraController receives the flag itself, not the vSyncCount value.
            Singleton<CameraController>.Instance.VSync = Vsyncbool;
        } else {
            Vsyncbool = false;
            QualitySettings.vSyncCount = 1;
            GLPlayerPrefs.SetBool(OptionNameSpace, VSyncKey, Vsyncbool);
            Singleton<CameraController>.Instance.VSync = Vsyncbool;
            VSyncText.color = Deactive;
        }


        //Gyro
        if (GLPlayerPrefs.HasKey(OptionNameSpace, GyroKey)) {
            Gyrobool = GLPlayerPrefs.GetBool(OptionNameSpace, GyroKey);

            if (Gyrobool == true) {
                GyroText.color = Active;
            } else {
                GyroText.color = Deactive;
            }
            Input.gyro.enabled = Gyrobool;

        } else {
            Gyrobool = false;
            GLPlayerPrefs.SetBool(OptionNameSpace, GyroKey, Gyrobool);
            Input.gyro.enabled = Gyrobool;

            GyroText.color = Deactive;
        }

        //AA
        if (GLPlayerPrefs.HasKey(OptionNameSpace, AAKey)) {
            AAbool = GLPlayerPrefs.GetBool(OptionNameSpace, AAKey);

            if (AAbool == true) {
                QualitySettings.antiAliasing = 8;
                AAText.color = Active;
            } else {
                QualitySettings.antiAliasing = 0;
                AAText.color = Deactive;
            }
        }
    }

    /// <summary>
    /// The anti-aliasing flag is written here and applied again by LoadPrefs at the next start,
    /// after the quality change and the quit.
    /// </summary>
    public void OnAA () {
        if (AAbool == true) {
            //Quality
            QualitySettings.antiAliasing = 0;

            //Text
            AAText.color = Deactive;

            AAbool = false;
        } else {
            //Quality
            QualitySettings.antiAliasing = 8;

            //Text
            AAText.color = Active;

            AAbool = true;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, AAKey, AAbool);
        // Re-applying the current quality level with expensive changes allowed pushes the new
        // sample count through, then Wait quits the application 0.1 s later.
        QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel(), true);
        StartCoroutine(Wait());
    }

    IEnumerator Wait () {
        yield return new WaitForSeconds(.1f);
        Application.Quit();
    }

    /// <summary>
    /// Toggle handlers from here down share one shape: flip the flag, apply its effect and text
    /// color, then persist, so calling one twice restores the starting state.
    /// </summary>
    public void OnSound () {
        if (Soundbool == true) {
            SoundContainer.SetActive(false);
            SoundText.color = Deactive;
            Soundbool = false;
        } else {
            SoundContainer.SetActive(true);
            SoundText.color = Active;
            Soundbool = true;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, SoundKey, Soundbool);
    }

    public void OnMusic () {
        if (Musicbool == true) {
            Musicbool = false;
            MusicContainer.SetActive(false);
            EndMusicContainer.SetActive(false);
            MusicText.color = Deactive;
        } else {
            Musicbool = true;
            MusicContainer.SetActive(true);
            EndMusicContainer.SetActive(true);
            // Only the on branch calls Play on the music container's AudioSource; the off branch
            // just deactivates the objects.
            MusicContainer.audio.Play();
            MusicText.color = Active;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, MusicKey, Musicbool);
    }

    public void OnVoices () {
        if (VoicesBool == true) {
            VoicesBool = false;
            VoiceContainer.SetActive(false);
            VoicesText.color = Deactive;
        } else {
            VoicesBool = true;
            VoiceContainer.SetActive(true);
            VoicesText.color = Active;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, VoicesKey, VoicesBool);
    }

    /// <summary>
    /// Uses the same mapping as LoadPrefs (true gives vSyncCount 0, false gives 1) and updates
    /// CameraController too, so both stay in step with the stored flag.
    /// </summary>
    public void OnVSync () {
        if (Vsyncbool == true) {
            Vsyncbool = false;
            QualitySettings.vSyncCount = 1;

            VSyncText.color = Deactive;
        } else {
            Vsyncbool = true;
            QualitySettings.vSyncCount = 0;

            VSyncText.color = Active;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, VSyncKey, Vsyncbool);
        Singleton<CameraController>.Instance.VSync = Vsyncbool;
    }

    public void OnGyro () {
        if (Gyrobool == true) {
            Gyrobool = false;
            GyroText.color = Deactive;
        } else {
            Gyrobool = true;
            GyroText.color = Active;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, GyroKey, Gyrobool);
        Input.gyro.enabled = Gyrobool;
    }

    /// <summary>
    /// Hints change only the text color and the stored flag here.
    /// </summary>
    public void OnHint () {
        if (HintBool == true) {
            HintBool = false;
            HintText.color = Deactive;
        } else {
            HintBool = true;
            HintText.color = Active;
        }

        GLPlayerPrefs.SetBool(OptionNameSpace, HintKey, HintBool);
    }
}
