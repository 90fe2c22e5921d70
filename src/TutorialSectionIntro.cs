/*
 * Waits one second after startTime, then shows the skip button and its label. The section ends
 * through onSectionDone as soon as a state-change report for that button arrives while the button
 * reads Visible.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

class TutorialSectionIntro : TutorialSection
{
    enum InternState
    {
        Suspend = 0,
        WaitForButton,
        Done,

    }

    InternState internState;

    bool waitForSkipButton = true;

    public TutorialSectionIntro(TutorialControl c):base(c)
    {
        
    }
    
    public override void start()
    {
        
    }


    public override void update(float time)
    {     
        if (internState == InternState.Suspend && time - startTime > 1)
        {
            internState = InternState.WaitForButton;
            context.tutorialSkipButton.setVisible(true);
            context.tutorialSkipButtonLabel.setVisible(true);
        }
    }

    public override void onTutorialElementStateChange(TutorialElement element)
    {
        // Reports that arrive before the one-second wait has passed are ignored, because
        // internState is still Suspend.
        if (internState == InternState.WaitForButton)
        {
            if (element == context.tutorialSkipButton)
            {
                if (element.getVisibleState() == TutorialElementState.Visible)
                {
                    context.onSectionDone();
                }
            }
        }    
    }

}
