/*
 * Plays background music through one shared AudioSource on an object named BackgroundMusic. The
 * first manager creates that object from a Resources prefab and keeps it alive across scene loads,
 * so later managers reuse it. After the first frame, a clip is taken from this component's
 * collection or from the global options, and it is either scheduled at once or held in Suspend for
 * a delay. Update then runs the switch states, and the static mute flag is written to the shared
 * source whenever it changes.
 */
#pragma mark - Using
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma mark - Class

public class MusicManager : MonoBehaviour {

    #region Enum

    /// <summary>
    /// Play is the first member, so a new component starts in Play and setSwitchClip is accepted
    /// before any switch has happened.
    /// </summary>
    private enum ClipSwitchState {
        Play,
        FadeOut,
        FadeIn,
        Suspend
    };

    #endregion


    #region Static members

    static bool _muteMusic = false;

    public static bool muteMusic { 
        get { return _muteMusic; }
        set {
            _muteMusic = value;

            // The setter finds the shared object by name, so it works without a manager instance.
            // If that object does not exist yet, only the flag is stored, and later volume writes
            // read it.
            GameObject musicObj = GameObject.Find("BackgroundMusic");
            if (musicObj) {
                AudioSource audioSrc = musicObj.GetComponent<AudioSource>();
                if (audioSrc != null) {
                    audioSrc.volume = _muteMusic ? 0 : 1;
                }
            }
        }
    }

    #endregion

    #region public members

    /// <summary>
    /// clipVolume scales every volume this class sets. startOffset is the number of seconds added
    /// to the audio DSP clock before each scheduled start. suspend is the number of seconds to wait
    /// before the first play.
    /// </summary>
    public float clipVolume = 1;
    public SelectedMusicCollection selectedMusic;
    public float startOffset;
    public float suspend;
    public bool ignoreInMaingame;

    #endregion
    
    public AudioClip CurrentClip {
        get { return audioSrc == null ? null : audioSrc.clip; }
    }

    #region private members
    
    private MusicManager.ClipSwitchState switchState;
    private float switchDuration;
    private float switchStartTime;
    private AudioClip nextClip;
    private AudioSource audioSrc;
    private float startedTime;
    private bool startUglySound;
    private float suspendTime;
    #endregion


    #region MonoBehaviour Functions
    
    void Start() {
        GameObject musicObj = GameObject.Find("BackgroundMusic");

        // Only a manager that finds no existing object builds one. Managers in later scenes find
        // it by name and take over its AudioSource.
        if (musicObj == null) {
            UnityEngine.Object prefab = Resources.Load("MusicManagerPref");
            musicObj = Instantiate(prefab) as GameObject;
            musicObj.name = "BackgroundMusic";

            if (musicObj == null) {
                Debug.LogError("Unable to create MusicManager. Too bad. No sound");
                return;
            }

            // Don't destroy music while moving between screens
            DontDestroyOnLoad(musicObj);
        }

        audioSrc = musicObj.GetComponent<AudioSource>();

        StartCoroutine(StartPlaySoundLater());
    }

    IEnumerator StartPlaySoundLater() {
        // Waiting until the end of the frame lets every Start of that frame run before the level
        // core and global options are read.
        yield return new WaitForEndOfFrame();
        // With ignoreInMaingame set, a present level core leaves the shared source playing
        // whatever it already has.
        if (ignoreInMaingame && GlobalGameOptions.getGlobalGameOptions().levelCore.getCore() != null) {
            // nothing to do here
            yield break;
        }

        AudioClip clip = selectedMusic ? selectedMusic.GetClipForScene() : null;
        
        if (clip == null) {
            GlobalGameOptions options = GlobalGameOptions.getGlobalGameOptions();

            if (options && options.selectedMusic != null)
                clip = options.selectedMusic.GetClipForScene();
        }
        
        if (audioSrc != null && clip != null) {            
            audioSrc.clip = clip;

            if (suspend > 0) {
                switchState = ClipSwitchState.Suspend;
                suspendTime = Time.time;

                audioSrc.Stop();
            } else {
                audioSrc.PlayScheduled(AudioSettings.dspTime + startOffset);
                audioSrc.volume = _muteMusic ? 0 : clipVolume;
                audioSrc.pitch = 1;
            }
        }
    }

    #endregion
    #region public functions
    public void setSwitchClip(AudioClip nextClip, float switchDuration = 2.0f) {
        // make shure, that a switch is not yet in progress
        if (switchState != ClipSwitchState.Play)
            return;

        switchState = ClipSwitchState.FadeOut;
        this.nextClip = nextClip;
        this.switchDuration = switchDuration;
        switchStartTime = Time.time;
    }

    void Update() {
        if (audioSrc == null)
            return;

        // Check state to see if the sound should be faded out or in
        if (switchState == ClipSwitchState.FadeOut) {
            // calculate the volume of the background music to be played
            float volume = 0;
            // Each fade takes half of switchDuration. With the default of 2 seconds, mixValue goes
            // from 0 to 1 over one second while the eased volume falls to 0. The clip is then
            // swapped, and the fade in takes the next second.
            float mixValue = Mathf.Clamp01((Time.time - switchStartTime) / (switchDuration * 0.5f));
            
            volume = 1 - Interpolate.EaseInOutSine(0, 1, mixValue, 1);
            
            if (mixValue >= 1) {
                // next state
                switchState = ClipSwitchState.FadeIn;
                switchStartTime = Time.time;
                audioSrc.clip = nextClip;

                // play sound
                audioSrc.PlayScheduled(AudioSettings.dspTime + startOffset);
            }
            
            audioSrc.volume = _muteMusic ? 0 : volume * clipVolume;
        } else if (switchState == ClipSwitchState.Suspend) {
            // Playback starts only once more than suspend seconds have passed since
            // StartPlaySoundLater recorded suspendTime.
            if ((Time.time - suspendTime) > suspend) {
                
                audioSrc.PlayScheduled(AudioSettings.dspTime + startOffset);
                audioSrc.volume = _muteMusic ? 0 : clipVolume;
                audioSrc.pitch = 1;

                switchState = ClipSwitchState.Play;
            }
        } else if (switchState == ClipSwitchState.FadeIn) {
            // calculate the volume of the background music to be played
            float volume = 0;
            float mixValue = Mathf.Clamp01((Time.time - switchStartTime) / (switchDuration * 0.5f));
            
            volume = Interpolate.EaseInOutSine(0, 1, mixValue, 1);
            
            if (mixValue >= 1) {
                switchState = ClipSwitchState.Play;

                nextClip = null;
                switchDuration = 0;
            }
            
            audioSrc.volume = _muteMusic ? 0 : volume * clipVolume;
        }

        // The pitch drop follows an eased curve from 0 towards 1, with 2 passed as its duration
        // and time counted from OnGlobalValnerelDied. Once the drop reaches 1, pitch returns to 1
        // and volume is set to 0.
        if (startUglySound) {
            float pitchDrop = Interpolate.EaseInCirc(0, 1, Time.time - startedTime, 2);
            audioSrc.pitch = 1 - pitchDrop;

            if (pitchDrop >= 1) {
                audioSrc.pitch = 1;
                audioSrc.volume = 0;
            }
        }
    }

    /// <summary>
    /// Callback for GlobalValnerel events.
    /// </summary>
    public void OnGlobalValnerelDied() {
        // Do some yuck yucky flanging effect for 2 seconds
        startUglySound = true;
        startedTime = Time.time;
    }

    #endregion
}
