/*
 * Runs the spotlight for the intro in fixed steps. It opens from scale 0, then holds the scene and
 * shows the skip button. Once HideScene is called, from any state, it pans the camera right for 2
 * seconds and then shrinks while the pan continues, starting level 1 after 1.6 seconds. State
 * timers use TimeEx.FixedGameDeltaTime, but the pan distance uses Time.fixedDeltaTime. Transitions
 * fetch the skip button and the object named OverlayQuad by lookup, so both must exist in the
 * scene.
 */
using UnityEngine;

public class IntroSpotLight : MonoBehaviour
{
    private enum InternState
    {
        Wait,
        ExpandToShow,
        ShowScene,
        HideSceneWait,
        HideScene,
        Hidden
    }

    private InternState state = InternState.Wait;
    private float stateTime = 0;
    private float time = 0;

    public float step1Scale = 10;
    public float step2Scale = 40;


    GameObject mainCamera;
    float cameraSpeedX;
    float cameraStartTime;

    // Use this for initialization
    void Start()
    {
        // The spotlight starts collapsed and opens only in ExpandToShow.
        CSTransform.SetScaleXY(transform, 0, 0);
        mainCamera =  Camera.main.gameObject;
    }

    public void HideScene()
    {
        setState(InternState.HideSceneWait);
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (state == InternState.Wait)
        {
            // On the first fixed step time is still 0, so the expansion starts on the second step.
            if (time - stateTime > 0)
            {
                setState(InternState.ExpandToShow);
            }
        }
        else if (state == InternState.ExpandToShow)
        {
            float factor = Mathf.Clamp01((time - stateTime) / 1.3f);
            // Width runs twice as fast as height. Example: at 0.65 of 1.3, width is already full
            // while height is halfway.
            float widthFactor = Mathf.Clamp01(factor * 2);

            float heightFactor = factor;

            // Width peaks at 2.5 and height at 2. ShowScene then jumps the scale to 4 by 4.
            CSTransform.SetScaleXY(transform,
                 Interpolate.EaseInExpo(0, 1, widthFactor) * 2.5f, Interpolate.EaseInExpo(0, 1, heightFactor) * 2);

            if (factor >= 1)
            {
                setState(InternState.ShowScene);
            }
        }
        else if (state == InternState.ShowScene)
        {

        }
        else if (state == InternState.HideSceneWait)
        {

            MoveCameraRight();

            if (time - stateTime > 2)
            {
                setState(InternState.HideScene);
            }


        }
        else if (state == InternState.HideScene)
        {
            MoveCameraRight();

            float factor = Mathf.Clamp01((time - stateTime) / 2.3f);
            // Height reaches 0 halfway through the 2.3 span, while width shrinks linearly.
            // Example: at factor 0.25, height is 0.5 and width is 0.75.
            float heightFactor = 1.0f - Mathf.Clamp01(factor * 2);

            float widthFactor = 1.0f - factor;

            CSTransform.SetScaleXY(transform,
                Interpolate.EaseInExpo(0, 1, widthFactor) * 2.5f, Interpolate.EaseInExpo(0, 1, heightFactor) * 2);


            // Hidden is entered at 1.6, before the 2.3 span ends, so width stops near 1 - 1.6/2.3,
            // about 0.30. Level 1 starts only if a GameCore exists.
            if (time - stateTime > 1.6f)
            {
                setState(InternState.Hidden);
                var core = GameObject.FindObjectOfType<GameCore>();
                if (core)
                {
                    core.startLevel(1, 1, true);
                }
            }

        }


        time += TimeEx.FixedGameDeltaTime;
    }


    void StartCameraMove()
    {
        cameraStartTime = time;
        // The MainCamera component is disabled before this script starts moving the camera itself.
        mainCamera.GetComponent<MainCamera>().enabled = false;
    }

    void MoveCameraRight()
    {
        // Speed ramps over 1 unit of time since StartCameraMove and then stays at 200 per second.
        // The ramp continues from HideSceneWait into HideScene because cameraStartTime is not
        // reset.
        float factor = Mathf.Clamp01((time - cameraStartTime) / 1f);

        cameraSpeedX =  Interpolate.EaseInSine(0, 1, factor) * 200;

        mainCamera.transform.position += new Vector3(cameraSpeedX * Time.fixedDeltaTime, 0, 0);
    }


    void setState(InternState s)
    {
        if (s == InternState.ShowScene)
        {
            CSTransform.SetScaleXY(transform, 4, 4);
            
            GameObject.FindObjectOfType<IntroSkipButton>().Show();
        }
        else if (s == InternState.HideScene)
        {
            var render = GameObject.Find("OverlayQuad").GetComponent<MeshRenderer>();
            // Raising the overlay quad to HUD order 10 happens once, at the start of the shrink.
            render.sortingLayerName = "HUD";
            render.sortingOrder = 10;
        }
        else if (s == InternState.HideSceneWait)
        {
            StartCameraMove();

            var skipButton = GameObject.FindObjectOfType<IntroSkipButton>();
            skipButton.Hide();
        }
        stateTime = time;
        state = s;
    }
}
