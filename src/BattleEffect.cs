/*
 * Drives pooled particle effects from the BattleEffect resource folder through three EventManager
 * events. PlayParticle loads a prefab, enables a pooled copy, plays it and records it;
 * StopParticle finds the first recorded copy with the given prefab name, stops it and disables it
 * in the pool half a second later. InstantiateParticle enables a pooled copy whose
 * BattleEffectData plays and auto-stops it, so those copies are not recorded here. Handlers are
 * registered in Start and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Serializable pairing of a particle system with a playback speed, default 1, so both can be
/// edited in the inspector.
/// </summary>
[System.Serializable]
public class ParticleData
{
    public ParticleSystem ps;
    public float speed = 1.0f;

    public ParticleData(ParticleSystem ps, float speed)
    {
        this.ps = ps;
        this.speed = speed;
    }
}

public class BattleEffect : MonoBehaviour
{
    private const string PATH_BATTLEEFFECT = "BattleEffect/";
    
    /// <summary>
    /// Copies started by PlayParticle and not yet stopped.
    /// </summary>
    List<GameObjectPoolData> listParticleSystem = new List<GameObjectPoolData>();

    private void Start()
    {
        Debug.Log("!! BattleEffect Start ===========");
        
        EventManager.instance.RegisterEvent(EventManager.EventID.PlayParticle, OnPlayParticle);
        EventManager.instance.RegisterEvent(EventManager.EventID.StopParticle, OnStopParticle);
        EventManager.instance.RegisterEvent(EventManager.EventID.InstantiateParticle, OnInstantiateParticle);
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.PlayParticle, OnPlayParticle);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.StopParticle, OnStopParticle);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.InstantiateParticle, OnInstantiateParticle);
    }

    private void OnPlayParticle(params object[] args)
    {
        string particleName = args[0] as string;
        Timing.RunCoroutine(StartPlayParticle(PATH_BATTLEEFFECT + particleName));
    }
    
    private void OnStopParticle(params object[] args)
    {
        string particleName = args[0] as string;
        Timing.RunCoroutine(StartStopParticle(particleName));
    }
    
    private IEnumerator<float> StartPlayParticle(string particleName)
    {
        // The coroutine only issues the load and ends; the particle starts inside the load
        // callback.
        ResourceManager.instance.Load(particleName, obj => {

            if (obj == null)
            {
                Debug.LogError("找不到BattleEffect, particleName=" + particleName);
            }
            else
            {
                var go = obj as GameObject;
                // The pool is keyed by the loaded object's name, which StopParticle later matches
                // through prefabName.
                var goData = GameObjectPoolManager.instance.EnableGameObject(go.name, go);

                var ps = goData.go.GetComponent<ParticleSystem>();
                ps.Play(true);
            
                listParticleSystem.Add(goData);
            }
        });

        yield break;
    }
    
    private IEnumerator<float> StartStopParticle(string particleName)
    {
        // Find returns the first match, so with two copies of one effect a single stop call stops
        // one of them.
        var goData = listParticleSystem.Find(data => {
            return data.prefabName == particleName;
        });

        if (goData != null)
        {
            goData.go.GetComponent<ParticleSystem>().Stop(true);
            // Removed before the wait so another stop during the half second does not find the
            // same copy.
            listParticleSystem.Remove(goData);

            // The delay lets already emitted particles play out before the object is disabled.
            yield return Timing.WaitForSeconds(0.5f);
            GameObjectPoolManager.instance.DisableGameObject(goData);
        }
        else
        {
            Debug.LogWarning("沒有啟動的particle, particleName=" + particleName);
        }
    }
    
    private void OnInstantiateParticle(params object[] args)
    {
        string particleName = args[0] as string;
        ResourceManager.instance.Load("BattleEffect/" + particleName, obj => {
            
            var go = obj as GameObject;

            if (go != null)
            {
                StartInstantiateParticle_2(go);
            }
            else
            {
                Debug.LogError("OnInstantiateParticle: 找不到particle=BattleEffect/" + particleName);
            }
        });        
    }
    
    private void StartInstantiateParticle_2(GameObject go)
    {
        GameObjectPoolData goData = GameObjectPoolManager.instance.EnableGameObject(go.name, go);
        var battleEffectData = goData.go.GetComponent<BattleEffectData>();
        if (battleEffectData != null)
        {
            battleEffectData.Setup(go.name);
        }
        else
        {
            Debug.LogErrorFormat("{0} 需要有BattleEffectData", go.name);
            // A prefab without BattleEffectData logs an error and gets one added, so it still
            // plays and returns to the pool.
            goData.go.AddComponent<BattleEffectData>().Setup(go.name);
        }
    }
}
