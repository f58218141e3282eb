/*
 * Plays one-shot effects and voices and mixes layered background music. Start creates one looping,
 * silent AudioSource per MusicArray clip and reads a CSV table from musicBoardText; PlayMusic
 * picks a column of that table as the current composition and writes each layer's target volume
 * into VolumeBoard. Once StartFade's 2 s delay sets CanCheck, Update runs CheckGameMode every
 * frame, easing the menu music, the layers and EndMusic toward volumes chosen by the game mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager> {

    // AudioArray clips called by name.
    public enum SoundsEffectCollection { FinalfxB = 8 }

    //Var à modifier
    public int CompoChangeOccurence = 3;
    public float MusicVolume = .3f;
    public float MenuVolume = .3f;
    public float SFXVolume = .5f;
    public float smoothTime = 2f;

    internal int RetryOccurence;
    private int changeOccurence;

    public GameObject AudioSourcePrefab;
    public AudioClip[] AudioArray;
    public AudioClip[] VoiceArray;
    public AudioClip[] MusicArray;
    public Transform MusicContainer;
    public Transform SFXContainer;
    public Transform VoiceContainer;

    private float yVelocity;
    public int CompoIndex;
    AudioClip CurrentSound;
    private bool isChanging;

    void Start () {
        changeOccurence = -1;

        MusicSources = new List<AudioSource>();
        // All layers start in the same frame at volume 0 and loop, so a composition is formed only
        // by changing volumes; priority is 128 + 2 × index (0 gives 128, 3 gives 134), and in
        // Unity a higher number is a lower priority.
        for (int i = 0; i < MusicArray.Length; i++) {
            GameObject tempMusic = Instantiate(AudioSourcePrefab) as GameObject;
            tempMusic.transform.parent = MusicContainer;
            Utils.Reset(tempMusic.transform);
            tempMusic.audio.clip = MusicArray[i];
            tempMusic.name = MusicArray[i].name;
            tempMusic.audio.Play();
            tempMusic.audio.volume = 0;
            tempMusic.audio.loop = true;
            tempMusic.audio.priority = 128 + (i * 2);

            MusicSources.Add(tempMusic.audio);
            // One entry is added per source, so VolumeBoard[i] is the target volume for
            // MusicSources[i].
            VolumeBoard.Add(0f);
        }

        boardString = CSVReader.SplitCsvGrid(musicBoardText.text);

        for (int row = 1; row < VolumeBoard.Count + 1; row++) {
            VolumeBoard[row - 1] = float.Parse(boardString[2, row]) / 100f * MusicVolume;
        }

        for (int i = 1; i < VolumeBoard.Count + 1; i++) {
            VolumeBoard[i - 1] = 0f;
        }
    }

    void ReadCompo () {
        // Each frame moves a layer 10 × deltaTime of the way to its target: at 60 fps about a
        // sixth, so from 0 toward 0.15 the first frame gives 0.025.
        for (int i = 0; i < MusicSources.Count; i++) {
            if (MusicSources[i].volume != VolumeBoard[i]) {
                MusicSources[i].volume = Mathf.Lerp(MusicSources[i].volume, VolumeBoard[i], 10 * Time.deltaTime);
            }
        }
    }

    public void AddSFX (int _audio, bool SFX, bool _pitchModif = false, float pitch = 0) {
        // Effects come from AudioArray under SFXContainer and voices from VoiceArray under
        // VoiceContainer; nothing plays while the matching container is inactive.
        if (SFX == true && SFXContainer.gameObject.activeSelf == true) {
            AddSourceAndPlay(Singleton<SoundManager>.Instance.AudioArray[_audio], SFXContainer, _pitchModif, pitch);
        } else if (SFX == false && VoiceContainer.gameObject.activeSelf == true) {
            AddSourceAndPlay(Singleton<SoundManager>.Instance.VoiceArray[_audio], VoiceContainer, _pitchModif, pitch);
        }
    }

    public void AddSFX (int[] _range, bool SFX, bool _pitchModif = false, float pitch = 0) {
        if (SFX == true && SFXContainer.gameObject.activeSelf == true) {
            // Integer Random.Range excludes its upper bound, so every index of _range can be
            // chosen and none past its end.
            int temp = _range[UnityEngine.Random.Range(0, _range.Length)];
            AddSourceAndPlay(Singleton<SoundManager>.Instance.AudioArray[temp], SFXContainer, _pitchModif, pitch);
        } else if (SFX == false && VoiceContainer.gameObject.activeSelf == true) {
            int temp = _range[UnityEngine.Random.Range(0, _range.Length)];
            AddSourceAndPlay(Singleton<SoundManager>.Instance.VoiceArray[temp], VoiceContainer, _pitchModif, pitch);
        }
    }

    /// <summary>
    /// Voice 2 or 3 plays when the countdown is 0, then the countdown becomes 3, 4 or 5: with 4,
    /// the next four calls only count down and the fifth plays; ResetOccurence makes the next call
    /// play.
    /// </summary>
    public void PlayRetry () {
        if (RetryOccurence == 0) {
            AddSFX(new int[] { 2, 3 }, false);
            RetryOccurence = Random.Range(3, 6);
        } else {
            RetryOccurence--;
        }
    }

    public void ResetOccurence () {
        RetryOccurence = 0;
    }

    public void StartFade () {
        StartCoroutine(Fade());
    }

    IEnumerator Fade () {
        yield return new WaitForSeconds(2f);
        CanCheck = true;
    }

    void Update () {
        if (CanCheck == true) {
            CheckGameMode();
        }
    }

    public void PlayMusic () {
        if (changeOccurence >= 0) {
            changeOccurence--;
        } else {

            // Columns are drawn from 1 up to but not including GetUpperBound(0); with fewer than 3
            // unlocked levels column 2 is forced, and the loop rerolls until the column differs
            // from the current one.
            int temp = Random.Range(1, boardString.GetUpperBound(0));
            if (Singleton<SaveManager>.Instance.UnlockedLevels < 3) {
                temp = 2;
            }
            while (temp == CompoIndex) {
                temp = Random.Range(1, boardString.GetUpperBound(0));
            }
            CompoIndex = temp;

            changeOccurence = CompoChangeOccurence;
            for (int row = 1; row < VolumeBoard.Count + 1; row++) {
                // Target volume is the cell percentage scaled by MusicVolume: a cell of 50 with
                // MusicVolume 0.3 gives 0.15; rows 1 onward map to layers 0 onward.
                VolumeBoard[row - 1] = float.Parse(boardString[CompoIndex, row]) / 100f * MusicVolume;
            }
        }
    }

    //Lerp to fade out
    public void CheckGameMode () {
        // In Game and TransitionMenu the menu music fades out, layers follow VolumeBoard and
        // EndMusic drops faster (rate 10 against 2).
        if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game || Singleton<GameController>.Instance.GameMode == GameController.GameModes.TransitionMenu) {
            if (MusicContainer.audio.volume != 0) {
                MusicContainer.audio.volume = Mathf.Lerp(MusicContainer.audio.volume, 0f, 2f * Time.deltaTime);

            }

            ReadCompo();

            if (EndMusic.volume != 0) {
                EndMusic.volume = Mathf.Lerp(EndMusic.volume, 0f, 10f * Time.deltaTime);
            }

        } else if (Singleton<GameController>.Instance.GameMode == GameController.GameModes.EndGame || Singleton<GameController>.Instance.GameMode == GameController.GameModes.EndGameCredits) {
            if (MusicContainer.audio.volume != 0) {
                MusicContainer.audio.volume = Mathf.Lerp(MusicContainer.audio.volume, 0f, 2f * Time.deltaTime);

            }

            // In end modes and menus the layers fade to 0 and changeOccurence resets to -1, so the
            // next PlayMusic picks a new composition at once.
            changeOccurence = -1;

            for (int i = 0; i < MusicSources.Count; i++) {
                MusicSources[i].volume = Mathf.Lerp(MusicSources[i].volume, 0, 2 * Time.deltaTime);
            }

        } else {
            // Menu modes fade EndMusic out and raise the menu music toward MenuVolume.
            if (EndMusic.volume != 0) {
                EndMusic.volume = Mathf.Lerp(EndMusic.volume, 0f, 10f * Time.deltaTime);
            }

            if (MusicContainer.audio.volume != MenuVolume) {
                MusicContainer.audio.volume = Mathf.Lerp(MusicContainer.audio.volume, MenuVolume, 2f * Time.deltaTime);
            }

            changeOccurence = -1;
            for (int i = 0; i < MusicSources.Count; i++) {
                MusicSources[i].volume = Mathf.Lerp(MusicSources[i].volume, 0, 2 * Time.deltaTime);
            }
        }

    }

    private void AddSourceAndPlay (AudioClip _clip, Transform _parent, bool _pitchModif, float pitch = 0) {
        GameObject temp = Instantiate(AudioSourcePrefab) as GameObject;
        temp.audio.PlayOneShot(_clip);

        if (_pitchModif == true) {
            // A pitch of 0 means none was given, so the prefab's pitch is shifted by a random
            // amount within ±0.2; the destroy delay below divides by the final pitch, e.g. a 1 s
            // clip at pitch 0.5 is removed after 2.01 s.
            if (pitch == 0) {
                temp.audio.pitch += UnityEngine.Random.Range(-.2f, .2f);
            } else {
                temp.audio.pitch = pitch;
            }
        }
        temp.transform.parent = _parent;
        temp.transform.localPosition = Vector3.zero;
        // The source object is removed 10 ms after the clip ends at its pitch, so each effect
        // costs one short-lived object.
        Destroy(temp, _clip.length / temp.audio.pitch + .01f);
    }

    [HideInInspector]
    public List<AudioSource> MusicSources;
    //allow to access musics
    public List<float> VolumeBoard;
    //allow to check volume
    public TextAsset musicBoardText;
    /// <summary>
    /// Indexed [column, row]: the column selects a composition and the row a layer; row 0 is never
    /// read as a volume.
    /// </summary>
    public string[,] boardString;
    public float[,] boardFloat;
    /// <summary>
    /// Only ever faded toward 0 in this class.
    /// </summary>
    public AudioSource EndMusic;
    /// <summary>
    /// Stays false until Fade completes, so CheckGameMode does not run until 2 s after StartFade.
    /// </summary>
    internal bool CanCheck;
}
