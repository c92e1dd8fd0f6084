/*
 * Drives the boot sequence: it waits for the asset bundle manager, opens the loading screen,
 * instantiates and destroys each listed battle prefab, waits for localization, then loads the data
 * tables in groups while pushing progress to the loading UI. Table loading fills the bar from 0 to
 * 0.9, and the following scene load fills the rest through OnLoadingSceneCB. Once the tables are
 * loaded, it sets the table-complete flag, calls the Google login check and picks the Battle or
 * HomeTop scene from player data.
 */
using BackEnd;
using BitBenderGames;
using Facebook.Unity;
using GameDataEditor;
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootupScene : MonoBehaviour
{
	/// <summary>
	/// Prefab names to warm up; the preload loop removes each entry after its load finishes, so the
	/// list is empty once boot has passed it.
	/// </summary>
	public List<string> listPreloadBattlePrefab = new List<string>();

    /// <summary>
    /// Unity runs this as a coroutine, polling once per frame until the asset bundle manager
    /// reports initialized before any resource load starts; the rest of the boot runs on a Timing
    /// coroutine.
    /// </summary>
    private IEnumerator Start()
    {
        // Set FrameRate 
        QualitySettings.SetQualityLevel(0);
        Application.targetFrameRate = 45;
		
		while(!ResourceManager.instance.IsAssetBundleManagerInitialized)
		{
			yield return null;
		}
		
		Timing.RunCoroutine(StartPreloadResource());
    }

    IEnumerator<float> StartPreloadResource()
    {
        // 로딩화면 켜주기
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(true)));

        // 1. 리소스 미리 로드해두기 : 게임 실행시 버벅임 방지
		int listPreloadBattlePrefabCount = listPreloadBattlePrefab.Count;
		// Each prefab and each table step counts as one share of 90 percent, stored as a fraction:
		// for 5 prefabs, 90 / (20 + 5) * 0.01 = 0.036, and the final update (5 + 20) * 0.036 gives
		// 0.9. Every update counts all prefabs as already done.
		float progressPerTable = 90.0f / (20 + listPreloadBattlePrefabCount) * 0.01f;
        while (listPreloadBattlePrefab.Count > 0)
        {
            string prefabName = listPreloadBattlePrefab[0];
            Debug.Log("StartPreloadResource: prefabName=" + prefabName);
            // Waits for each load to finish; a loaded object is instantiated and destroyed at
            // once, and a null result is skipped while its name is still removed.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(ResourceManager.instance.StartLoad(prefabName, (UnityEngine.Object obj) => {
				if (obj != null)
				{
					GameObject preloadObj = Instantiate(obj) as GameObject;
					Destroy(preloadObj);
				}
			})));

            listPreloadBattlePrefab.RemoveAt(0);
        }
		
		// Table loading starts only after localization is initialized.
		while (!LocalizationManager.instance.IsInitialized)
		{
			yield return Timing.WaitForOneFrame;
		}

        // 2. 테이블 로드하기
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<AreaTable>("area")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<QuestTable>("quest")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobGroupTable>("mob_group")));
        // Progress is pushed after each group of tables, and the one-frame yield gives the loading
        // bar a frame to redraw.
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 3) * progressPerTable);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobTable>("mob")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<MobStatsTable>("mob_stats")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<CharacterTable>("character")));
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 6) * progressPerTable);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<SkillTable>("skill")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponTable>("weapon")));
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 9) * progressPerTable);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponStatTable>("weapon_stat")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<DropgroupTable>("dropgroup")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerTable>("partner")));
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 12) * progressPerTable);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerRankupTable>("partner_rankup")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerCollectTable>("partner_collect")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<OfflineRewardTable>("offline_reward")));
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 15) * progressPerTable);
        yield return Timing.WaitForOneFrame;

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<IndexSetTable>("indexSet")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<TutorialTable>("tutorial")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PlatinumTrialTable>("platinumTrial")));
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 18) * progressPerTable);

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<RealmTable>("realm")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<GodRealmTable>("godRealm")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ExchangeTable>("exchange")));

        // This final update lands on 0.9, leaving the last tenth of the bar for scene loading.
        SceneManager.instance.UpdateFirstUiLoadingValue((listPreloadBattlePrefabCount + 20) * progressPerTable);
        yield return Timing.WaitForOneFrame;

		// Set only after every table load above has completed.
		SeniaPlayerData.IsloadTableComplete = true;

		SeniaLoginManager.instance.CheckGoogleIsLogin();

        ChangeBattleOrHomeScene();
    }

    /// <summary>
    /// Must run after the tables above are loaded, because it reads the platinumTrial, realm and
    /// godRealm tables.
    /// </summary>
    private void ChangeBattleOrHomeScene()
    {
        // Players who have not cleared the prologue go straight to the Battle scene.
        if (!SeniaPlayerData.instance.isClearPrologue)
        {
            SceneManager.instance.ChangeScene("Battle", OnLoadingSceneCB);
        }
        else
        {
            int currentAreaID = SeniaPlayerData.instance.CurrentAreaID;
            PlatinumTrialTable platinumTrialTable = TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial");
            RealmTable realmTable = TableManager.instance.GetLoadedTable<RealmTable>("realm");
            GodRealmTable godRealmTable = TableManager.instance.GetLoadedTable<GodRealmTable>("godRealm");

            // A player saved inside a platinum trial, realm or god realm area is sent back to
            // LastAreaID, with area progress reset to 0 and both realm selections set to -1,
            // before HomeTop loads.
            if (platinumTrialTable.IsPlatinumTrialArea(currentAreaID) || realmTable.IsRealmArea(currentAreaID) ||
                godRealmTable.IsGodRealmArea(currentAreaID))
            {
                SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
                SeniaPlayerData.instance.LastAreaProgress = 0;
                SeniaPlayerData.instance.SelectRealmIdx = -1;
                SeniaPlayerData.instance.SelectGodRealmIdx = -1;
                Debug.Log("player leave from realm or platinum.");
            }

            SceneManager.instance.ChangeScene("HomeTop", OnLoadingSceneCB);
        }
    }

    /// <summary>
    /// Maps scene load progress into the last tenth of the bar: progress 0.5 gives 0.90 + 0.05 =
    /// 0.95. A progress of -1 leaves the bar unchanged.
    /// </summary>
    private void OnLoadingSceneCB(string sceneName, float progress, bool isDone, params object[] paramObj)
    {
        if (progress != -1)
        {
            SceneManager.instance.UpdateFirstUiLoadingValue(0.90f + progress * 0.1f);
        }
    }
}
