using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using UnityEngine.Events;
using Firebase.Analytics;

public partial class TutorialManager : UnityEngine.MonoBehaviour {
	private const string L10N_TUTO_END_RATING = "TUTO_END_RATING";
	private const string AndroidRatingURI = "http://play.google.com/store/apps/details?id={0}";
	private const string iOSRatingURL = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";
	private const string IOSRatingURI = "itms-apps://itunes.apple.com/app/id{0}";

	private static TutorialManager m_instance;
	public static TutorialManager instance {
		get {
			if (m_instance == null) {
				m_instance = new GameObject("TutorialManager").AddComponent<TutorialManager>();
			}

			return m_instance;
		}
	}
	public TUTORIAL_STEP tutorialStep = TUTORIAL_STEP.NONE;
	public bool TargetUIloadingComplete = false;
	public static bool IS_TUTORIAL;
	public enum TARGET_UI_STATE { NONE, WAIT_LOAD }
	public TARGET_UI_STATE TargetUIState;
	private TutorialUI currentTutorialUI = null;

	int count = 0;
	bool isClear = false;
	bool isTargetDead = false;
	float autoClearTime = 0f;

	TutorialTable tutorialTable = null;

	MovementEffects.CoroutineHandle coroutineOnStartTimeOut;

	bool isWaitingPlayerCloseUI = false;

	void Awake() {
		if (m_instance != null && m_instance != this) {
			Debug.LogWarning("TutorialManager has been instantiated.");
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		m_instance = this;
		gameObject.name = "TutorialManager";
	}

	public IEnumerator<float> StartTutorial(TUTORIAL_STATE state) {
		if (!SeniaDefineScriptableObject.instance.IgnoreTutorial && !SeniaPlayerData.instance.ListTutorialFlag.Contains ((int)state)
			&& !isWaitingPlayerCloseUI && currentTutorialUI == null) {
			if (tutorialTable == null) {
				tutorialTable = TableManager.instance.GetLoadedTable<TutorialTable>("tutorial");
			}

			this.tutorialStep = (TUTORIAL_STEP)state;
			switch (state) {
			case TutorialManager.TUTORIAL_STATE.ATTACK:
				EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TutorialManager.TUTORIAL_STATE.ATTACK, false);
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleTapAttack, OnBattleTapAttack);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false)));
				EventManager.instance.SendEvent(EventManager.EventID.TutorialEvent, TutorialManager.TUTORIAL_STATE.ATTACK, true);
				break;
			case TutorialManager.TUTORIAL_STATE.PROGRESS:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false)));
				break;
			case TutorialManager.TUTORIAL_STATE.CHARACTER_LV_UP:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.SKILL_BTN:
				autoClearTime = 10f;
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.BOSS_BATTLE:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false)));
				break;
			case TutorialManager.TUTORIAL_STATE.SKILL_BREAK:
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnBattleMobAnimEvent);
				EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false)));
				break;
			case TutorialManager.TUTORIAL_STATE.HOME_TOP_QUEST:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.GOD_REALM:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) {
					yield break;
				}
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.RETURN_BATTLE:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				if (SeniaPlayerData.instance.CurrentPartnerID != 0) {
					SaveTutorial (state);
					yield break;
				}
				if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) {
					yield break;
				}
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.SKILL_RUNE:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				if (SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state)) {
					yield break;
				}
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiLockCloseState, true);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
				case TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false)));
				break;
			case TutorialManager.TUTORIAL_STATE.FREE_MOON_MOON2:
				EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, false, true);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.FREE_CHEST:
				EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (true, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.RATING:
				UIManager.instance.OpenUI<CommonInfoUI> ("UI/ui_commonInfo", (ui) =>
				{
					ui.Setup (LocalizationManager.instance.GetString (L10N_TUTO_END_RATING, true), null, () =>
					{
						string url = string.Empty;
						string appId = string.Empty;
#if UNITY_ANDROID
						url = AndroidRatingURI.Replace("{0}", Application.identifier);
#elif UNITY_IPHONE
						url = iOSRatingURL;
#elif UNITY_EDITOR
						url="";
#else
						appId = string.Empty;
#endif
						if (!string.IsNullOrEmpty(url)) {
							Application.OpenURL(url);
						} else {
							Debug.LogWarning("Unable to open URL, invalid OS");
						}
					}, () =>
					{
						Debug.Log("OnClickBtnCancel: cancel");
					});
				}, UIManager.TransferEffect.FADE, false);
				break;
			case TutorialManager.TUTORIAL_STATE.REALM:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.LV20_SHOP_BUNDLE:
				yield return Timing.WaitForSeconds (1f);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.LV40_SHOP_BUNDLE:
				yield return Timing.WaitForSeconds (1f);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL:
				yield return Timing.WaitForSeconds (1f);
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartWaitPlayerCloseUI()));
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false, UpdateTutoCompleteFlag)));
				break;
			case TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL_RANK:
				yield return Timing.WaitUntilDone (Timing.RunCoroutine (StartOpenTutorialUI (false, UpdateTutoCompleteFlag)));
				break;
			default: break;
			}

			this.count = 0;
			this.isClear = false;
			this.isTargetDead = false;
			this.TargetUIloadingComplete = false;
			IS_TUTORIAL = true;

			ZalvanoAnalyticsManager.LogTutorial("begin", ((int)this.tutorialStep).ToString());
			
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.OnStartTutorial()));
			{
				SaveTutorial (state);
				ZalvanoAnalyticsManager.LogTutorial("complete", ((int)this.tutorialStep).ToString());

				this.tutorialStep = TUTORIAL_STEP.NONE;
				IS_TUTORIAL = false;
			}
		}
	}

	public void SaveTutorial(TUTORIAL_STATE state) {
		if (!SeniaPlayerData.instance.ListTutorialFlag.Contains ((int)state)) {
			Debug.Log (string.Format ("==Tutorial [{0}] Complete==", state.ToString ()));
			SeniaPlayerData.instance.ListTutorialFlag.Add ((int)state);
		}
	}

#if REPEAT
	public IEnumerator<float> UpdateStep() {
		//업데이트 시작
		while (this.tutorialStep != TutorialManager.TUTORIAL_STEP.NONE) {
			TutorialData data = this.tutorialTable.GetTutorialDataBywStep((int)this.tutorialStep);

			if (data != null) {
				bool doOnlyOnce = false;
				long startEpochTime = Mathw.GetEpochTime();
				long remainSecond = SeniaPlayerData.instance.IsSkipAndTouchAnywhereTutorial() ? 1L : 60L;

				while (!doOnlyOnce && Mathw.GetEpochTime() < startEpochTime + remainSecond) {
					switch (this.tutorialStep) {
					case TUTORIAL_STEP.STEP_ATTACK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_NEXT_PROGRESS_STAGE_TALK:
						{
							this.count = 1;
							break;
						}
					case TUTORIAL_STEP.STEP_CHR_BTN:
						{
							if (!UIManager.instance.IsExistUI("ui_character")) {
								EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, true, true)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_CHR_LVUP_BTN:
						{
							if (this.isClear) {
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_CHR_LVUP_TALK:
						{
							if (this.isClear) {
								EventManager.instance.SendEvent(EventManager.EventID.MenuBtnUnlock);
									yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_SKILL_BTN:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, true)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_SKILL_USE:
						{
							if (this.isClear) {
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_NEXT_PROGRESS_STAGE_BOSS_TALK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitForSeconds (3f);
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_BOSS_SKILL_USE_TALK:
						{
							if (this.isClear) {
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_BOSS_SKILL_USE:
						{
							if (this.isClear) {
								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_BOSS_SKILL_BREAK_TALK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_BOSS_SKILL_BREAK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, true)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_BOSS_BATTLE_CLEAR:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, true)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_STAGE_CLEAR:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, true)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_TOP_QUEST_CLEAR:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_TOP_QUEST_CREATE:
						{
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_TOP_QUEST:
						{
							if (this.isClear) {
								if (UIManager.instance.IsExistUI("ui_quest") == false) {
									EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
								}

								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_TOP_QUEST_GET_TALK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_GOD_REALM_BUTTON:
						{
							if (this.isClear) {
								if (UIManager.instance.IsExistUI("ui_godrealm") == false) {
									EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
								}

								yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
								doOnlyOnce = true;
							}
							break;
						}
					case TUTORIAL_STEP.STEP_GOD_REALM_SUCCESS_LONG_TALK_1_3:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_GOD_REALM_SUCCESS_LONG_TALK_2_2:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
		
							EventManager.instance.SendEvent(EventManager.EventID.MenuBtnUnlock);
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_SEMIMARKET:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_FORGE:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE_TALK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE2:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE_SUCCESS_TALK:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE_SUCCESS_MENU:
						{
							if (UIManager.instance.IsExistUI("ui_weapon_lvup") == false) {
								EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
							}

							EventManager.instance.SendEvent(EventManager.EventID.WeaponLvUpUiLock);
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							EventManager.instance.SendEvent(EventManager.EventID.WeaponLvUpUiUnLock);
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE_AFTER_MENU:
						{
							//강화 성공 후 메뉴
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							EventManager.instance.SendEvent(EventManager.EventID.MenuBtnUnlock);
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_ENHANCE_AFTER_TALK:
						{
							//강화 성공 후 대화
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_UNEQUIP_HEIM:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_WEAPON_SEMIBUILD_HEIM:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_PARTNER_SUMMON_BUTTON:
						{
							if (UIManager.instance.IsExistUI("ui_weapon_lvup") == false) {
								EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
							}
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));

							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							EventManager.instance.SendEvent(EventManager.EventID.MenuMainBtnShowPartner);
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_SETTINGS_CIRCLE_BUTTON:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_SETTINGS_UI:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_2ND_WEAPON:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_MOON_MOON:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_MOON_MOON_2:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, true)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_GACHA_CHEST_BUTTON:
						{
							if (UIManager.instance.IsExistUI("ui_weapon_lvup") == false) {
								EventManager.instance.SendEvent(EventManager.EventID.MenuBtnLock);
							}
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));

							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_RATING:
						{
							UIManager.instance.OpenUI<CommonInfoUI> ("UI/ui_commonInfo", (ui) =>
								{
									ui.Setup (LocalizationManager.instance.GetString (L10N_TUTO_END_RATING), "", () =>
										{
											string url = string.Empty;
											string appId = string.Empty;
											#if UNITY_ANDROID
												url = AndroidRatingURI.Replace("{0}", Application.identifier);
											#elif UNITY_IPHONE
												url = iOSRatingURL;
											#else
												appId = string.Empty;
											#endif
											if (!string.IsNullOrEmpty(url)) {
												Application.OpenURL(url);
											} else {
												Debug.LogWarning("Unable to open URL, invalid OS");
											}
										}, () =>
										{
											Debug.Log("OnClickBtnCancel: cancel");
										});
								}, UIManager.TransferEffect.FADE, false);
							doOnlyOnce = true;
							break;
						}
					case TUTORIAL_STEP.STEP_REALM_TOUCH:
						{
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (true, false, false)));
							yield return Timing.WaitUntilDone (Timing.RunCoroutine (GoNextTutoStep (false, false, false)));
							doOnlyOnce = true;
							break;
						}
					default:
						{
							break;
						}
					}
					if (!doOnlyOnce) {
						yield return Timing.WaitForOneFrame;
					}
				}

				this.OnCloseTutorialUI();
			}
			else {
				this.SaveTutorial((TUTORIAL_STATE)tutorialStep);
				ZalvanoAnalyticsManager.LogTutorial("complete", ((int)this.tutorialStep).ToString());

				this.tutorialStep = TUTORIAL_STEP.NONE;
			}
		}
	}
#endif
#if REPEAT
	/*waitNextUI - 트튜토리얼 체인지시 다음 UI 로딩 기다렸다가 튜토리얼 실행여부
	onlyUpdateCanvas - 튜토리얼 UI 출력시 캔버스만 그림자 뜸
	disableBtns - 튜토리얼 UI 출력시 터치 여부*/
	public IEnumerator<float> GoNextTutoStep(bool waitNextUI, bool onlyUpdateCanvas, bool disableBtns) {
		if (this.currentTutorialUI != null) {
			this.currentTutorialUI.OnCloseTutorialUI();
			this.currentTutorialUI = null;
		}

		if (waitNextUI == true) {
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.WaitUiTimeOut(3f)));
		}
		
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(this.StartOpenTutorialUI(disableBtns, waitNextUI == true ? OnCloseTutorialUI : null)));
	}

	IEnumerator<float> WaitUiTimeOut (float time) {
		var clickWaitTime = time;
		var autoCutTimer = clickWaitTime / 2f;
		
		//대화 자동넘김
		while (clickWaitTime > 0f) {
			//기본 대화는 3초, 스킬 사용시 10초에 한번씩 일어나는 대화는 10초
			if (this.isClear) {
				yield break;
			}
			
			if (autoCutTimer < 0f && time != this.autoClearTime) {
				if (this.TargetUIloadingComplete) {
					break;
				}
			}
			
			clickWaitTime -= TimeManager.instance.GetDeltaTime(EngineType.CLIENT);
			if (autoCutTimer > 0) {
				autoCutTimer -= TimeManager.instance.GetDeltaTime(EngineType.CLIENT);
			}
			
			yield return Timing.WaitForOneFrame;
		}
	}
#endif

	void OnBattleTapAttack(params object[] args) {
		this.count++;
	}

	void UpdateTutoCompleteFlag() {
		isClear = true;
	}

	void OnTargetEventClear(params object[] args) {
		this.isClear = true;
	}

	void OnBattleSkillStart(params object[] args) {
		if ((int)args[0] == 0) {
			this.isClear = true;
		}
	}

	void OnBattleMobAnimEvent(params object[] args) {
		BattleAnimEvent animEvent = (BattleAnimEvent)args[0];
		if(animEvent == BattleAnimEvent.MobDie){
			this.isTargetDead = true;
		}
	}

	IEnumerator<float> StartWaitPlayerCloseUI() {
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitPlayerCloseUI()));
	}

#if REPEAT
	IEnumerator<float> StartOpenTutorialUI(bool p_disableBtn, UnityAction p_cb = null) {
		if (currentTutorialUI != null) {
			yield break;
		}

		isWaitingPlayerCloseUI = true;

		UIManager.instance.OpenUI<TutorialUI>("UI/ui_tutorial", (ui) => {
			List<string> refList = tutorialTable.GetDialogueX(tutorialStep);
			string text = "";

			for (int i = 0; i < refList.Count; i++) {
				text += refList[i];
			}

			ui.Setup (tutorialStep, text, p_disableBtn, () => {
				if (p_cb != null) {
					p_cb();
				}

				isWaitingPlayerCloseUI = false;
			});

			currentTutorialUI = ui;
		}, UIManager.TransferEffect.NONE, false);

		yield break;
	}
#endif

	void OnCloseTutorialUI() {
		if (currentTutorialUI == null) {
			return;
		}
		
		currentTutorialUI.OnCloseTutorialUI();
		currentTutorialUI = null;
	}

	public bool IsDoingTutorial() {
		if (this.tutorialStep == TUTORIAL_STEP.NONE || this.tutorialStep == TUTORIAL_STEP.STEP_RATING) {
			return false;
		} else {
			return true;
		}
	}

	public bool IsCompleteTutorial(TUTORIAL_STATE state) {
		if (SeniaPlayerData.instance.ListTutorialFlag.Contains ((int)state)) {
			return true;
		} else {
			return false;
		}
	}
}
