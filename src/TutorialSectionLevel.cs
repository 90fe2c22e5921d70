/*
 * Runs the level step of the tutorial in the same way as the exhaustion step, but with the
 * progress panel. start shows the translated hint and the panel. update fills the panel's slider
 * over one second, hides the panel after two seconds and hides the text after five. When the text
 * then reports Hidden, the section moves to Done and asks the controller for the next step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

class TutorialSectionLevel : TutorialSection
{
    enum InternState
    {
        Suspend,
        Suspend2,
        Done,
    }

    InternState internState;

    public TutorialSectionLevel(TutorialControl c):base(c)
    {
        
    }
    
    public override void start()
    {
        context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_level", "\n");
        context.tutorialText.setVisible(true);
        context.tutorialSkipButton.setVisible(false);
        context.tutorialProgressPanel.setVisible(true);

        if (context.sfxGuiElementAppear)
        {
            GameObject.Instantiate(context.sfxGuiElementAppear);
        }
    }

    public override void onTutorialElementStateChange(TutorialElement element)
    {
        if (element == context.tutorialText && element.getVisibleState() == TutorialElementState.Hidden && internState == InternState.Suspend2)
        {
            internState = InternState.Done;
            context.ButtonNextClicked();
        }
    }

    public override void update(float time)
    {

        if (internState == InternState.Suspend)
        {
            //Color setzen
            var fill =  UtilEngine.searchChild(context.tutorialProgressPanel.getGameObject(), "Fill");
            fill.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            //Bar vorfüllen
            var slide = context.tutorialProgressPanel.getGameObject().GetComponentInChildren<Slider>();
            // 0.25 seconds after startTime the bar reads 0.25, and from one second on it stays
            // full.
            var t = Mathf.Clamp01((time - startTime) / 1.0f);
            slide.value = t  * 1;
        }

        if (internState == InternState.Suspend && time - startTime > 2 && context.tutorialProgressPanel.getVisibleState() == TutorialElementState.Visible )
        {
            context.tutorialProgressPanel.setVisible(false);
        }
        
        // Hiding the text and panel together and restarting startTime hands the rest of the step
        // to the text's Hidden report in onTutorialElementStateChange.
        if (internState == InternState.Suspend && time - startTime > 5 )
        {
            internState = InternState.Suspend2;
            context.tutorialText.setVisible(false);    
            context.tutorialProgressPanel.setVisible(false);    
            startTime = time;
        }
    }
}
