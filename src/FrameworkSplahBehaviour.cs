/*
 * Waits half a second after the first frame, then loads the scene named Main.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FrameworkShell
{
    public class FrameworkSplahBehaviour : MonoBehaviour
    {
        bool mInit = false;

        void Update()
        {
            if (mInit)
                return;

            // Setting the flag before starting the coroutine means it starts only once, on the
            // first Update.
            mInit = true;
            StartCoroutine(ExitSplash());
        }

        IEnumerator ExitSplash()
        {
            yield return new WaitForSeconds(0.5f);

            SceneManager.LoadScene("Main");
        }
    }
}
