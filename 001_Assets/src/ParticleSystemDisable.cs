/*
 * Returns a pooled particle effect to its pool once its particle system is no longer alive. Update
 * checks this every frame, then reparents the object under the pool and deactivates it.
 */
using UnityEngine;
using EZObjectPools;

[AddComponentMenu("EZ Object Pool/Pooled Objects/Particle System Disable")]
public class ParticleSystemDisable : PooledObject
{
    //==================================
    // Settings    
    //==================================
    public ParticleSystem Particles;

    //==================================
    // Methods    
    //==================================
    void Awake()
    {
        // Children are searched only when no particle system was assigned; OnEnable logs an error
        // if none is found.
        if (Particles == null)
        {
            Particles = GetComponentInChildren<ParticleSystem>();
        }
    }

    void OnEnable()
    {
        if (Particles == null)
        {
            Debug.LogError("ParticleSystemDisable " + gameObject.name + " could not find any particle systems!");
        }
    }

    void Update()
    {
        if (!Particles.IsAlive())
        {
            // Kill the Particle if its time is up
            transform.parent = ParentPool.transform;
            gameObject.SetActive(false);
        }
    }
}
