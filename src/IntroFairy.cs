/*
 * Drives the fairy through its states from two external calls: ShowUp starts the 0.8 fly-in, and
 * Attack, accepted only while hovering, starts the 0.3 dive. setState does the work of each
 * transition, and the Finished transition spawns the replacement objects and reaches into the
 * music manager, camera, witch, logo and letters through FindObjectOfType, so each of those must
 * exist in the scene. The path points are all derived in Start from the starting local position.
 */
using UnityEngine;

/// <summary>
/// Intro fairy: flies in, hovers until Attack is called, dives, then swaps itself for the playable
/// fairy and Valnerel and ends the intro scene.
/// </summary>
public class IntroFairy : MonoBehaviour
{
    private enum InternState
    {
        Wait,
        Appear,
        PrepareAttack,
        Attack,
        Finished,
    }

    public GameObject FairyPrefab = null;
    public GameObject ValnerelPrefab = null;
    public GameObject ExplodePrefab = null;
    public AudioClip newMusic = null;
    public GameObject capturedValnerel = null;
    public GameObject FairySound = null;
    public GameObject FairySoundAttack = null;
    public GameObject ExplodeSound = null;
    public GameObject IntroLogo = null;

    private InternState state = InternState.Wait;
    private float stateTime = 0;
    private float time = 0;

    Vector3 startPos;
    Vector3 prepareAttackPos;
    Vector3 flyOffsetAnchor;
    Vector3 flyOffsetAnchorDest;
    Vector3 attackPos;

    GameObject objectToFollow;

    public float xRadius = 39;
    public float yRadius = 20;

    public float followSpeed = 28;

    // Use this for initialization
    void Start()
    {
        startPos = transform.localPosition;
        // Example: a start of (0, 0) gives a hover centre of (-150, -420) and a dive end of (-450,
        // -420).
        prepareAttackPos = startPos + new Vector3(-150, -420, 0);
        attackPos = prepareAttackPos + new Vector3(-300, 0, 0);
    }


    public void ShowUp()
    {
        if (state == InternState.Wait)
        {
            setState(InternState.Appear);
        }
    }

    public void Attack()
    {
        if (state == InternState.PrepareAttack)
        {
            setState(InternState.Attack);
        }
    }

    


    Vector3 CalcFlyOffset()
    {
        return new Vector3(Mathf.Cos(Time.fixedTime) * xRadius, Mathf.Sin(Time.fixedTime) * yRadius, 0);
    }


    void Update()
    {
        var deltaTime = TimeEx.GameDeltaTime;

        if (state == InternState.Appear)
        {
            // Factor runs from 0 to 1 over 0.8 of game time, counted from the time ShowUp was
            // accepted.
            float factor = Mathf.Clamp01((time - stateTime) / 0.8f);

            // Easing y and x with different curves bends the path instead of moving along a
            // straight line.
            float yFac = Interpolate2.BackEaseOut(0, 1, factor);
            float xFac = Interpolate2.Linear(0, 1, factor);

            float posX = startPos.x * (1 - xFac) + prepareAttackPos.x * xFac;
            float posY = startPos.y * (1 - yFac) + prepareAttackPos.y * yFac;

            transform.localPosition = new Vector3(posX, posY, transform.localPosition.z);

            if (factor >= 1)
            {
                // The first hover target is (-10, 10). flyOffsetAnchor starts at zero, about 14.1
                // away, so no random target is picked until the drift has closed most of that gap.
                flyOffsetAnchorDest.x = -10;
                flyOffsetAnchorDest.y = 10;

                setState(InternState.PrepareAttack);
            }

        }
        else if (state == InternState.PrepareAttack)
        {
            // Within 3 units of the target (squared 9), a new random hover target on the radius
            // ellipse is picked.
            if ((flyOffsetAnchor - flyOffsetAnchorDest).sqrMagnitude < 9)
            {
                float angle = Random.Range(0, Mathf.PI * 2);
                flyOffsetAnchorDest.x = Mathf.Cos(angle) * xRadius;
                flyOffsetAnchorDest.y = Mathf.Sin(angle) * yRadius;
            }

            float approachRate = 0.02f;

            // Each frame closes 2% of the remaining gap, so the distance shrinks by a factor of
            // 0.98 per frame. Example: going from 14.1 to under 3 takes about 77 frames. The rate
            // is per frame, not per second.
            flyOffsetAnchor = flyOffsetAnchor * (1 - approachRate) + flyOffsetAnchorDest * approachRate;

            // The hover is an offset from prepareAttackPos, so that field must stay fixed until
            // the dive starts.
            transform.localPosition = prepareAttackPos + flyOffsetAnchor;


        }
        else if (state == InternState.Attack)
        {
            // The dive lasts 0.3 of game time.
            float factor = Mathf.Clamp01((time - stateTime) / 0.3f);

            float backFac = Interpolate2.BackEaseIn(0, 1, factor);
            float linearFac = Interpolate2.Linear(0, 1, factor);

            // Unlike Appear, x uses the back ease-in and y the linear one.
            float posX = prepareAttackPos.x * (1 - backFac) + attackPos.x * backFac;
            float posY = prepareAttackPos.y * (1 - linearFac) + attackPos.y * linearFac;

            transform.localPosition = new Vector3(posX, posY, transform.localPosition.z);


            if (factor >= 1)
            {
                setState(InternState.Finished);
            }
        }


        time += deltaTime;
    }

    void setState(InternState s)
    {

        if (s == InternState.Attack)
        {
            // Starting the dive from the current hover point avoids a jump. attackPos keeps its
            // value from Start, so the dive always ends 300 left of the original hover centre,
            // whatever the current offset.
            prepareAttackPos = transform.localPosition;

            // This call needs a LetterTextAnimation in the scene; without one it throws a null
            // reference before the sound is spawned.
            GameObject.FindObjectOfType<LetterTextAnimation>().HideLetters();
            if (FairySoundAttack)
            {
                Instantiate(FairySoundAttack);
            }
        }
        else if (s == InternState.Appear)
        {
            if (FairySound)
            {
                Instantiate(FairySound);
            }
        }
        else if (s == InternState.Finished)
        {
            // The spawns use the world position, while the movement above works in local position.
            Instantiate(ExplodePrefab, transform.position, Quaternion.identity);

            GameObject valnerel = (GameObject)Instantiate(ValnerelPrefab, transform.position, Quaternion.identity);

            GameObject fairy = (GameObject)Instantiate(FairyPrefab, transform.position, Quaternion.identity);
            // FairyPrefab must carry a FairyMovement; the new fairy gets the freshly spawned
            // Valnerel as its friend.
            fairy.GetComponent<FairyMovement>().friend = valnerel;

            var musicManager = GameObject.FindObjectOfType<MusicManager>();
            musicManager.setSwitchClip(newMusic);
            musicManager.clipVolume = 1;

            Instantiate(ExplodeSound);

            var camera = GameObject.FindObjectOfType<MainCamera>();
            camera.DoNotFollow = true;

            var witch = GameObject.FindObjectOfType<IntroWitch>();
            witch.HitByFairy();

            // IntroLogo must be assigned in the inspector, because it is dereferenced without a
            // check, unlike the sound objects.
            this.IntroLogo.SetActive(true);

            Destroy(capturedValnerel);

            // The fairy is not destroyed. It is moved to y 1000 and stays in Finished, where
            // Update only advances time.
            transform.localPosition = new Vector3(transform.localPosition.x, 1000, 0);
        }


        stateTime = time;
        state = s;
    }
}
