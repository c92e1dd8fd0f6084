/*
 * Particle object that listens for a destroy event carrying its name, then stops emitting and
 * destroys itself one second later.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]

public class DestroyParticleSystemEventReceiver : MonoBehaviour
{
    void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.DestroyParticle, OnDestroyParticle);
    }

    void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.DestroyParticle, OnDestroyParticle);
    }

    void OnDestroyParticle(params object[] args)
    {
        // args[0] must match this GameObject's name; every other listener ignores the event.
        if (args[0].ToString() == gameObject.name)
        {
            GetComponent<ParticleSystem>().Stop(true);
            Destroy(gameObject, 1.0f);
        }
    }
}
