/*
 * Shows a level-select button whose star spins around Y at a speed set by one of three
 * availability looks, and shakes sideways when clicked while not playable. Setup ties the button's
 * click to this object and to the MenuLevelSelect. Start finds the star images, so it has to run
 * before the Show methods or a click. FixedUpdate advances a fixed-step clock that times the
 * shake.
 */
using UnityEngine.UI;
using UnityEngine;

public class MenuBonusLevelButton : MonoBehaviour
{
    private enum InternState
    {
        Rotate,
        Shake
    }


    GameObject star;
    Image starFill;
    Image starEmpty;
    float time;
    float stateTime;
    InternState state;
    MenuLevelSelect levelSelect;

    public float shakeSpeed = 1.0f;
    public float shakeStrength = 10.0f;
    public float shakeDuration = 1.0f;

    float rotation;
    float roationSpeed = 80;
    bool playable;

    public void Start() {
        star = UtilEngine.searchChild(this.gameObject, "Star");
        var starFillCanvas = UtilEngine.searchChild(this.gameObject, "StarFill");
        starFill = starFillCanvas.GetComponent<Image>();
        starEmpty = star.GetComponent<Image>();
        SetState(InternState.Rotate, true);
    }

    public void Setup(MenuLevelSelect ls) {
        this.levelSelect = ls;
        var button = GetComponent<Button>();
        button.onClick.AddListener(delegate {
            onClick();
        }
        );
    }

    public void ShowUnavailable() {
        roationSpeed = 0;
        starEmpty.color = new Color(1, 1, 1, 0);
        starFill.fillAmount = 0;
        playable = false;
    }

    public void ShowNotPlayble() {
        roationSpeed = 100;
        starEmpty.color = new Color(1, 1, 1, 0.3f);
        starFill.fillAmount = 0;
        playable = false;
    }

    public void ShowPlayble() {
        roationSpeed = 300;
        starEmpty.color = new Color(1, 1, 1, 0);
        starFill.fillAmount = 1;
        playable = true;
    }

    void onClick() {
        if (!playable) {
            // A click during a shake changes nothing in SetState, so the shake is not restarted;
            // the level select is told about every click anyway.
            SetState(InternState.Shake);
        }
        if (this.levelSelect) {
            levelSelect.OnBonusLevelButtonClicked(this);
        }
    }

    void SetState(InternState s, bool forceSet = false) {
        // Without forceSet, entering the current state again does nothing, so stateTime and
        // rotation stay as they are.
        if (s == state && !forceSet) return;
        if (s == InternState.Shake) {
            // The star is turned face-on for the shake, and the spin starts again from 0
            // afterwards.
            rotation = 0;
            CSTransform.SetRotY(star.transform, rotation);
        }
        stateTime = time;
        state = s;
    }

    void FixedUpdate() {

        if (state == InternState.Rotate) {
            rotation += Time.fixedDeltaTime * roationSpeed;
            CSTransform.SetRotY(star.transform, rotation);
        } else if (state == InternState.Shake) {
            // The phase grows with shakeSpeed while the amplitude falls linearly from half of
            // shakeStrength to zero over shakeDuration; with the defaults, at 0.5 s the offset is
            // sin(0.5) * 5 * 0.5, about 1.2.
            float shakePhase = (time - stateTime) * shakeSpeed;
            float progress = Mathf.Clamp01((time - stateTime) / this.shakeDuration);
            RectTransform rt = (RectTransform)star.transform;
            rt.anchoredPosition = new Vector2(Mathf.Sin(shakePhase) * shakeStrength * 0.5f * ( 1.0f - progress), rt.anchoredPosition.y);
            // On the last shake tick (1 - progress) is 0, so the star is back at x 0 before rotating
            // again.
            if (progress >= 1) {
                SetState(InternState.Rotate);
            }

        }
        time += Time.fixedDeltaTime;
    }
}
