/*
 * Records and replays input sessions for the magic wand. Once Start finds the MagicWand, it hands
 * itself to the wand as recorder. In Record mode, the record calls and the global game events
 * append timestamped entries to a GameplaySession, which is saved when game logic stops. In the
 * replay modes, Start loads a named file or the newest one and finds the recorded GAME_START time.
 * FixedUpdate then feeds each mouse entry to the wand when it falls due, measured from the moment
 * level physics starts. Along the way it pulls Valnerel back onto the recorded path when he drifts
 * too far.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameplayRecorder : MonoBehaviour {
    public bool create = false;
    private MagicWand wand;

    //for recording
    private float startDelta = -1;
    public RecordMode mode = RecordMode.None;
    private GameplaySession recordSession;

    //for playback
    public string replayFile = string.Empty;
    private GameplaySession replaySession;
    /// <summary>
    /// Index of the next entry to replay. Entries before it have already been applied.
    /// </summary>
    private uint nextReplayIndex = 0;
    private float replayStartDelta;
    private Dictionary<int,MagicLine> replayElementGroupMap = new Dictionary<int, MagicLine>();
    private Dictionary<int,GameObject> replayElementGameObject = new Dictionary<int, GameObject>();
    private Dictionary<uint, MagicLine> replayGroupMap = new Dictionary<uint, MagicLine>();
    /// <summary>
    /// May stay null when no ValnerelController exists, in which case replay skips the position
    /// correction.
    /// </summary>
    private ValnerelController valnerelController;

    public void Start()
    {
        create = false;

        if (!create)
        {
            enabled = false;
            return;
        }
        if (!internRegister())
        {
            enabled = false;
            return;
        }
        if (mode == RecordMode.Record)
        {
            recordSession = new GameplaySession();

        }
        if (mode == RecordMode.Replay || mode == RecordMode.ReplayLast)
        {
            replaySession = new GameplaySession();
            // Adds .nrec only when replayFile lacks it, so "level1" and "level1.nrec" both load
            // level1.nrec from the persistent data folder.
            string path = replaySession.getBasePath() + replayFile + (replayFile.EndsWith(".nrec") ? string.Empty : ".nrec");
            if (mode == RecordMode.ReplayLast)
            {
                // ReplayLast ignores replayFile. With no recordings, the path is empty, load finds
                // no file, and the session stays empty.
                path = findLastReplay(replaySession.getBasePath());
            }
            replaySession.load(path);
            // If several GAME_START entries exist, the last one sets the time origin.
            for (int i = 0; i < replaySession.used; ++i)
            {
                if (replaySession.elements[i].what == GameplaySessionElementType.GAME_START)
                {
                    replayStartDelta = replaySession.elements[i].when;
                }
            }
        }
    }

    // The newest recording in the folder, the one GameplaySession.save wrote last; empty when there is none.
    private string findLastReplay(string path)
    {
        return Directory.GetFiles(path, "*.nrec").OrderBy(File.GetLastWriteTimeUtc).LastOrDefault() ?? string.Empty;
    }

    private bool internRegister()
    {
        // Returns false when there is no object named MagicWand or it has no MagicWand component,
        // and Start then disables this recorder.
        GameObject wandObject = GameObject.Find("MagicWand");
        if (wandObject == null)
        {
            return false;
        }
        wand = wandObject.GetComponent<MagicWand>();
        if (wand == null)
        {
            return false;
        }
        wand.recorder = this;
        valnerelController = FindObjectOfType<ValnerelController>();
        return true;
    }

    /// <summary>
    /// Only x and y come from the entry. The Vector3 built here sets z to 0.
    /// </summary>
    private void updateValnerelPositionIfNeeded(ref GameplaySessionElement el)
    {
        if (!valnerelController)
        {
            return;
        }
        // Valnerel is snapped only when more than 5 units off the recorded position.
        float updateTreshold = 5.0f;
        var valnerelPos = new Vector2(el.valnerelX, el.valnerelY);
        var vecDiff = (((Vector2)valnerelController.transform.position) - valnerelPos);
        float diff = vecDiff.magnitude;
        if (diff > updateTreshold)
        {
            valnerelController.transform.position = new Vector3(el.valnerelX, el.valnerelY);
        }
    }

    public void FixedUpdate()
    {
        // Does nothing outside the replay modes, or before Start has loaded a session.
        if (!(mode == RecordMode.Replay || mode == RecordMode.ReplayLast) || replaySession == null)
        {
            return;
        }
        var elements = replaySession.elements;
        if (nextReplayIndex < replaySession.used && startDelta >= 0)
        {
            // Playback time and recorded time are both measured from their own start. For example,
            // if GAME_START was recorded at 12.0 and a mouse entry at 12.5, and physics starts at
            // 3.0 in playback, that entry fires once unscaledTime reaches 3.5.
            float delta = Time.unscaledTime - startDelta;

            // Applies every entry that is already due in one physics step. It stops at the first
            // entry that is not yet due, so entries must be in time order, which recording by
            // appending gives.
            while (nextReplayIndex < replaySession.used && delta >= (elements[nextReplayIndex].when - replayStartDelta))
            {
                switch (elements[nextReplayIndex].what)
                {
                    case GameplaySessionElementType.GAME_START:
                        //already handled!
                        break;
                    case GameplaySessionElementType.GAME_END:
                        //handled by natural behaviour
                        break;
                    // Pause and continue entries are stored but have no effect on replay.
                    case GameplaySessionElementType.GAME_PAUSE:
                        break;
                    case GameplaySessionElementType.GAME_CONT:
                        break;
                    case GameplaySessionElementType.MOUSE_INPUT_START:
                        wand.onTouchSwipeStart(new Vector2(elements[nextReplayIndex].mouseX, elements[nextReplayIndex].mouseY));
                        updateValnerelPositionIfNeeded(ref elements[nextReplayIndex]);
                        break;
                    case GameplaySessionElementType.MOUSE_INPUT:
                        wand.onTouchSwipeUpdate(new Vector2(elements[nextReplayIndex].mouseX, elements[nextReplayIndex].mouseY));
                        updateValnerelPositionIfNeeded(ref elements[nextReplayIndex]);
                        break;
                    case GameplaySessionElementType.MOUSE_INPUT_EXIT:
                        wand.onTouchSwipeEnd(new Vector2(elements[nextReplayIndex].mouseX, elements[nextReplayIndex].mouseY));
                        updateValnerelPositionIfNeeded(ref elements[nextReplayIndex]);
                        break;
                    default:
                        break;
                }
                ++nextReplayIndex;
            }
        }
    }

    /// <summary>
    /// Appends GAME_END and writes the file. The file name is fixed when the session is created, so
    /// each further call rewrites the same file with the longer list.
    /// </summary>
    public void OnGlobalStopGameLogic()
    {
        if (recordSession == null)
        {
            return;
        }
        recordSession.recordGameEnd(Time.unscaledTime);
        //save the session
        recordSession.save();
    }

    public void OnGlobalLevelPhysicsStarts()
    {
        // Set before the null check because replay also needs this start time, even though it has
        // no record session.
        startDelta = Time.unscaledTime;
        if (recordSession == null)
        {
            return;
        }
        recordSession.recordGameStart(Time.unscaledTime);
    }

    public void onGlobalPauseGame()
    {
        if (recordSession == null)
        {
            return;
        }
        recordSession.recordGamePause(Time.unscaledTime);
    }

    public void onGlobalResumeGame()
    {
        if (recordSession == null)
        {
            return;
        }
        recordSession.recordGameContinue(Time.unscaledTime);
    }

    /// <summary>
    /// Each record call stamps its entry with Time.unscaledTime, the same clock that replay uses.
    /// Without a record session, the call does nothing.
    /// </summary>
    public void recordMouseStart(float x,float y,float valnerelX,float valnerelY)
    {
        if(recordSession == null)
        {
            return;
        }
        recordSession.recordMouseStart(Time.unscaledTime, x, y, valnerelX, valnerelY);
    }

    public void recordMouse(float x, float y,float valnerelX, float valnerelY) {
        if (recordSession == null) {
            return;
        }
        recordSession.recordMouse(Time.unscaledTime, x, y,valnerelX,valnerelY);
    }

    public void recordMouseExit(float x, float y, float valnerelX, float valnerelY) {
        if (recordSession == null) {
            return;
        }
        recordSession.recordMouseExit(Time.unscaledTime, x, y, valnerelX, valnerelY);
    }


    /// <summary>
    /// Replay plays the file named by replayFile. ReplayLast plays the newest .nrec file in the
    /// folder.
    /// </summary>
    public enum RecordMode {
        None,
        Record,
        Replay,
        ReplayLast
    }
}
