using System;
using System.Collections;
using System.Collections.Generic;
using DamageNumbersPro;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using UnityEngine.Purchasing;

public partial class BattleScene : MonoBehaviour
{
	private IEnumerator<float> State_Init()
	{
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharAnimEvent, new EventManager.EventCallBack(OnCharAnimEvent));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, new EventManager.EventCallBack(OnMobAnimEvent));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattlePauseEvent, new EventManager.EventCallBack(OnBattlePauseEvent));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleFairyAttack, new EventManager.EventCallBack(OnBattleFairyAttack));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleFairyRecoverHp, new EventManager.EventCallBack(OnBattleFairyRecoverHp));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleGetExp, new EventManager.EventCallBack(OnBattleGetExp));
		EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiClickSkillBtn, new EventManager.EventCallBack(OnBattleClickSkillBtn));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleBossAtk, new EventManager.EventCallBack(OnBattleBossAtk));
		EventManager.instance.RegisterEvent(EventManager.EventID.UI_OpenMissionUI, new EventManager.EventCallBack(OnOpenMissionUI));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleJumpToBossArea, new EventManager.EventCallBack(OnBattleJumpToBossArea));
		EventManager.instance.RegisterEvent(EventManager.EventID.RetireUiBossBtn, new EventManager.EventCallBack(OnBattleRetireBoss));
		EventManager.instance.RegisterEvent(EventManager.EventID.ContinueUiBossBtn, new EventManager.EventCallBack(OnBattleContinueBoss));
		EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiClickEventTouchUI, new EventManager.EventCallBack(OnClickEventTouch));
		EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiClickRetireBossBtn, new EventManager.EventCallBack(OnClickMenuUiRetireBoss));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleFadeInOutEffect, new EventManager.EventCallBack(OnBattleFadeInOutEffect));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobFlee, new EventManager.EventCallBack(OnBattleMobFlee));
		EventManager.instance.RegisterEvent(EventManager.EventID.SetCurrentPartner, new EventManager.EventCallBack(OnSetCurrentPartner));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleJumpToRealmArea, new EventManager.EventCallBack(OnBattleJumpToRealmArea));
		EventManager.instance.RegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, new EventManager.EventCallBack(OnUpdatePartnerTotalAtk));
		EventManager.instance.RegisterEvent(EventManager.EventID.UpdateSkillRune, new EventManager.EventCallBack(OnUpdateSkillRune));
		EventManager.instance.RegisterEvent(EventManager.EventID.SettingsEnableMoonMoon, new EventManager.EventCallBack(OnSettingsEnableMoonMoon));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleDropOutAdsSp, new EventManager.EventCallBack(OnBattleDropOutAdsSp));
		EventManager.instance.RegisterEvent(EventManager.EventID.StartCountdownAdsChest, new EventManager.EventCallBack(OnStartCountdownAdsChest));
		EventManager.instance.RegisterEvent(EventManager.EventID.TutorialEvent, new EventManager.EventCallBack(OnStartCheckTutorialEvent));
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleShowQuestClearComplete, new EventManager.EventCallBack(OnShowQuestClearComplete));
		// The Senia and partner offset positions are cached before any yield, so they hold the
		// layout as first placed in the scene.
		tmpSeniaOffsetPos = offsetSenia.transform.localPosition;
		tmpPartnerOffsetPos = partnerOffset.localPosition;
		// The full table set loads only when the player data has not already loaded it. The
		// interval and realm tables below load on every entry, and every table read by
		// GetLoadedTable afterwards must be one of those loaded here or earlier.
		if (!SeniaPlayerData.IsloadTableComplete)
		{
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<AreaTable>("area")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<QuestTable>("quest")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobGroupTable>("mob_group")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobTable>("mob")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobStatsTable>("mob_stats")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<CharacterTable>("character")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<SkillTable>("skill")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponTable>("weapon")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponStatTable>("weapon_stat")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<DropgroupTable>("dropgroup")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerTable>("partner")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerRankupTable>("partner_rankup")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerCollectTable>("partner_collect")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<OfflineRewardTable>("offline_reward")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<IndexSetTable>("indexSet")));
			yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<TutorialTable>("tutorial")));
		}
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<IntervalTable>("interval")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<RealmTable>("realm")));
		areaTable = TableManager.instance.GetLoadedTable<AreaTable>("area");
		areaDicTable = areaTable.dicTableData;
		mobGroupTable = TableManager.instance.GetLoadedTable<MobGroupTable>("mob_group");
		mobTable = TableManager.instance.GetLoadedTable<MobTable>("mob").dicTableData;
		mobStatsTable = TableManager.instance.GetLoadedTable<MobStatsTable>("mob_stats").dicTableData;
		characterTable = TableManager.instance.GetLoadedTable<CharacterTable>("character").dicTableData;
		skillTable = TableManager.instance.GetLoadedTable<SkillTable>("skill");
		itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
		weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
		dropgroupTable = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");
		partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
		partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");
		indexSetTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
		// Table data alone is not enough to set up the battle; the character controller must
		// already have its data, so this polls once per frame until it does. If the data never
		// arrives, this coroutine never finishes.
		while (characterControllerBase.characterData == null)
		{
			yield return Timing.WaitForOneFrame;
		}
		characterControllerBase.RevertHP(-1);
		currentPlayerCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		skillTable.UpdateSkillUnlock();
		// This is called directly with an empty argument array to apply the current setting once.
		// The handler must therefore tolerate zero arguments.
		OnSettingsEnableMoonMoon(new object[0]);
		SetupSkillButtonData();
		// This pools 150 SP drop-out objects up front. Setup does not run until the pool is
		// filled.
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(GameObjectPoolManager.instance.PreloadGameObject(BattleScene.KEY_BATLE_DROPOUT_SP, spOffset.gameObject, 150)));
		Debug.Log("ALL tables are loaded");
		coroutineStartCountdownAdsChest = Timing.RunCoroutine(StartCountdownAdsChest());
		// The second debug flag wins over the first and always starts at area 0. The first flag
		// only shows the debug UI and never calls Setup.
		if (SeniaDefineScriptableObject.instance.BattleSceneDebugMode2)
		{
			Setup(0);
		}
		else if (SeniaDefineScriptableObject.instance.BattleSceneDebugMode)
		{
			showDebugUI = true;
		}
		else
		{
			Setup(SeniaPlayerData.instance.CurrentAreaID);
		}
	}

	/// <summary>
	/// This preloads one inactive prefab per distinct mob model across every area on the current
	/// area's map, then hands off to background loading.
	/// </summary>
	private IEnumerator<float> State_PreloadMobResource()
	{
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
		// The battle cameras are re-enabled once, and the list is nulled so that later preloads
		// skip this block.
		if (listBattleCamera != null)
		{
			foreach (GameObject current in listBattleCamera)
			{
				current.SetActive(true);
			}
			listBattleCamera = null;
		}
		ClearPreloadMobResource();
		// A current area ID that is missing from the area table throws here.
		List<AreaData> listArea = areaTable.GetAreaList(areaDicTable[currentAreaID].mapid);
		for (int i = 0; i < listArea.Count; i++)
		{
			List<MobGroupData> listMobGroup = mobGroupTable.GetAllMobGroupData(listArea[i].mobgroup);
			for (int j = 0; j < listMobGroup.Count; j++)
			{
				MobData mobData = mobTable[listMobGroup[j].mobid];
				string bundlePrefabName = "Battle/" + mobData.model;
				// Models shared by several mob groups or areas are keyed by bundle path, so each
				// is loaded only once. The Add in the callback would throw on a duplicate key.
				if (dicPreloadMob.ContainsKey(bundlePrefabName))
				{
					continue;
				}
				// The loads run one at a time. The loop waits on this flag, which only the load
				// callback clears, so a load that never calls back stalls the preload.
				bool waitLoading = true;
				ResourceManager.instance.LoadGameObject<Transform>(bundlePrefabName, delegate(Transform trans)
				{
					trans.gameObject.SetActive(false);
					dicPreloadMob.Add(bundlePrefabName, trans.gameObject);
					waitLoading = false;
					Debug.Log("State_PreloadMobResource: bundlePrefabName=" + bundlePrefabName);
				}, null);
				while (waitLoading)
				{
					yield return Timing.WaitForOneFrame;
				}
			}
		}
		Timing.RunCoroutine(State_LoadResourceAndStart());
	}

	/// <summary>
	/// This picks a random mob group entry and a random stats level for the area, destroys the
	/// previous mob, and builds the new one hidden under a copy of the mob offset.
	/// </summary>
	private IEnumerator<float> State_LoadMob()
	{
		AreaData areaData = areaDicTable[currentAreaID];
		MobGroupData mobGroupData = mobGroupTable.GetRandomMobGroupData(areaData.mobgroup);
		MobData mobData = mobTable[mobGroupData.mobid];
		// Random.Range with integers excludes its upper bound, hence the +1 so that maxLv can be
		// chosen. For example, minLv 3 and maxLv 5 yields 3, 4 or 5, each of which must be a key
		// in the stats table.
		MobStatsData mobStatsData = mobStatsTable[UnityEngine.Random.Range(areaData.minLv, areaData.maxLv + 1)];
		DestroyCurrentBattleMob();
		ResourceManager.instance.Load("Battle/" + mobData.model, delegate(UnityEngine.Object obj)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(obj) as GameObject;
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(mobOffset);
			gameObject.transform.SetParent(gameObject2.transform, false);
			gameObject2.SetActive(true);
			gameObject2.transform.SetParent(mobGroup, false);
			gameObject2.transform.localScale = Vector3.one;
			// Area 0 and tower-top boss areas keep the template position. Other areas are shifted
			// 1440 units per area position index; for example, index 2 gives x + 2880.
			if (currentAreaID == 0 || areaData.category == AreaCategory.boss_towertop)
			{
				gameObject2.transform.localPosition = mobOffset.transform.localPosition;
			}
			else
			{
				gameObject2.transform.localPosition = mobOffset.transform.localPosition + new Vector3((float)(1440 * GetAreaPosIndex(currentAreaID)), 0f, 0f);
			}
			currentBattleMobData = gameObject.GetComponent<BattleMobData>();
			if (currentBattleMobData == null)
			{
				currentBattleMobData = gameObject.AddComponent<BattleMobData>();
			}
			currentBattleMobData.Setup(mobData, mobStatsData);
			currentBattleMobData.animator = gameObject.GetComponent<Animator>();
			// The mob's own parent is the offset copy made above. It is kept hidden until the mob
			// is shown.
			currentBattleMobData.mob_offset = currentBattleMobData.animator.transform.parent.gameObject;
			currentBattleMobData.mob_offset.SetActive(false);
		});
		// The wait ends only after the load callback has assigned the mob data and an Animator.
		// This relies on DestroyCurrentBattleMob having cleared the previous mob data; otherwise
		// the old values would end the wait early.
		while (currentBattleMobData == null || currentBattleMobData.animator == null)
		{
			yield return Timing.WaitForOneFrame;
		}
		if (!TutorialManager.instance.IsCompleteTutorial(TutorialManager.TUTORIAL_STATE.ATTACK) && currentAreaID == SeniaDefineScriptableObject.instance.Tutiroal_Attack_AreaID)
		{
			Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.ATTACK));
		}
	}

	private IEnumerator<float> State_LoadResourceAndStart()
	{
		if (currentBG != null)
		{
			UnityEngine.Object.Destroy(currentBG.gameObject);
		}
		// The previous background is destroyed and its cached bundle is released before the next
		// one loads. On first entry the name may still be unset.
		ResourceManager.instance.UnloadCache(currentBgName, true);
		currentBgName = "BattleBG/" + areaDicTable[currentAreaID].background;
		bool isBgLoadEnd = false;
		ResourceManager.instance.LoadGameObject<DynamicBackground>(currentBgName, delegate(DynamicBackground goBG)
		{
			goBG.transform.SetParent(canvasBack, false);
			goBG.transform.SetAsFirstSibling();
			currentBG = goBG;
			// The background is given one more segment than the number of area groups, each 1012
			// wide.
			currentBG.SetBgWidth(1012f, areaGroupNum + 1);
			isBgLoadEnd = true;
		}, null);
		while (!isBgLoadEnd)
		{
			yield return Timing.WaitForOneFrame;
		}
		if (enablePlayRun)
		{
			// The camera is placed one area position behind the current one, at 1440 units per
			// step. For example, position index 3 gives d = 2 and x = 2880.
			int d = GetAreaPosIndex(currentAreaID) - 1;
			sceneCameraBackOffset.transform.localPosition = new Vector3((float)(1440 * d), 0f, 0f);
			currentBG.SetOffsetY(d);
		}
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TipManager.instance.Init()));
		SceneManager.instance.CloseLoadingUI();
		Timing.RunCoroutine(State_GotoStartPos());
	}

#if REPEAT
	private IEnumerator<float> State_GotoStartPos()
	{
		// The start-position phase cannot begin while a partner attack is still running, so it
		// waits.
		while (isPartnerAttackMob)
		{
			Debug.LogError("State_GotoStartPos: isPartnerAttackMob");
			yield return Timing.WaitForOneFrame;
		}
		// This flag guards against starting the next-phase coroutine twice. A second entry is
		// logged and dropped.
		if (isShowNextPhaseMob)
		{
			Debug.LogError("State_ShowNextPhaseMob 不可重複");
		}
		else
		{
			isShowNextPhaseMob = true;
			Timing.RunCoroutine(State_ShowNextPhaseMob(true));
		}
	}
#endif
}
