/*
 * Teaches the player not to pass the witch. start shows the hint and the witch, sets
 * disableOvertake on the tutorial witch, and sets the scene witch's WitchAi listener to the
 * controller's object with damage turned off. update drops a run of mushroom obstacles after one
 * second. Once onUpdateContinuesMushrooms reports all of them passed, it marks the indicator done,
 * shows the success display and asks for the next step two seconds later. A pass attempt or a
 * fireball hit instead shows the wrong marker and starts removing the mushrooms, and a fresh run
 * drops once removal finishes. abort jumps straight to the success display.
 */
using System.Collections.Generic;
using UnityEngine;

class TutorialSectionOvertakeWitch : TutorialSection
{   
    enum InternState
    {
        Suspend1,
        Mushrooms,
        MushroomsClean,
        ShowAwesome,
        Done,
    }

    InternState internState;

    List<GameObject> placedMushrooms = new List<GameObject>();

    float lastPosX;
    float avrgPosX;
    float lastPassedMushroomX;
    int passedMushrooms;

    readonly  TutorialObstacleManager mushrooms;

  
 
    public TutorialSectionOvertakeWitch(TutorialControl context): base(context)
    {
        mushrooms = new TutorialObstacleManager(context);
        mushrooms.scaleRandomRange = new Vector2(0.7f, 0.7f);
    }

    const int REQUIRED_STEPS = 1;

    bool done;
    bool showWrong;
    float showWrongTime;

    public override void start()
    {
        context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_overtake", "\n");
        context.tutorialText.setVisible(true);
        context.tutorialWitch.setVisible(true);
        context.tutorialWitch.getGameObject().GetComponent<WitchAi>().disableOvertake = true;
        context.witch.GetComponent<WitchAi>().listener = context.gameObject;
        context.witch.GetComponent<WitchAi>().disableDamage = true;

        // With REQUIRED_STEPS at 1, only the rightmost child of the indicator strip is enabled and
        // greyed, ready for setDone.
        context.tutorialRight.init(REQUIRED_STEPS);
    }
    
    public override void abort()
    {
        // Aborting from the obstacle or retry phases starts cleanup and the two-second success
        // timer. If the success display or Done is already reached, only the hint and the
        // indicator are hidden.
        if (internState != InternState.ShowAwesome && internState != InternState.Done)
        {
            internState = InternState.ShowAwesome;
            startTime = context.time;
            mushrooms.prepareCleanup();
        }
        context.tutorialHandOvercome.setVisible(false);
        context.tutorialRight.setVisible(false);
    }

    public override void update(float time)
    {
        // The obstacle manager advances every frame whatever internState is, so drops and removals
        // keep running during the success display.
        mushrooms.update(time);

        // The wrong marker stays up for one second after each failed attempt.
        if (showWrong && time - showWrongTime > 1)
        {
            context.wrong.SetActive(false);
            showWrong = false;
        }

        if (internState == InternState.Suspend1)    
        {
            if (time - startTime > 1.0f )
            {
                context.tutorialNoOvertake.setVisible(true);
                context.tutorialRight.setVisible(true);
                internState = InternState.Mushrooms;            
                mushrooms.dropObstacles();
            }
        }
        else if (internState == InternState.Mushrooms)
        {    
            var allPassed = mushrooms.onUpdateContinuesMushrooms();
           
            if (allPassed && !done)
                {
                    // active holds a single entry here, so index 1 is clamped to 0 and marks that
                    // indicator.
                    context.tutorialRight.setDone(1);

                    if (allPassed)
                    {
                        context.tutorialRight.setVisible(false);
                        context.tutorialNoOvertake.setVisible(false);
                        context.tutorialText.setVisible(false);

                        done = true;
                        internState = InternState.ShowAwesome;
                        context.updateAwesomeText();
                        context.tutorialAwesome.setVisible(true);
                        startTime = time;
                        
                        context.playSound(context.successSound);
                    }
                }
        }
        else if (internState == InternState.ShowAwesome)
        {
            if (time - startTime > 2)
            {
                // Marks the section Done before asking the controller for the next step.
                state = TutorialSectionState.Done;
                context.tutorialAwesome.setVisible(false);
                context.ButtonNextClicked();
            }
        }
        else if (internState == InternState.MushroomsClean)
        {
           // This is the retry loop: after a failure, new obstacles drop only once
           // onUpdateMushroomRemoval reports the old ones removed.
           if (mushrooms.onUpdateMushroomRemoval(time))
               {
                    internState = InternState.Mushrooms;
                    mushrooms.dropObstacles();
               }
        }       
    }

    public override void onWitchFireballHitValnerel()
    {
        // A fireball hit is handled exactly like a pass attempt. It fails the run, or after
        // success it pushes the player forward.
        onTryOvertakeValnerel();
    }

    public override void onTryOvertakeValnerel()
    {
        // While the section is exiting, already won or showing its success display (also after
        // a skip), a pass attempt only pushes the player 30 units forward instead of counting as
        // a failure.
        if (state == TutorialSectionState.Exiting || done || internState == InternState.ShowAwesome)
        {
            context.valnerel.gameObject.transform.SetX(context.valnerel.gameObject.transform.GetX() + 30);
            return;
          }
        
        startTime = context.time;
        context.wrong.SetActive(true);
        // The wrong marker is placed at the player's current x and y.
        context.wrong.transform.SetValues(context.valnerel.gameObject.transform.position.x, context.valnerel.gameObject.transform.position.y);
        context.wand.clear();

        if (context.wrongSound)
        {
            GameObject.Instantiate(context.wrongSound);
        }
        
        // Removal starts here and is polled in the MushroomsClean branch of update.
        mushrooms.prepareCleanup();

        internState = InternState.MushroomsClean;

        showWrong = true;
        showWrongTime = context.time;
    }
}
