/*
 * Waits until the right edge of the camera view, minus leftOffset, passes the drone. It then rides
 * that edge line, easing its y toward Valnerel plus aimOffsetY. Staying within amingTolerance for
 * amingDuration, with no cooldown left, fires a fireball straight left. Passing
 * abortAttackXPosition, or OnGlobalValnerelDied while attacking, makes it keep riding the edge
 * while drifting up to y 900. Valnerel is fetched from GlobalGameOptions on each frame until a
 * reference is held.
 */
using UnityEngine;

public class WitchKillerDrone : MonoBehaviour
{

    public GameObject projectilePrefab;


    /// <summary>
    /// Fraction of the remaining y gap closed each frame; the closing rate therefore depends on
    /// frame rate.
    /// </summary>
    [Range(0.0f,0.1f)]
    public float followPower = 0.1f;
    public float aimOffsetY;
    public float shootSpeed = 300;
    public float amingDuration = 1;
    public float amingTolerance = 5;
    public float leftOffset = 40;
 


    public float abortAttackXPosition;
    public float amingSizeScalePower = 0.5f;
    public float cooldownDurationAfterShot = 1;
    public string sortingLayer = string.Empty;

    private ValnerelController valnerel;

    private float smoothY;

    private float inAimPositionSince;

    enum InternState
    {
        WaitForStart,
        Attacking,
        AbortAfterAttack,
    }



    // Use this for initialization
    void Start()
    {
        smoothY = CSTransform.GetY(transform);
        // Includes inactive children, so every renderer under the drone gets the sorting layer.
        meshRenderer = gameObject.GetComponentsInChildren<Renderer>(true);
        setSortingLayer(sortingLayer);
    }

    private float cooldownAfterShot = 0;
    private Renderer[] meshRenderer;

    private InternState state = InternState.WaitForStart;

    void setState(InternState s)
    {
        state = s;

    }

    // Update is called once per frame
    void Update()
    {
        var deltaTime = TimeEx.GameDeltaTime;

        if (!valnerel)
        {
            valnerel = GlobalGameOptions.getGlobalGameOptions().MainCharacter.GetComponent<ValnerelController>();
        }

        Camera cam = Camera.main;
        // Half the visible width of an orthographic camera. Example: aspect 16/9 and size 180 give
        // 320.
        float halfViewWidth = cam.aspect * cam.orthographicSize;
        

        if (state == InternState.WaitForStart)
        {
            // Compares against the same edge line that Attacking pins x to, so the drone does not
            // jump when the attack starts.
            if ((Camera.main.transform.position.x + halfViewWidth - leftOffset) > CSTransform.GetX(transform))
            {
                setState(InternState.Attacking);
            }
        }
        else if (state == InternState.Attacking)
        {

            CSTransform.SetX(transform, Camera.main.transform.position.x + halfViewWidth - leftOffset);

            var aimY = CSTransform.GetY(valnerel.transform) + aimOffsetY;
            // Example: with followPower 0.1, y 0 and aim 100, y becomes 10 after one frame and 19
            // after the next.
            CSTransform.SetY(transform, CSTransform.GetY(transform) * (1 - followPower) + aimY * followPower);

            if (cooldownAfterShot > 0)
            {
                cooldownAfterShot -= deltaTime;
            }


            if (Mathf.Abs(aimY - CSTransform.GetY(transform)) < amingTolerance && cooldownAfterShot <= 0)
            { //should aim?
                // The aim timer counts up only when the drone is aligned and the cooldown is over.
                inAimPositionSince += deltaTime;

                if (inAimPositionSince >= amingDuration)
                { //should shot?
                    var projectileObj = (GameObject)Instantiate(projectilePrefab, new Vector3(CSTransform.GetX(transform), CSTransform.GetY(transform), 0), Quaternion.identity);
                    var fireBall = projectileObj.GetComponent<WitchFireball>();
                    fireBall.shotSpeed = this.shootSpeed;
                    // An angle of 180 sends the fireball toward negative x.
                    fireBall.shotAngle = 180;
                    GetComponentInChildren<Animator>().SetTrigger("shot");
                    inAimPositionSince = 0;

                    CSTransform.SetScaleXY(transform, 1, 1);

                    // The cooldown blocks aiming, so the aim timer decays until it expires.
                    cooldownAfterShot = cooldownDurationAfterShot;
                }

            }
            else
            {
                // Losing aim drains the timer twice as fast as it fills. Example: 0.6 banked drops
                // to 0 after 0.3 off target.
                inAimPositionSince -= deltaTime * 2;
                if (inAimPositionSince < 0)
                {
                    inAimPositionSince = 0;
                }
            }

            // abortAttackXPosition is a world x, compared with the drone's x as it rides the
            // camera edge.
            if (CSTransform.GetX(transform) > abortAttackXPosition)
            {
                setState(InternState.AbortAfterAttack);
            }

        }
        else if (state == InternState.AbortAfterAttack)
        {
            CSTransform.SetX(transform, Camera.main.transform.position.x + halfViewWidth - leftOffset);

            var targetY = 900f;

            // x stays pinned to the edge while y drifts to 900 at a rate of 0.01.
            CSTransform.SetY(transform, UtilMath.SmoothValue(CSTransform.GetY(transform), targetY, 0.01f));
        }



    }

    public void OnGlobalValnerelDied()
    {
        if (state == InternState.Attacking)
        {
            //yes, Valnerel is dead, now drive away
            setState(InternState.AbortAfterAttack);
        }
    }

    void setSortingLayer(string name)
    {
        if (meshRenderer == null)
        {
            return;
        }
        for (int i = 0; i < meshRenderer.Length; i++)
        {

            meshRenderer[i].sortingLayerName = name;
        }
    }
    void setSortingLayer(string name, int index)
    {
        if (meshRenderer == null)
        {
            return;
        }
        for (int i = 0; i < meshRenderer.Length; i++)
        {

            meshRenderer[i].sortingLayerName = name;
            meshRenderer[i].sortingOrder = index;
        }
    }
}
