/*
 * Slides the skip button in and out through an ElementYSlider that is driven by its own
 * accumulated game time. Skip works only once a GameCore is found. It switches the music to
 * IntroFairy's newMusic if that clip isn't already playing, then starts level 1 from a coroutine
 * after the end of the frame plus 0.1 seconds. Skip needs an IntroFairy and a MusicManager in the
 * scene.
 */
using UnityEngine;
using System.Collections;

public class IntroSkipButton : MonoBehaviour
{

    private ElementYSlider slider = null;
    float time = 0;

    private bool skipStarted = false;

    // Use this for initialization
    void Start()
    {
        slider = new ElementYSlider(gameObject, 0.5f, -100, 0);
        slider.setSoftSliding(true);
    }

    // Update is called once per frame
    void Update()
    {
        var deltaTime = TimeEx.GameDeltaTime;

        // The slider receives the time before this frame's delta is added.
        slider.update(time);
        time += deltaTime;
    }

    public void Show()
    {
        slider.setVisible(true);
    }

    public void Hide()
    {
        slider.setVisible(false);
    }

    public void Skip()
    {
        // skipStarted is set only when a GameCore exists, so repeated presses without one keep
        // retrying.
        if (skipStarted) return;

        GameCore core = GameObject.FindObjectOfType<GameCore>();
        if (core)
        {
            skipStarted = true;

            var fairy = GameObject.FindObjectOfType<IntroFairy>();

            var musicManager = GameObject.FindObjectOfType<MusicManager>();
            if (musicManager.CurrentClip != fairy.newMusic)
            {
                musicManager.setSwitchClip(fairy.newMusic);
                musicManager.clipVolume = 1f;
            }
            StartCoroutine(WaitForTheMusicToBeChangedDude());
            
        }
    }

    IEnumerator WaitForTheMusicToBeChangedDude()
    {
        yield return new WaitForEndOfFrame();
        // The short wait gives the music switch a chance to take effect before the level starts.
        yield return new WaitForSeconds(0.1f);
        GameCore core = GameObject.FindObjectOfType<GameCore>();
        core.startLevel(1, 1, true);
    }
    
}
