/*
 * Plays the intro as a series of translated strings whose generated sprite letters fly in one by
 * one, stay for a second, then fly out. FixedUpdate runs a state machine on its own fixed-step
 * clock, and setState records when and on which rendered frame a state began and does the work of
 * entering it: loading the next string or starting the letter hiding. The fairy appears with the
 * second string and attacks with the third. HideLetters lets outside code cut a shown string
 * short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LetterTextAnimation : MonoBehaviour
{
    private enum InternState
    {
        Wait,
        WaitForGenerate,
        WaitForTextAppear,
        ShowText,
        PrepareNextText,
        HideLetters,
        LastHideLetters,
        Done
    }

    public Text text;
    float stateTime;
    float time;
    SpriteText spriteText;
    InternState state;
    int textIndex;
    int stateFrame;
    IntroFairy introFairy;
    List<LetterAnimation> currentLetter = new List<LetterAnimation>();
    string[] texts = new string[] { "game_intro_1", "game_intro_2", "game_intro_3" };

    void Start() {
        introFairy = GameObject.FindObjectOfType<IntroFairy>();
        spriteText = GetComponent<SpriteText>();
        if (spriteText == null || introFairy == null) {
            this.enabled = false;
        }
        text.text = GetTranslatedText(0);
        // textIndex now names the next string to load, so it stays one ahead of the string on
        // screen.
        textIndex++;
    }

    string GetTranslatedText(int index) {
        return ValnerelI18N.instance.getTranslated(texts[index]);
    }

    public void HideLetters() {
        if (state == InternState.ShowText) {
            setState(InternState.HideLetters);
        }
    }

    public void FixedUpdate() {
        if (state == InternState.Wait) {
            if (time - stateTime > 1.5f) {
                setState(InternState.WaitForGenerate);
            }
        } else if (state == InternState.WaitForGenerate) {
            // Polled each tick until UpdateText returns true; only then does spriteText.letter
            // hold letters to animate.
            bool generated = spriteText.UpdateText(text);
            if (generated) {
                // Inverse of the FixedCanvas scale, so this object's scale cancels the canvas
                // scaling.
                float scaleX = 1.0f / GameObject.Find("FixedCanvas").transform.localScale.x;
                float scaleY = 1.0f / GameObject.Find("FixedCanvas").transform.localScale.y;
                CSTransform.SetScaleXY(this.transform, scaleX, scaleY);
                currentLetter.Clear();
                float wait = 0;
                int index = 0;
                foreach (SpriteLetter letter in spriteText.letter) {
                    LetterAnimation anim = letter.gameObject.AddComponent<LetterAnimation>();
                    letter.spriteRenderer.color = new Color(1, 1, 1, 0);
                    anim.index = index++;
                    currentLetter.Add(anim);
                    anim.flyInDuration = Random.Range(0.6f, 0.7f);
                    // Staggered start: each letter waits 0.1 s longer than the one before and a
                    // line end adds another 0.1 s, so with a two-letter first line the third
                    // letter waits 0.3 s.
                    anim.waitDuration = wait;
                    wait += 0.1f;
                    if (letter.lastInLine) {
                        wait += 0.1f;
                    }
                }
                setState(InternState.WaitForTextAppear);
            }
        } else if (state == InternState.WaitForTextAppear) {
            // The last letter starts latest, so it stands for the end of the whole fly-in.
            LetterAnimation last = currentLetter[currentLetter.Count - 1];
            if (last.IsShowing) {
                setState(InternState.ShowText);
                if (textIndex == 2) {
                    introFairy.ShowUp();
                }
                if (textIndex == 3) {
                    introFairy.Attack();
                }
            }
        } else if (state == InternState.ShowText) {
            if (time - stateTime > 1.0f) {
                setState(InternState.HideLetters);
            }
        } else if (state == InternState.HideLetters) {
            LetterAnimation last = currentLetter[currentLetter.Count - 1];
            if (last.IsHidden) {
                Debug.Log("Hidden");
                setState(InternState.PrepareNextText);
            }
        } else if (state == InternState.PrepareNextText && Time.renderedFrameCount - stateFrame > 2) {
            if (textIndex > texts.Length) {
                Debug.Log("Finished!");
                setState(InternState.Done);
            } else {
                setState(InternState.WaitForGenerate);
            }
        }
        time += Time.fixedDeltaTime;
    }

    void setState(InternState s) {
        if (s == InternState.PrepareNextText) {
            // After the last string the index still advances, which is what lets the check in
            // FixedUpdate see the end.
            if (textIndex < texts.Length) {
                text.text = GetTranslatedText(textIndex);
            }
            textIndex++;
        } else if (s == InternState.HideLetters) {
            foreach (LetterAnimation anim in currentLetter) {
                anim.Hide();
            }
        }
        state = s;
        stateTime = time;
        stateFrame = Time.renderedFrameCount;
    }
}
