/*
 * Keeps the player's statistics, unlocked level count and pass count, loading them from
 * GLPlayerPrefs under "Stats" at Start. Each frame it adds play time and counts taps, and every 5
 * seconds it refreshes the stats text and saves the counters. Passes skip a level: OnBypass opens
 * a native yes/no dialog whose answer arrives in OnDialogClosed, which spends one pass and unlocks
 * one more level. The pass count is clamped to 0–9 wherever it is loaded or changed.
 */
using UnityEngine;
using Gamelogic;

public class SaveManager : Singleton<SaveManager> {
    internal const string StatsNameSpace = "Stats";

    public int NumberOfRebounds;
    public int NumberOfDeaths;
    public int NumberOfTaps;
    public float TimePlayed;
    public int UnlockedLevels;
    public int Bypasses;
    public TextMesh StatText;
    public TextMesh StartText;
    private float _updateTimer;
    public TextMesh BypassText;
    private MobileNativeDialog BypassDialog;
    private MobileNativeMessage BypassMsg;

    private float _time = 5f;

    void Start () {
        LoadStats();
        UpdateText();
        BypassText.text = "x" + Bypasses;
    }

    void Update () {
        // Time.deltaTime is scaled time, added on every frame this component updates, whatever the
        // game mode.
        TimePlayed += Time.deltaTime;

        if (Input.GetMouseButtonDown(0)) {
            NumberOfTaps++;
        }

        // _updateTimer starts at 0, so the first Update refreshes and saves at once; after that it
        // counts down from _time (5 s).
        if (_updateTimer > 0) {
            _updateTimer -= Time.deltaTime;
        } else {
            _updateTimer = _time;
            UpdateText();
            SaveStats();

        }
    }

    public void OnBypass () {
        // Below the cap the dialog names the level to unlock as UnlockedLevels + 2, so with 4
        // unlocked it reads n°6; at 99 or more unlocked no dialog opens and only the achievement
        // event is sent.
        if (UnlockedLevels <= 98) {
            if (Bypasses > 0) {
                BypassDialog = new MobileNativeDialog("Skip a Level ?", "Would you like to use a Pass to unlock the next Level? (n°" + (UnlockedLevels + 2).ToString() + ")" + "\n" + "You have " + Bypasses.ToString() + " Passes left.");
                // No pass is spent here; OnDialogClosed does that once the player answers.
                BypassDialog.OnComplete += OnDialogClosed;
            } else {
                BypassMsg = new MobileNativeMessage("No Passes Left", "You have no Passes left. Ask some help or relax a moment and try again later.");
            }
        } else {
            Singleton<EventManager>.Instance.UnlockEvent("ACHIEVEMENT_ID_PLACEHOLDER");
        }
        BypassText.text = "x" + Bypasses;
    }

    public void OnDialogClosed (MNDialogResult result) {
        switch (result) {
            case MNDialogResult.YES:
                Bypasses -= 1;
                // OnBypass opens the dialog only with at least one pass, so after this decrement
                // and clamp the count stays between 0 and 9.
                Bypasses = Mathf.Clamp(Bypasses, 0, 9);
                UnlockedLevels += 1;
                // UnlockedLevels and Bypasses are written at once here, in AddPass and in
                // UnlockLevel, because SaveStats does not write them.
                GLPlayerPrefs.SetInt(StatsNameSpace, "UnlockedLevels", UnlockedLevels);
                GLPlayerPrefs.SetInt(StatsNameSpace, "Bypasses", Bypasses);
                Singleton<LevelSelectionManager>.Instance.CheckLockedLevels();

                Singleton<EventManager>.Instance.UsePass();
                Singleton<EventManager>.Instance.UnlockEvent("ACHIEVEMENT_ID_PLACEHOLDER");
                break;

            case MNDialogResult.NO:

                break;

            default:
                break;
        }
        BypassText.text = "x" + Bypasses;
    }

    public void AddPass () {
        Bypasses++;
        // Passes beyond 9 are dropped: adding one at 9 leaves 9.
        Bypasses = Mathf.Clamp(Bypasses, 0, 9);
        GLPlayerPrefs.SetInt(StatsNameSpace, "Bypasses", Bypasses);
        BypassText.text = "x" + Bypasses;
    }

    public void SaveStats () {
        GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfRebounds", NumberOfRebounds);
        GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfDeaths", NumberOfDeaths);
        GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfTaps", NumberOfTaps);
        GLPlayerPrefs.SetFloat(StatsNameSpace, "Time", TimePlayed);

    }

    public void UnlockLevel () {
        // Only raises the count: with the current level at index 5 and 4 unlocked it becomes 6,
        // with 8 unlocked it stays 8.
        if (Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel + 1 > UnlockedLevels) {
            UnlockedLevels = Singleton<LevelSelectionManager>.Instance.IndexOfCurrentLevel + 1;
            GLPlayerPrefs.SetInt(StatsNameSpace, "UnlockedLevels", UnlockedLevels);
            Singleton<LevelSelectionManager>.Instance.CheckLockedLevels();
        }

        // GetCurrentStack and the label update run even when nothing new was unlocked.
        Singleton<LevelSelectionManager>.Instance.GetCurrentStack();

        if (UnlockedLevels == 0) {
            StartText.text = "START";
        } else {
            StartText.text = "CONTINUE";
        }

    }


    public void LoadStats () {
        if (GLPlayerPrefs.HasKey(StatsNameSpace, "NumberOfRebounds")) {
            NumberOfRebounds = GLPlayerPrefs.GetInt(StatsNameSpace, "NumberOfRebounds");
        } else {
            NumberOfRebounds = 0;
            GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfRebounds", NumberOfRebounds);
        }

        if (GLPlayerPrefs.HasKey(StatsNameSpace, "NumberOfDeaths")) {
            NumberOfDeaths = GLPlayerPrefs.GetInt(StatsNameSpace, "NumberOfDeaths");
        } else {
            NumberOfDeaths = 0;
            GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfDeaths", NumberOfDeaths);
        }

        if (GLPlayerPrefs.HasKey(StatsNameSpace, "NumberOfTaps")) {
            NumberOfTaps = GLPlayerPrefs.GetInt(StatsNameSpace, "NumberOfTaps");
        } else {
            NumberOfTaps = 0;
            GLPlayerPrefs.SetInt(StatsNameSpace, "NumberOfTaps", NumberOfTaps);
        }

        if (GLPlayerPrefs.HasKey(StatsNameSpace, "UnlockedLevels")) {
            UnlockedLevels = GLPlayerPrefs.GetInt(StatsNameSpace, "UnlockedLevels");
            StartText.text = "CONTINUE";
        } else {
            UnlockedLevels = 0;
            StartText.text = "START";
            GLPlayerPrefs.SetInt(StatsNameSpace, "UnlockedLevels", UnlockedLevels);
        }

        // This value check overrides the label chosen from key presence, so a stored count of 0
        // still shows START.
        if (UnlockedLevels == 0) {
            StartText.text = "START";
        } else {
            StartText.text = "CONTINUE";
        }

        if (GLPlayerPrefs.HasKey(StatsNameSpace, "Time")) {
            TimePlayed = GLPlayerPrefs.GetFloat(StatsNameSpace, "Time");
        } else {
            TimePlayed = 0;
            GLPlayerPrefs.SetFloat(StatsNameSpace, "Time", TimePlayed);
        }
        if (GLPlayerPrefs.HasKey(StatsNameSpace, "Bypasses")) {
            Bypasses = GLPlayerPrefs.GetInt(StatsNameSpace, "Bypasses");
            // A stored pass count is clamped to 0–9 on load; a missing one starts at 3 and is
            // written back.
            Bypasses = Mathf.Clamp(Bypasses, 0, 9);
        } else {
            Bypasses = 3;
            GLPlayerPrefs.SetInt(StatsNameSpace, "Bypasses", Bypasses);
        }
    }


    public void UpdateText () {
        // Minutes come from integer division after the cast: 125.7 s becomes 125 / 60 = 2.
        StatText.text = NumberOfRebounds.ToString() + "\n" + NumberOfDeaths.ToString() + "\n" + NumberOfTaps.ToString() + "\n" + ((int)TimePlayed / 60).ToString() + "\n";
    }
}
