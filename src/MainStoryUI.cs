/*
 * Builds the main story banner list for one difficulty and manages the difficulty tabs. Setup
 * starts a coroutine that destroys previous banners and creates one MainStoryUiUnit per map of
 * that difficulty. It then works out which tabs are unlocked from the cleared-map bitmask, styles
 * the tabs, and tells the tutorial that loading is complete. A banner click updates the player's
 * area fields according to the area chosen, shows the loading UI and changes to the Battle scene.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;
using UnityEngine;

public class MainStoryUI : ZalvanoUIBase
{
    /// <summary>
    /// PlayerPrefs key under which the chosen tab index is saved.
    /// </summary>
    private const string KEY_MAIN_STORY_UI_TAG = "senia_main_story_ui_tag";
    private const string L10N_UI_MAIN_STORY_LOCK_MSG = "UI_MAIN_STORY_LOCK_MSG";
    private const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";
    private const string L10N_UI_MAIN_STORY_TEXT_HARD = "UI_MAIN_STORY_TEXT_HARD";

    // Data
    private GameDifficulty difficulty;

    // Object
    public MainStoryUiUnit unit;
    public Transform content;
    public GameObject[] tags_active;
    public Text[] tags_name;

    // Data 
    private List<MainStoryUiUnit> units = new List<MainStoryUiUnit>();
    /// <summary>
    /// One flag per tab, indexed by the GameDifficulty value.
    /// </summary>
    private bool[] isUnLock = new bool[3];

    // Color
    private Color fontColor_big_outline = new Color(0.03137254901960784f, 0.06274509803921569f, 0.3686274509803922f);
    private Color fontColor_small = new Color(0.6235294117647059f, 0.6862745098039216f, 0.7529411764705882f);
    private Color fontColor_small_outline = new Color(0.0392156862745098f, 0.13333333333333333f, 0.3333333333333333f);

    // Text size
    private const int fontSize_big = 32;
    private const int fontSize_small = 30;


    public void Setup(GameDifficulty p_difficulty = GameDifficulty.normal)
    {
        this.difficulty = p_difficulty;

        Timing.RunCoroutine(StartSetMapUI());
    }

    IEnumerator<float> StartSetMapUI()
    {
        int i = 0;



        // Removes earlier banners so that repeated Setup calls don't stack rows.
        if (units.Count > 0)
        {
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }
            units.Clear();
        }



        MapTable mapTable = TableManager.instance.GetLoadedTable<MapTable>("map");
        AreaTable areaTable = TableManager.instance.GetLoadedTable<AreaTable>("area");

        Dictionary<int, AreaData> areaDic = areaTable.dicTableData;
        List<MapData> dataList = mapTable.GetMapDataList(difficulty);

        for (i = 0; i < dataList.Count; i++)
        {

            MainStoryUiUnit unit = Instantiate(this.unit) as MainStoryUiUnit;
            unit.gameObject.name = this.unit.name + i.ToString("00");
            unit.gameObject.SetActive(true);
            unit.transform.SetParent(content, false);
            units.Add(unit);

            MapData data = dataList[i];
            MapData dataReq = null;
            // A reqMapId of -1 means there is no prerequisite map; otherwise the id must be a key
            // in the map table's dictionary.
            if (data.reqMapId != -1)
            {
                dataReq = mapTable.dicTableData[data.reqMapId];
            }

            int areaID = 0;
            bool isBossArea = false;
            // When either realm index is set, banners point at LastAreaID as a boss area;
            // otherwise they point at CurrentAreaID. The result is the same for every banner in
            // the loop.
            if (SeniaPlayerData.instance.SelectRealmIdx != -1 || SeniaPlayerData.instance.SelectGodRealmIdx != -1)
            {
                areaID = SeniaPlayerData.instance.LastAreaID;
                isBossArea = true;
            }
            else
            {
                areaID = SeniaPlayerData.instance.CurrentAreaID;
                isBossArea = false;
            }

            int mapId = -1;
            // mapId stays -1 when the area is not in the area table.
            if (areaDic.ContainsKey(areaID))
            {
                mapId = areaDic[areaID].mapid;
            }


            unit.setup(data, dataReq, mapId, OnClickBannerCb, isBossArea);
        }

        // update lock status
        for (i = 0; i < isUnLock.Length; i++)
        {
            // Tab 0 is always open. Tab i opens once the bit for the last map of difficulty i - 1
            // is set in ClearMap, so tab 1 needs the last map of difficulty 0.
            if (i == 0)
            {
                isUnLock[i] = true;
            }
            else
            {
                long mapData = SeniaPlayerData.instance.ClearMap;
                MapData mapClear = mapTable.GetLastMapDataByDifficulty((GameDifficulty)(i - 1));
                int mapId = mapClear.mapid;
                long mapData_preDifficulty = 1;
                mapData_preDifficulty <<= mapId;
                if ((mapData & mapData_preDifficulty) == mapData_preDifficulty)
                {
                    isUnLock[i] = true;
                }
            }
        }

        // Tabs are styled only after isUnLock has been filled.
        UpdateTag((int)this.difficulty);

        yield return Timing.WaitForOneFrame;

        // Set after the one-frame wait, once the list is built.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }


    public void OnClickTagBtn(int p_difficulty)
    {
        // A locked tab shows an info popup naming the preceding difficulty and changes nothing
        // else.
        if (isUnLock[p_difficulty] == false)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (CommonInfoUI ui) =>
            {
                string msg = string.Empty;
                switch ((GameDifficulty)p_difficulty)
                {
                    case GameDifficulty.hard:
                        msg = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL, false));
                        break;
                    case GameDifficulty.nightmare:
                        msg = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_LOCK_MSG, true), LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_HARD, false));
                        break;
                }
                ui.Setup(string.Empty,msg);
            });
            return;
        }

        // The choice is saved before the list is rebuilt.
        PlayerPrefs.SetInt(KEY_MAIN_STORY_UI_TAG, p_difficulty);

        UpdateTag(p_difficulty);
        Setup((GameDifficulty)p_difficulty);
    }

    /// <summary>
    /// The selected tab uses the large font. Unlocked tabs keep white text in every state, while
    /// locked tabs are grey unless selected.
    /// </summary>
    private void UpdateTag(int p_difficulty)
    {
        int i = 0;
        for (i = 0; i < tags_active.Length; i++)
        {
            bool isActive = (p_difficulty == i) ? true : false;
            tags_active[i].SetActive(isActive);
            tags_name[i].fontSize = (isActive) ? fontSize_big : fontSize_small;

            if (isUnLock[i])
            {
                tags_name[i].color = Color.white;
                tags_name[i].GetComponent<Outline>().effectColor = fontColor_big_outline;
            }
            else
            {
                tags_name[i].color = (isActive) ? Color.white : fontColor_small;
                tags_name[i].GetComponent<Outline>().effectColor = (isActive) ? fontColor_big_outline : fontColor_small_outline;
            }
        }
    }

    public override void OnClickCloseBtn()
    {
        base.OnClickCloseBtn();
    }

    /// <summary>
    /// Handles three cases. The current area is entered directly. The last area is copied into
    /// CurrentAreaID and both realm indexes are cleared, so the next list build no longer uses boss
    /// mode. Any other area resets current, last, progress, realm indexes and CanJumpToBossArea
    /// before the scene changes.
    /// </summary>
    public void OnClickBannerCb(int areaId)
    {
        if (areaId == SeniaPlayerData.instance.CurrentAreaID)
        {
            // Enter normal mode
            Timing.RunCoroutine(StartChangeScene());
        }
        else if (areaId == SeniaPlayerData.instance.LastAreaID)
        {
            // Enter boss mode
            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            SeniaPlayerData.instance.SelectGodRealmIdx = -1;
            Timing.RunCoroutine(StartChangeScene());
        }
        else
        {
            SeniaPlayerData.instance.CurrentAreaID = areaId;
            SeniaPlayerData.instance.LastAreaID = areaId;
            SeniaPlayerData.instance.LastAreaProgress = 0;
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            SeniaPlayerData.instance.SelectGodRealmIdx = -1;

            SeniaPlayerData.instance.CanJumpToBossArea = false;
            Timing.RunCoroutine(StartChangeScene());
        }
    }

    /// <summary>
    /// Waits for the loading UI coroutine to finish, switches to Battle, then closes this UI.
    /// </summary>
    IEnumerator<float> StartChangeScene()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
        SceneManager.instance.ChangeScene("Battle");
        OnClickCloseBtn();
    }

    /// <summary>
    /// On start, logs entry and calls GGManager.showAD with 6.
    /// </summary>
    void Start()
    {
        Debug.Log("!! MainStoryUI Start ==================");
        GGManager.Log("MainStoryUI页面");
        GGManager.showAD(6);
    }
}
