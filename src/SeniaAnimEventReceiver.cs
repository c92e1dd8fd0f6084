/*
 * Relays the main character's animation events to the game. Skill damage multipliers, the mob
 * death check and skill end go out as BattleCharAnimEvent payloads, while camera shakes,
 * particles, time scale changes and the fade effect use their own event ids. Sounds are played
 * directly through SoundManager.
 */
using UnityEngine;

public class SeniaAnimEventReceiver : MonoBehaviour
{
	public void OnAnimSkillMultiple(float factor)
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillMultiple, factor);
	}

	public void OnAnimSkillCheckMobDie()
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillCheckMobDie);
	}

	public void OnAnimSkillEnd()
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, BattleAnimEvent.SkillEnd);
	}

	public void OnAnimPlaySound(string soundName)
	{
		SoundManager.instance.PlaySound(soundName);
	}

	public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam)
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
	}

	public void OnAnimPlayParticle(string particleName)
	{
		EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
	}

	/// <summary>
	/// Sends the same event as OnAnimPlayParticle, so either name can be used on an animation key.
	/// </summary>
	public void OnAnimInstantiateParticle(string particleName)
	{
		EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
	}

	/// <summary>
	/// The string from the animation event is forwarded unparsed; the listener of ChangeTimeScale
	/// decides its format.
	/// </summary>
	public void OnAnimChangeTimeScale(string eventData)
	{
		EventManager.instance.SendEvent(EventManager.EventID.ChangeTimeScale, eventData);
	}

	public void OnAnimPlayImageFadeInOutEffect()
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleFadeInOutEffect);
	}

	public void OnAnimSkillCutin()
    {
        Debug.LogError("之後把cutin動畫加在這邊");
    }
}
