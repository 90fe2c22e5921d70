/*
 * Loads the scene named by loadAfterwards, Menu3D by default; Start does so right away through
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaitForUnityLogo : MonoBehaviour {
        public string loadAfterwards = "Menu3D";
        bool started;

        public void Start() {
                noNeedToWaitHopefully();
        }

        void noNeedToWaitHopefully ()
        {
                done();
        }

        IEnumerator waitToBeSure ()
        {
                yield return new WaitForSeconds(0.1f);
                started = true;
        }

        /// <summary>
        /// Update also loads it once started is true and the splash screen is gone; waitToBeSure
        /// sets started after 0.1 s.
        /// </summary>
        void Update ()
        {
                if (!started)
                {
                        return;
                }

                if (!Application.isShowingSplashScreen)
                {
                        done();
                }
        }

        void done ()
        {
                SceneManager.LoadScene(loadAfterwards);
        }
}
