/*
 * Forwards callbacks from a shop chest: camera shakes and particles go out as events, sounds play
 * directly, and level-up or death endings call back into the linked chest UI.
 */
using UnityEngine;


public class ShopChestMob : MonoBehaviour
{
	public ShopChestUI shopChestUI;

	public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam)
    {
		EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
	}
	public void OnAnimPlayParticle(string particleName)
	{
		EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
	}
	public void OnAnimPlaySound(string soundName)
	{
		SoundManager.instance.PlaySound(soundName);
	}

	public void OnAnimPlayHitSound(string soundName)
	{
		// Appends the current hit count, so "Hit" with count 2 plays "Hit2".
		SoundManager.instance.PlaySound(soundName + shopChestUI.ChestHitCountNow.ToString());
	}
	public void OnAnimLevelUpEnd()
	{
		shopChestUI.ChestLevelUP();
	}
	public void OnAnimLevelDieEnd() 
	{
		shopChestUI.ShowLayout2();
	}

}
