/*
 * Plays the quest clear banner when the battle sends BattleShowQuestClear, and reports back with
 * BattleShowQuestClearComplete once the Spine animation ends. The CanvasGroup cached in Awake is
 * forced to full alpha before each play. The coroutine handle lets a new request stop one still
 * running. On Start the component also logs the names, components and texts of its whole child
 * hierarchy, and OnDestroy releases both the event registration and the coroutine.
 */
using System.Collections.Generic;
using MovementEffects;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class QuestClearUI : MonoBehaviour
{
	#region sound effects
	public const string SOUNDFX_QUEST_CLEAR = "questClear";
	#endregion

	/// <summary>
	/// Name of the Spine animation to play, passed to SetAnimation as is.
	/// </summary>
	private const string ANIM_SPINE_PLAY = "2";

	public SkeletonGraphic skeletonGraphic;
	public Animator blackAnim;

	CoroutineHandle CoroutineQuestClearAnim;
	CanvasGroup canvasGroup;

	readonly int HASH_ANIM_QUEST_CLEAR = Animator.StringToHash("anim_ui_quest_clear");

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Start()
	{
		Debug.Log("!! QuestClearUI Start ====================");

		// Subscribing to Complete ties the end of the Spine clip to OnSpineComplete, which stops
		// the BGM and raises the completion event.
		skeletonGraphic.AnimationState.Complete += OnSpineComplete;

		EventManager.instance.RegisterEvent(EventManager.EventID.BattleShowQuestClear, OnBattleShowQuestClear);

		ForeachAllComponent(transform);
		OnShowChild(transform);
		OnShowText(transform);
	}	
	

	void OnDestroy()
	{
		Timing.KillCoroutines(CoroutineQuestClearAnim);

		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleShowQuestClear, OnBattleShowQuestClear);
	}

	void OnBattleShowQuestClear(params object[] args)
	{
		// While the ranking manager is active, the request only unregisters the ranking events; no
		// banner is shown and no completion event is sent.
		if (RankingManager.instance.isActive)
		{
			RankingManager.instance.UnRegisterEvent();
			return;
		}

		if (CoroutineQuestClearAnim.IsValid)
		{
			Timing.KillCoroutines(CoroutineQuestClearAnim);
		}
		CoroutineQuestClearAnim = Timing.RunCoroutine(OnStartQuestClearAnim());
	}

	IEnumerator<float> OnStartQuestClearAnim()
	{
		if (canvasGroup.alpha != 1f)
		{
			canvasGroup.alpha = 1f;
		}

		// Plays on track 0 without looping, so Complete fires once when the clip ends.
		skeletonGraphic.AnimationState.SetAnimation(0, ANIM_SPINE_PLAY, false);
		SoundManager.instance.PlayJungle(SOUNDFX_QUEST_CLEAR);

		yield return Timing.WaitForOneFrame;
	}

	void OnSpineComplete(TrackEntry trackEntry)
	{
		SoundManager.instance.StopBgm();
		EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClearComplete);
	}



	/// <summary>
	/// Walks the hierarchy depth first. For each child it recurses into that child's children
	/// before logging the child's own components, so deeper objects are logged before their
	/// parents; the root itself is logged separately from Start.
	/// </summary>
	private void OnShowChild(Transform parent)
	{

		for (int i = 0; i < parent.childCount; i++)
		{

			Debug.Log("!!!父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
			//如果子级下面还有子级
			OnShowChild(parent.GetChild(i));

			ForeachAllComponent(parent.GetChild(i));



		}
	}



	private void OnShowText(Transform tr)
	{


		// GetComponentsInChildren includes the root and, without the includeInactive flag, only
		// active objects.
		Text[] tt = tr.GetComponentsInChildren<Text>();

		for (int i = 0; i < tt.Length; i++)
		{
			Debug.Log("!!!字体父对象的名字是：" + tt[i].transform.parent.name + "字体的名字是：" + tt[i].transform.name + "字体是" + tt[i].text);
		}
	}
	public void ForeachAllComponent(Transform obj)
	{
		Component[] components = obj.GetComponents<Component>();
		for (int i = 0; i < components.Length; i++)
		{
			Debug.Log(obj.name + "对象的组件是：" + components[i].GetType());
		}
	}

}
