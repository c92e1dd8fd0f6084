/*
 * Pool entry that plays its own particle system on Setup and returns itself to the pool after
 * autoDestroyDelay seconds, 1.5 by default. Setup fills the pool fields before starting that
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class BattleEffectData : GameObjectPoolData
{
    public float autoDestroyDelay = 1.5f;
    private ParticleSystem      ps;

    private CoroutineHandle coroutineHandleStartAutoStop;

    public void Setup(string prefabName)
    {
        this.prefabName = prefabName;
        go = base.gameObject;
        isUsed = true;
        
        ps = GetComponent<ParticleSystem>();
        ps.Play(true);
        
        coroutineHandleStartAutoStop = Timing.RunCoroutine(InternalStartAutoStop());
    }

    private IEnumerator<float> InternalStartAutoStop()
    {
        yield return Timing.WaitForSeconds(autoDestroyDelay);
        // Skips the stop if the object was destroyed during the wait.
        if (!IsDestroyed)
        {
            ps.Stop(true);
            GameObjectPoolManager.instance.DisableGameObject(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // The pending timer is killed so it never runs for a destroyed object.
        Timing.KillCoroutines(coroutineHandleStartAutoStop);
    }
}
