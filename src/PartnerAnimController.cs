/*
 * Drives a partner's Animator by state hash and relays the partner's animation events to the rest
 * of the game. Callers switch between attack, run and idle states, or send the partner off screen,
 * which plays the move-out state and destroys the object after a delay. The OnAnim methods are
 * called from animation event keys and forward attack, camera shake and particle requests through
 * EventManager, while sounds go straight to SoundManager.
 */
using UnityEngine;
using System.Collections;

public class PartnerAnimController : MonoBehaviour
{
	public Animator animator;
	public Vector3 partnerUiOffset;
	public Vector3 shopChestUiOffset;

	#region hash id
	private readonly int HASH_PARTNER_IDLE = Animator.StringToHash("anim_pt_idle");
	private readonly int HASH_PARTNER_ATK = Animator.StringToHash("anim_pt_atk");
	private readonly int HASH_PARTNER_MOVEIN = Animator.StringToHash("anim_pt_movein");
	private readonly int HASH_PARTNER_MOVEOUT = Animator.StringToHash("anim_pt_moveout");
	private readonly int HASH_PARTNER_RUN = Animator.StringToHash("anim_pt_run");
	private readonly int HASH_TRIGGER_ATK = Animator.StringToHash("triggerAtk");//以前是第三形態。進化版是trigger atk
	#endregion

	public void Attack()
	{
		// Restarting at normalized time 0 replays the attack from its first frame even when that
		// state is already playing.
		animator.Play(HASH_PARTNER_ATK, 0, 0f);
	}

	public void Run(bool enable = true)
	{
		if (enable)
		{
			animator.Play(HASH_PARTNER_RUN);
		}
		else
		{
			animator.Play(HASH_PARTNER_IDLE);
		}
	}

	/// <summary>
	/// With noWait the object is destroyed at once and 0 is returned. Otherwise the current state
	/// length is read after Play and used both as the destroy delay and as the return value, so
	/// callers can wait for it.
	/// </summary>
	public float Moveout(bool noWait = false)
	{
		float length = 0f;
		if (noWait)
		{
			Destroy(gameObject);
		}
		else
		{
			animator.Play(HASH_PARTNER_MOVEOUT);
			length = animator.GetCurrentAnimatorStateInfo(0).length;
			Destroy(gameObject, length);
		}
		return length;
	}

	/// <summary>
	/// Runs the move-out through a coroutine so it begins one frame later; the object is destroyed
	/// 3 seconds after the state starts.
	/// </summary>
	void OnBattlePartnerMoveout(params object[] args)
	{
		Debug.Log("OnBattlePartnerMoveout");
		StartCoroutine(StartMoveoutPartner());
	}

	IEnumerator StartMoveoutPartner()
	{
		yield return null; //等一小太空，讓Idle惦一下

		animator.Play(HASH_PARTNER_MOVEOUT);
		Destroy(gameObject, 3f);
	}

	public void OnAnimAtk()
	{
		// Sends the same event as OnAnimAtkMultiple with a factor of 1, for attack keys that carry
		// no parameter.
		EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkMultiple, 1f);
	}

	public void OnAnimAtkMultiple(float factor)
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkMultiple, factor);
	}

	public void OnAnimAtkEnd()
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.PartnerAtkEnd);
	}

	public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam)
	{
		EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
	}

	public void OnAnimInstantiateParticle(string particleName)
	{
		EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
	}

	/// <summary>
	/// Sends the same InstantiateParticle event as OnAnimInstantiateParticle, so either name works
	/// on an animation key.
	/// </summary>
	public void OnAnimPlayParticle(string particleName)
	{
		EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
	}

	public void OnAnimPlaySound(string soundName)
	{
		SoundManager.instance.PlaySound(soundName);
	}
}
