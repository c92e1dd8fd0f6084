/*
 * Lists the god-realm banners for the selected tab and marks each one open or locked using the
 * player's clear bitmasks. Clicking a banner spends BP, recomputes the BP recovery time, records
 * the area selection and loads the Battle scene. OnClickTagBtn restyles the tabs, stores the
 * chosen tab and rebuilds the list through Setup. isGoing is set by the first banner click and is
 * never cleared in this class, so each instance handles only one entry.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FieldOfGodUI : ZalvanoUIBase
{
    public delegate void OnClickBannerCallback(int godRealmId, int areaId, int costBp);

    private const string L10N_UI_MAIN_STORY_TEXT_UNLOCK = "UI_MAIN_STORY_TEXT_UNLOCK";
    private const string L10N_UI_FIELD_OF_GOD_TAG_BOSS = "UI_FIELD_OF_GOD_TAG_BOSS";
    private const string L10N_UI_FIELD_OF_GOD_TAG_FAIRY = "UI_FIELD_OF_GOD_TAG_FAIRY";
    private const string L10N_UI_MAIN_STORY_LOCK_MSG = "UI_MAIN_STORY_LOCK_MSG";
    private const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";

    GodRealmTab godRealmTab;
    public FieldOfGodUiUnit unit;
    public Transform content;
    /// <summary>
    /// Holds the rows from the last build so that the next rebuild can destroy them before creating
    /// new ones.
    /// </summary>
    private List<FieldOfGodUiUnit> units = new List<FieldOfGodUiUnit>();

    public GameObject[] tags_active;
    public Text[] tags_name;
    /// <summary>
    /// Outline sprites for open banners, indexed by difficulty group 0 to 2; the Lock sprites are
    /// used for every locked banner.
    /// </summary>
    public Sprite[] img_tagOutline = new Sprite[3];
    public Sprite[] img_bannerOutline = new Sprite[3];

    public Sprite img_tagOutlineLock;
    public Sprite img_bannerOutlineLock;

    const int fontSize_big = 32;
    const int fontSize_small = 30;

    Color fontColor_big = new Color(8 / 255f, 16 / 255f, 94 / 255f);
    Color fontColor_small = new Color(8 / 255f, 36 / 255f, 96 / 255f);

    /// <summary>
    /// Blocks repeated banner clicks, so BP is spent only once.
    /// </summary>
    bool isGoing;

    public void Setup()
    {
        Timing.RunCoroutine(StartSetMapUI());
    }

    IEnumerator<float> StartSetMapUI()
    {
        int i = 0;
        if (units.Count > 0)
        {
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }
            units.Clear();
        }

        GodRealmTable godRealmTable = TableManager.instance.GetLoadedTable<GodRealmTable>("godRealm");
        List<GodRealmData> godRealmDataList = godRealmTable.GetGodRealmDataList(godRealmTab);

        // Both values are bitmasks in which bit n set means id n is cleared.
        long bossKilled = SeniaPlayerData.instance.ClearGodRealm;
        long mapKilled = SeniaPlayerData.instance.ClearMap;

        for (i = 0; i < godRealmDataList.Count; i++)
        {
            FieldOfGodUiUnit mapUiUnit = Instantiate(unit);
            mapUiUnit.gameObject.SetActive(true);
            mapUiUnit.transform.SetParent(content, false);
            mapUiUnit.gameObject.name = unit.name + i.ToString("00");
            units.Add(mapUiUnit);

            GodRealmData godRealmData = godRealmDataList[i];

            // 개방 조건 확인
            bool active = true;
            string desc = string.Empty;
            switch (godRealmData.reqType)
            { 
                case GodRealmTable.ReqType.godRealmId:
                    // For example, reqId 3 gives a flag of 8. The shift is computed before the -1
                    // check, but its result is not used in that case.
                    long godRealmFlag = (long) 1 << godRealmData.reqId;
                    if (godRealmData.reqId == -1)
                    {
                        active = false;
                    }
                    else if ((bossKilled & godRealmFlag) == godRealmFlag)
                    {
                        active = false;
                    }
                    else
                    {
                        // The name of the required realm is formatted into the unlock message.
                        GodRealmData reqGodRealmData = godRealmTable.GetRequestData(godRealmData.reqId);
                        desc = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_UNLOCK, true), reqGodRealmData.name);
                    }
                    break;
                case GodRealmTable.ReqType.mapId:
                    long mapFlag = (long)1 << godRealmData.reqId;

                    if (godRealmData.reqId == -1)
                    {
                        active = false;
                    }
                    else if ((mapKilled & mapFlag) == mapFlag)
                    {
                        active = false;
                    }
                    else
                    {
                        // A map requirement shows a general lock message filled with the
                        // normal-story text, not the name of the specific map.
                        desc = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL, false));
                    }
                    break;
            }

            if (active)
            {
                // Locked banners get the lock sprites, whatever their difficulty.
                mapUiUnit.Setup(active, img_bannerOutlineLock, img_tagOutlineLock, godRealmData, desc, OnClickBannerCb);
            }
            else
            { 
                // easy and normal use index 0, hard uses 1, and nightmare and fairyqueen use 2;
                // any other difficulty keeps 0.
                int imgIdx = 0;
                switch (godRealmData.difficulty)
                {
                    case GodRealmTable.Difficulty.easy:
                    case GodRealmTable.Difficulty.normal:
                        imgIdx = 0;
                        break;
                    case GodRealmTable.Difficulty.hard:
                        imgIdx = 1;
                        break;
                    case GodRealmTable.Difficulty.nightmare:
                    case GodRealmTable.Difficulty.fairyqueen:
                        imgIdx = 2;
                        break;
                }
                mapUiUnit.Setup(active, img_bannerOutline[imgIdx], img_tagOutline[imgIdx], godRealmData, desc, OnClickBannerCb);
            }
        }

        yield return Timing.WaitForOneFrame;
        // The tutorial flag is raised one frame after the rows are built.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    public void OnClickTagBtn(int p_tag)
    {
        int i = 0;

        i = 0;
        // tags_active and tags_name are parallel arrays indexed by tab. The same p_tag is cast to
        // GodRealmTab, so the tab order must match the enum values.
        for (i = 0; i < tags_active.Length; i++)
        {
            bool active = i == p_tag ? true : false;

            tags_active[i].SetActive(active);
            tags_name[i].fontSize = !active ? fontSize_small : fontSize_big;
            tags_name[i].GetComponent<Outline>().effectColor = !active ? fontColor_small : fontColor_big;

        }

        godRealmTab = (GodRealmTab)p_tag;
        Setup();
    }

    public void OnClickBannerCb(int godRealmId, int areaId, int costBp)
    {
        if (isGoing)
        {
            return;
        }

        isGoing = true;

        SeniaPlayerData.instance.BP -= costBp;

        // 플레이어 bpSave의 저장시간을 갱신해준다.
        int afterBp = SeniaPlayerData.instance.BP_MAX - SeniaPlayerData.instance.BP;
        if (SeniaPlayerData.GetUnixTimeNow > SeniaPlayerData.instance.BpRecoverTime)
        {
            SeniaPlayerData.instance.BpRecoverTime = SeniaPlayerData.ToUnixTime(System.DateTime.UtcNow.AddSeconds(afterBp * SeniaDefineScriptableObject.instance.bpRecoverTime));
        }
        else
        {
            long timeNumAfterSpent = (SeniaPlayerData.instance.BpRecoverTime - SeniaPlayerData.GetUnixTimeNow) % SeniaDefineScriptableObject.instance.bpRecoverTime;
            SeniaPlayerData.instance.BpRecoverTime = SeniaPlayerData.ToUnixTime(System.DateTime.UtcNow.AddSeconds((afterBp - 1) * SeniaDefineScriptableObject.instance.bpRecoverTime + timeNumAfterSpent));
        }

        // BP is clamped only after the recovery time is computed, so a negative BP still feeds
        // afterBp.
        if (SeniaPlayerData.instance.BP < 0)
        {
            Debug.LogWarning("BP Not Enough!");
            SeniaPlayerData.instance.BP = 0;
        }

        // 임시장소의 이전 위치는 일반 스테이지에만 해당
        if (SeniaPlayerData.instance.SelectRealmIdx == -1 && SeniaPlayerData.instance.SelectGodRealmIdx == -1)
        {
            SeniaPlayerData.instance.LastAreaID = SeniaPlayerData.instance.CurrentAreaID;
        }
        SeniaPlayerData.instance.CurrentAreaID = areaId;
        // Entering a god realm clears the ordinary realm selection.
        SeniaPlayerData.instance.SelectRealmIdx = -1;
        SeniaPlayerData.instance.SelectGodRealmIdx = godRealmId;

        ZalvanoAnalyticsManager.LogGodRealm("enter", godRealmId.ToString());

        TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.GOD_REALM);

        Timing.RunCoroutine(StartChangeScene());
    }

    IEnumerator<float> StartChangeScene()
    {
        // Waits for the loading UI to finish opening, then changes the scene, then closes this UI.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));

        SceneManager.instance.ChangeScene("Battle");

        OnClickCloseBtn();
    }

    public override void OnClickCloseBtn()
    {
        base.OnClickCloseBtn();
    }
}
