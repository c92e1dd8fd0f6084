/*
 * Shows a scrollable picker of character skins or home backgrounds, and rebuilds its list of
 * IndexSetUiUnit rows each time Setup runs. Setup stores the chosen type and the current ids, then
 * starts a MovementEffects coroutine. That coroutine destroys the old rows and reads the matching
 * rows from the indexSet table. It marks each row locked or unlocked against the player's
 * cleared-map bitmask or owned partner ids. Clicking a row calls back into OnClickUnitCB, which
 * moves the highlight and records the new id; tag buttons re-run Setup for the other type while
 * keeping both ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class IndexSetUI : ZalvanoUIBase
{

    /// <summary>
    /// Signature given to each row; idx is the row's position in units, which OnClickUnitCB uses to
    /// index back into that list.
    /// </summary>
    public delegate void OnClickUnitCallback(int idx);
    /// <summary>
    /// Invoked after the UI closes in OnClickSaveSettingBtn; a null value is allowed and skipped.
    /// </summary>
    private HomeTopUI.OnCloseHomeUICallback m_cb;


    /// <summary>
    /// Template rows are cloned once per entry; only the clones go into units.
    /// </summary>
    public IndexSetUiUnit unitChara;
    public Transform contentChara;
    public GameObject scrollViewChara;

    public IndexSetUiUnit unitBg;
    public Transform contentBg;
    public GameObject scrollViewBg;

    /// <summary>
    /// UpdateBtn styles these arrays by the same index, so tags_name must be at least as long as
    /// tags_active.
    /// </summary>
    public Button[] tags_active;
    public Text[] tags_name;

    // Data
    private IndexSetTable.IndexSetType indexSetType = IndexSetTable.IndexSetType.chara;

    // Object
    private List<IndexSetUiUnit> units = new List<IndexSetUiUnit>();

    /// <summary>
    /// The current selections survive tag switches because OnClickTagBtn passes both back into
    /// Setup.
    /// </summary>
    private int nowBgId;
    private int nowCharaId;

    // Color
    private Color fontColor_SelectOutline = new Color(0, 0.12156862745098039f, 0.3254901960784314f);
    private Color fontColor_Unselect = new Color(0.7176470588235294f, 0.7411764705882353f, 0.7803921568627451f);
    private Color fontColor_UnselectOutline = new Color(0.03529411764705882f, 0.11764705882352941f, 0.25098039215686274f);


    /// <summary>
    /// Can be called repeatedly; each call starts a new rebuild coroutine.
    /// </summary>
    public void Setup(IndexSetTable.IndexSetType p_indexSetType, int p_nowBgId, int p_nowCharaId, HomeTopUI.OnCloseHomeUICallback p_cb)
    {
        this.indexSetType = p_indexSetType;
        this.nowBgId = p_nowBgId;
        this.nowCharaId = p_nowCharaId;
        this.m_cb = p_cb;
        Timing.RunCoroutine(StartSetUI());
     
    }



    IEnumerator<float> StartSetUI()
    {
        //1.順便刪除整個prefab
        //2.把資料抓回來放進去
        //3.標記選到
        //6.使用LOCKED未達成解鎖條件
        //7.現在裡面同時有皮膚與背景，要記得分開

        int i = 0;


        // Rows from any previous call are destroyed first, so the index handed to each row matches
        // its position in units.
        if (units.Count > 0)
        {
            for (i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }
            units.Clear();
        }

        IndexSetTable indexSetTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
        List<IndexSetData> dataList = indexSetTable.GetDataList(indexSetType);


        // For get all hero id
        List<int> heroIdList = new List<int>();
        // Collects owned partner ids, used below to unlock character entries whose requirement is
        // a partner.
        for (i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            heroIdList.Add(SeniaPlayerData.instance.ListPartnerData[i].id);
        }

        // For get all mapData 
        long clearMap = SeniaPlayerData.instance.ClearMap;

        // Each default type is rendered like its main type, and only the matching scroll view is
        // shown.
        switch (indexSetType)
        {
            case IndexSetTable.IndexSetType.defaultChara:
            case IndexSetTable.IndexSetType.chara:
                scrollViewChara.SetActive(true);
                scrollViewBg.SetActive(false);
                for (i = 0; i < dataList.Count; i++)
                {
                    IndexSetUiUnit unit = Instantiate(unitChara) as IndexSetUiUnit;
                    unit.gameObject.SetActive(true);
                    unit.transform.SetParent(contentChara, false);
                    units.Add(unit);

                    IndexSetData data = dataList[i];
                    bool isLock = true;


                    // Map requirements test one bit of the cleared-map mask. For reqId 3, mapData
                    // is 1<<3 = 8, and the entry unlocks when bit 3 of clearMap is set. A reqId of
                    // -1 unlocks the entry unconditionally.
                    if (data.reqType == IndexSetTable.ReqType.mapId)
                    {
                        long mapData = 1;
                        mapData <<= data.reqId;

                        if (data.reqId == -1)
                        {
                            isLock = false;
                        }
                        else if ((clearMap & mapData) == mapData)
                        {
                            isLock = false;
                        }
                    }
                    else
                    {
                        // Any other requirement type is treated as a partner id that the player
                        // must own; -1 again unlocks unconditionally.
                        if (data.reqId == -1)
                        {
                            isLock = false;
                        }
                        else if (heroIdList.Contains(data.reqId))
                        {
                            isLock = false;
                        }
                    }
                    // Passes i as the row index and marks the row selected when its id equals the
                    // current character id.
                    unit.setup(data, isLock, i, (nowCharaId == data.id), OnClickUnitCB);
                }
                break;
            case IndexSetTable.IndexSetType.defaultBg:
            case IndexSetTable.IndexSetType.background:
                scrollViewChara.SetActive(false);
                scrollViewBg.SetActive(true);
                for (i = 0; i < dataList.Count; i++)
                {
                    IndexSetUiUnit unit = Instantiate(unitBg) as IndexSetUiUnit;
                    unit.gameObject.SetActive(true);
                    unit.transform.SetParent(contentBg, false);
                    units.Add(unit);

                    IndexSetData data = dataList[i];
                    bool isLock = true;


                    // Same single-bit test against clearMap as for characters.
                    if (data.reqType == IndexSetTable.ReqType.mapId)
                    {
                        long mapData = 1;
                        mapData <<= data.reqId;

                        if (data.reqId == -1)
                        {
                            isLock = false;
                        }
                        else if ((clearMap & mapData) == mapData)
                        {
                            isLock = false;
                        }
                    }
                    else
                    {
                        // Backgrounds whose requirement is not a map are always unlocked, unlike
                        // characters.
                        isLock = false;
                    }
                    unit.setup(data, isLock, i, (nowBgId == data.id), OnClickUnitCB);
                }
                break;
        }

        // All rows are built before this single frame wait ends the coroutine.
        yield return Timing.WaitForOneFrame;

    }

    /// <summary>
    /// Highlights only the row at idx. Only the chara type updates nowCharaId; every other type,
    /// including defaultChara, writes nowBgId. TipManager is then asked to recheck the home-top
    /// settings.
    /// </summary>
    public void OnClickUnitCB(int idx)
    {
        int i = 0;
        for (i = 0; i < units.Count; i++)
        {
            units[i].UpdateBg((idx == i) ? true : false);
        }

        if (indexSetType == IndexSetTable.IndexSetType.chara)
        {
            nowCharaId = units[idx].m_IndexSetData.id;
        }
        else
        {
            nowBgId = units[idx].m_IndexSetData.id;
        }

        TipManager.instance.CheckHomeTopSetting();
    }

    /// <summary>
    /// p_indexSetType is the enum's integer value. Only chara and background restyle the tags, but
    /// any value still rebuilds the list through Setup.
    /// </summary>
    public void OnClickTagBtn(int p_indexSetType)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        switch ((IndexSetTable.IndexSetType)p_indexSetType)
        {
            case IndexSetTable.IndexSetType.chara:
                UpdateBtn(false);
                break;
            case IndexSetTable.IndexSetType.background:
                UpdateBtn(true);
                break;
        }
        Setup((IndexSetTable.IndexSetType)p_indexSetType, nowBgId, nowCharaId,m_cb);
    }

    /// <summary>
    /// Styles the tags alternately: tag 0 gets p_active, tag 1 its opposite, and so on. An
    /// interactable tag is the unselected one, with a clear image and grey text. So
    /// UpdateBtn(false) for chara makes tag 0 look selected and leaves tag 1 clickable.
    /// </summary>
    private void UpdateBtn(bool p_active)
    {
        bool isActive = p_active;
        for (int i = 0; i < tags_active.Length; i++)
        {
            tags_active[i].interactable = isActive;
            tags_active[i].image.color = (isActive) ? Color.clear : Color.white;

            tags_name[i].color = (isActive) ? fontColor_Unselect : Color.white;
            tags_name[i].GetComponent<Outline>().effectColor = (isActive) ? fontColor_UnselectOutline : fontColor_SelectOutline;

            isActive = !isActive;
        }
    }

    public void OnClickSaveSettingBtn()
    {
        // Sends HomeTopRevertSetting with false before the UI closes and the callback runs.
        EventManager.instance.SendEvent(EventManager.EventID.HomeTopRevertSetting, false);

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

        OnClickCloseBtn();
        
        
        
        if (m_cb != null)
        {
            m_cb();
        }
    }

    void Update()
    {
        // Escape acts as save-and-close, except while a tutorial is running.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (TutorialManager.instance.IsDoingTutorial())
            {
                return;
            }
            OnClickSaveSettingBtn();
        }
    }
}
