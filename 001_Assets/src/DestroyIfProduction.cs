/*
 * Destroys its own game object as soon as Start runs.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DestroyIfProduction : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
