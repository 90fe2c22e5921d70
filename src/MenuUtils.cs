/*
 * Provides menu widget animations built on TutorialElement, whose slideIn and slideOut receive a
 * progress value t: two classes slide a RectTransform along Y or X by Distance and one turns a
 * statistic legend about its X axis. SwitchMusic cycles a button through four audio modes,
 * swapping its sprite, setting the global mute flags and storing the mode back in GameCore.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonYSlider : TutorialElement
{
        float distance;
        float offsetY;

        /// <summary>
        /// distance is the travel from the resting position; offsetY shifts both ends.
        /// </summary>
        public MenuButtonYSlider(GameObject go, float slideTime, float distance, float offsetY = 0)
                : base(go, slideTime)
        {
                this.distance = distance;
                this.offsetY = offsetY;
        }

        /// <summary>
        /// A new Distance takes effect on the next slide call.
        /// </summary>
        public float Distance
        {
                get
                {
                        return distance;
                }
                set
                {
                        distance = value;
                }
        }

        /// <summary>
        /// Moves y from offsetY to distance + offsetY with a back ease. Example: distance 120 and
        /// offsetY 10 end at 130.
        /// </summary>
        protected override void slideIn(float t)
        {
                float decelUp = Interpolate2.BackEaseOut(0, 1, t);
                RectTransform transform = go.transform as RectTransform;
                transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, decelUp * distance + offsetY);
        }

        /// <summary>
        /// Returns y from distance + offsetY down to offsetY with a sine ease; in the example above
        /// it starts at 130 and ends at 10.
        /// </summary>
        protected override void slideOut(float t)
        {
                float decelDown = Interpolate.EaseInOutSine(0, 1, t, 1);
                RectTransform transform = go.transform as RectTransform;
                transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, distance - decelDown * distance + offsetY);
        }
}
/// <summary>
/// Same as MenuButtonYSlider but along x, keeping y unchanged.
/// </summary>
public class MenuButtonXSlider : TutorialElement
{
        float distance;
        float offsetX;

        public MenuButtonXSlider(GameObject go, float slideTime, float distance, float offsetX = 0)
                : base(go, slideTime)
        {
                this.distance = distance;
                this.offsetX = offsetX;
        }

        public float Distance
        {
                get
                {
                        return distance;
                }
                set
                {
                        distance = value;
                }
        }

        protected override void slideIn(float t)
        {
                float decelUp = Interpolate2.BackEaseOut(0, 1, t);
                RectTransform transform = go.transform as RectTransform;
                transform.anchoredPosition = new Vector2(decelUp * distance + offsetX, transform.anchoredPosition.y);
        }

        protected override void slideOut(float t)
        {
                float decelDown = Interpolate.EaseInOutSine(0, 1, t, 1);
                RectTransform transform = go.transform as RectTransform;
                transform.anchoredPosition = new Vector2(distance - decelDown * distance + offsetX, transform.anchoredPosition.y);
        }
}
/// <summary>
/// Turns the legend about X between -90 degrees and flat; the constructor also sets the base flag
/// deactivateWhenHidden.
/// </summary>
public class MenuStatisticLegentRotate : TutorialElement
{
        public MenuStatisticLegentRotate(GameObject go, float slideTime)
                : base(go, slideTime)
        {
                deactivateWhenHidden = true;
        }

        /// <summary>
        /// Uses only the second half of t: below 0.5 it holds at -90, then maps 0.5..1 onto 0..1,
        /// so t 0.75 eases with 0.5 and t 1 ends at 0 degrees.
        /// </summary>
        protected override void slideIn(float t)
        {
        if (t >= 0.5f) {
                        t = (t - 0.5f) * 2f;
                } else {
                        t = 0f;
                }
                float decel = Interpolate.EaseOutSine(0, 1, t, 1);
                RectTransform transform = go.transform as RectTransform;
                transform.SetRotX(-90 + decel * 90);
        }

        /// <summary>
        /// Mirror of slideIn on the first half: t 0..0.5 maps onto 0..1, reaching -90 at t 0.5 and
        /// holding there.
        /// </summary>
        protected override void slideOut(float t)
        {
                if (t <= 0.5f) {
                        t = t * 2f;
                } else {
                        t = 1f;
                }
                float decel = Interpolate.EaseOutSine(0, 1, t, 1);
                RectTransform transform = go.transform as RectTransform;
                transform.SetRotX(decel * -90);
        }
}
public class SwitchMusic : MonoBehaviour
{
        public Sprite musicOn;
        public Sprite musicOff;
        public Sprite musicOnSfx;
        public Sprite musicOnBgm;

        public Image buttonImage;

        /// <summary>
        /// The order has to follow the numeric values of GameCore.MusicState, since the setter
        /// indexes the list with the cast state.
        /// </summary>
        Sprite[] spriteList;

        GameCore.MusicState _musicState;

        GameCore core;
        
        public SwitchMusic()
        {
        }

        /// <summary>
        /// Builds the sprite list before any state is set, then loads the stored mode from GameCore
        /// if that object exists; without it the default mode stays and no sprite is assigned.
        /// </summary>
        public void Start()
        {
                spriteList = new Sprite[] { musicOn, musicOff, musicOnBgm, musicOnSfx };
                var coreObject = GameObject.Find("GameCore");
                if (coreObject != null) {
                        this.core = coreObject.GetComponent<GameCore>();
                        this.musicState = this.core.musicEnabled;
                }
        }
        
        public GameCore.MusicState musicState
        {
                get
                {
                        return _musicState;
                }
                // Swaps the sprite, broadcasts GlobalFixMySprite for the button object, then sets
                // the three global audio switches for the mode.
                set
                {
                        this._musicState = value;
                        buttonImage.sprite = spriteList[(int)_musicState];
                        UtilEngine.BroadcastAll("GlobalFixMySprite", buttonImage.gameObject);

                        // On mutes nothing; Off pauses the AudioListener and mutes both; Bgm mutes
                        // only sound effects; Sfx mutes only music.
                        switch (_musicState)
                        {
                                case GameCore.MusicState.On:
                                        AudioListener.pause = false;
                                        SoundEffectOneShot.muteSoundEffects = false;
                                        MusicManager.muteMusic = false;
                                        break;
                                case GameCore.MusicState.Off:
                                        AudioListener.pause = true;
                                        SoundEffectOneShot.muteSoundEffects = true;
                                        MusicManager.muteMusic = true;
                                        break;
                                case GameCore.MusicState.Bgm:
                                AudioListener.pause = false;
                                SoundEffectOneShot.muteSoundEffects = true;
                                MusicManager.muteMusic = false;
                                break;
                        case GameCore.MusicState.Sfx:
                                AudioListener.pause = false;
                                SoundEffectOneShot.muteSoundEffects = false;
                                MusicManager.muteMusic = true;
                                break;

                        }

                        // to ensure music is stopped on next start
                        if (core != null) {
                                core.musicEnabled = _musicState;
                        }

                }
        }

        /// <summary>
        /// Steps to the next numeric state and wraps after the fourth back to 0, so 3 becomes 0.
        /// </summary>
        public void onUiToggleButton()
        {
                int newState = ((int)_musicState + 1) % 4;
                musicState = (GameCore.MusicState)newState;
        }
}
