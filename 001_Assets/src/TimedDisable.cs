using UnityEngine;
using EZObjectPools;

[AddComponentMenu("EZ Object Pools/Pooled Objects/Timed Disable")]
public class TimedDisable : PooledObject
{
    //==================================
    // Variables    
    //==================================
    float timer = 0.0f;

    //==================================
    // Settings    
    //==================================
    /// <summary>
    /// Time to destroy this gameobject
    /// </summary>
    public float DisableTime;

    //==================================
    // Methods    
    //==================================
    void OnEnable()
    {
        // Pooled objects are re-enabled on reuse, so each reuse counts from zero.
        timer = 0; // reset time
    }

    void Update()
    {
        timer += Time.deltaTime;
        // Uses scaled time in seconds; with DisableTime 2 it disables on the first frame after 2 s
        // have passed.
        if (timer > DisableTime)
        {
            // Kill the object if its time is up
            transform.parent = ParentPool.transform;
            gameObject.SetActive(false);
        }
    }
}
