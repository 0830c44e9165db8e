/*
 * Sets a static flag when the application starts quitting, which any code can read.
 */
using UnityEngine;

public class RunnerBehaviour : MonoBehaviour
{

    private void OnApplicationQuit()
    {
        isQuitting = true;
    }

    public static bool isQuitting = false;

}
