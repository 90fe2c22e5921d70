/*
 * Shows the translated exhaustion hint and hides it three seconds after startTime. Once the text
 * reports Hidden, the section switches to Done and asks the controller for the next step, and the
 * Done state keeps that request from repeating.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

class TutorialSectionExhaustion2 : TutorialSection
{
    enum InternState
    {
        Suspend,
        Suspend2,
        Done,
    }

    InternState internState;

    public TutorialSectionExhaustion2(TutorialControl c):base(c)
    {
        
    }
    
    public override void start()
    {
        context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_exhaustion", "\n");
        context.tutorialText.setVisible(true);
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
        // internState starts at Suspend, the enum's first member, so this timer runs from the
        // section's first update.
        if (internState == InternState.Suspend && time - startTime > 3)
        {
            internState = InternState.Suspend2;
            context.tutorialText.setVisible(false);    
            startTime = time;
        }
    }
}
