/*
 * Close destroys this game object, doing nothing if it is inactive in the hierarchy.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CloseWindowManager : MonoBehaviour {
    public void Close()
    {
        if (gameObject != null && gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
        }
    }
}
