/*
 * Runs the exhaustion step of the tutorial. start shows the translated hint text and the fairy
 * panel. update, timed from startTime, fills the panel's slider over one second, hides the panel
 * after two seconds and hides the text after five. When the text then reports Hidden,
 * onTutorialElementStateChange moves to Done and asks the controller for the next step.
 * internState starts at Suspend, the enum's first member.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

class TutorialSectionExhaustion : TutorialSection
{
    enum InternState
    {
        Suspend,
        Suspend2,
        Done,
    }

    /// <summary>
    /// Suspend covers the timed display, Suspend2 waits for the text's slide-out to finish, and
    /// Done keeps the advance from firing a second time.
    /// </summary>
    InternState internState;

    public TutorialSectionExhaustion(TutorialControl c):base(c)
    {
        
    }
    
    public override void start()
    {
        context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_exhaustion", "\n");
        context.tutorialText.setVisible(true);
        context.tutorialSkipButton.setVisible(false);
        context.tutorialFairyPanel.setVisible(true);

        if (context.sfxGuiElementAppear)
        {
            GameObject.Instantiate(context.sfxGuiElementAppear);
        }
    }

    public override void onTutorialElementStateChange(TutorialElement element)
    {
        // Only a Hidden report for the text counts, and only after update has entered Suspend2, so
        // an earlier hide of the text is ignored.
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
            var fill =  UtilEngine.searchChild(context.tutorialFairyPanel.getGameObject(), "Fill");
            fill.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            
            //Bar vorfüllen
            var slide = context.tutorialFairyPanel.getGameObject().GetComponentInChildren<Slider>();
            // The fill is linear over one second: 0.5 seconds after startTime the bar sits at 0.5,
            // and from one second on it stays at 1.
            var t = Mathf.Clamp01((time - startTime) / 1.0f);
            slide.value = t  * 1;
        }

        if (internState == InternState.Suspend && time - startTime > 2 && context.tutorialFairyPanel.getVisibleState() == TutorialElementState.Visible )
        {
            context.tutorialFairyPanel.setVisible(false);
        }
        
        if (internState == InternState.Suspend && time - startTime > 5 )
        {
            internState = InternState.Suspend2;
            context.tutorialText.setVisible(false);  
            context.tutorialFairyPanel.setVisible(false); 
            // Restarting startTime leaves the rest of the step to the text's Hidden report.
            startTime = time;
        }
    }
}
