/*
 * Makes a menu raven fly off once when OnGlobalFlyAway is called: after a random delay of up to
 * one second it triggers the Animator's fly animation, waits 0.3 s, starts moving and spawns the
 * optional sound object. FixedUpdate then moves the transform each fixed step with speeds
 * randomised per flight, climbing fast at first and, after 0.3 s, trading upward speed for
 * sideways speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuRaven : MonoBehaviour
{
        public GameObject ravenSound;

        float time;
        bool flying;
        float startTime;

        float randomX;
        float randomY;
        float randomZ;
        bool started;

        public MenuRaven()
        {
        }
        
        void Start()
        {
        }

        public void OnGlobalFlyAway()
        {
                // Only the first call starts a flight; later calls return at once.
                if (started) {
                        return;
                }
                StartCoroutine(wait());
                started = true;
        }

        IEnumerator wait ()
        {
                // Random.Range with a float bound gives a delay between 0 and 1 s.
                yield return new WaitForSeconds(Random.Range(0, 1f));
                GetComponent<Animator>().SetTrigger("fly");
                yield return new WaitForSeconds(0.3f);
                internFlyAway();

                if (ravenSound)
                {
                        Instantiate(ravenSound);
                }
        }

        void internFlyAway()
        {
                // let him fly                
                GetComponent<Animator>().SetTrigger("fly");
                flying = true;
                startTime = time;

                // Integer overloads: randomX is 0 to 9 and randomY -10 to 199.
                randomX = Random.Range(0, 10);
                randomY = Random.Range(-10, 200);
                randomZ = 0;
        }

        public void FixedUpdate()
        {
                if (!flying)
                {
                        return;
                }

                float flySpeedX = 10 + randomX;
                float flySpeedY = 300 + randomY;
                float flySpeedZ = 10 + randomZ;

                // After 0.3 s, p ramps over the next 0.3 s: Y speed drops by up to 250 and X speed
                // gains p times a fresh 200 to 399 each step. Example: randomY 0 gives Y speed 300
                // at first and 50 once p reaches 1.
                if (time - startTime > 0.3f)
                {
                        float p = Mathf.Clamp01((time - startTime - 0.3f) / 0.3f);
                        flySpeedY -= Interpolate.Linear(0, 1, p, 1) * 250f;
                        flySpeedX += Interpolate.Linear(0, 1, p, 1) * Random.Range(200, 400);
                }
                
                transform.SetX(transform.GetX() + TimeEx.FixedGameDeltaTime * flySpeedX);
                transform.SetY(transform.GetY() + TimeEx.FixedGameDeltaTime * flySpeedY);
                transform.SetZ(transform.GetZ() + TimeEx.FixedGameDeltaTime * flySpeedZ);

                time += TimeEx.FixedGameDeltaTime;
        }
}
