/*
 * Shows the partner collection panel: it totals the attack of owned partners, tracks progress
 * toward the next collection milestone that pays out violet, and fills a scroll list with one item
 * per visible partner. Setup runs on every enable and after a rank-up event. It recomputes the
 * totals and the reward state, then restarts a single coroutine that builds or refreshes the list
 * a few items per frame. The list is reused only when its length matches partnerVisableCount, so
 * setting that count to zero forces a rebuild. Open subscribes to the rank-up and current-partner
 * events and Close unsubscribes, while OnAnimClose does the actual hiding.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class PartnerUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently woken panel.
    /// </summary>
    public static PartnerUI instance;

    const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    const string L10N_PARTNER_COLLECTION_NAME = "PARTNER_COLLECTION_NAME";
    const string L10N_MENUUI_COLLECTION_REWARD = "MENUUI_COLLECTION_REWARD";

    public Animator animator;
    static readonly int HASH_CLOSE = Animator.StringToHash("close");

    PartnerTable partnerTable;
    PartnerRankupTable partnerRankupTable;

    public GameObject btnPartnerReward;
    public Transform content;
    public PartnerItemUI partnerItemUI;
    public GameObject imageHighlight;
    public Text textTotalAtk;
    public Text textReward;
    public Text textPartnerProgress;
    public Slider sliderPartnerProgress;

    CoroutineHandle coroutineLoadItem;
    public ScrollRect scrollRect;

    List<PartnerItemUI> listPartnerItemUI = new List<PartnerItemUI>();
    /// <summary>
    /// The number of items the list was last fully built for. StartLoadItem reuses items only when
    /// listPartnerItemUI has exactly this many entries, so writing 0 here forces a full rebuild.
    /// </summary>
    int partnerVisableCount = 0;

    public GameObject[] violetObj;

    static readonly int HASH_ANIM_COIN_0 = Animator.StringToHash("anim_coin_0");
    static readonly int HASH_ANIM_COIN_1 = Animator.StringToHash("anim_coin_1");
    static readonly int HASH_ANIM_COIN_2 = Animator.StringToHash("anim_coin_2");

    /// <summary>
    /// The coroutine yields when i % 3 == 0. With 10 items it yields after indices 0, 3, 6 and 9,
    /// which spreads the work over four frames.
    /// </summary>
    int COUNT_FOR_YIELD = 3;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        Setup();
    }

    public void Setup()
    {
        #region Lazy load
        // Tables are fetched once per component, and the visible count is seeded at the same time.
        // On the first run the list is still empty, so the rebuild path is taken anyway.
        if (partnerTable == null)
        {
            partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner");
            partnerVisableCount = partnerTable.GetVisablePartnerData().Count;
        }
        if (partnerRankupTable == null)
            partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");
        #endregion

        float totalAtk = 0;
        for (int i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            SeniaPartnerData ownedPartner = SeniaPlayerData.instance.ListPartnerData[i];
            // Every owned partner id must exist in the table's dictionary, otherwise the indexer
            // throws.
            PartnerData pd = partnerTable.dicTableData[ownedPartner.id];

            // 取得 夥伴rank的數值表
            totalAtk += partnerRankupTable.GetPartnerAtk(ownedPartner.rank, pd.star) * pd.atkmod;
        }
        // Each owned partner adds its rank attack times atkmod, e.g. 120 × 1.5 = 180. The sum is
        // truncated to int only for display.
        textTotalAtk.text = ((int)totalAtk).ToString();

        SetupPartnerReward();

        // Killing the previous run first keeps a single coroutine working on listPartnerItemUI,
        // because Setup can be called again while items are still loading.
        Timing.KillCoroutines(coroutineLoadItem);
        coroutineLoadItem = Timing.RunCoroutine(StartLoadItem());
    }

    void SetupPartnerReward()
    {
        #region Setup partner reward
        var dtPartnerCollect = TableManager.instance.GetLoadedTable<PartnerCollectTable>("partner_collect");
        var partnerCollectData = dtPartnerCollect.GetPartnerCollectData(SeniaPlayerData.instance.CurrentPartnerCollectID);
        // A null entry means the current collect ID is past the last milestone. In that case the
        // slider is pinned full, the progress text ends in a dash and the reward button is hidden.
        if (partnerCollectData == null)
        {
            sliderPartnerProgress.value = 1;    // 防止最後一個完成, slider沒有一起讀完
            textPartnerProgress.text = LocalizationManager.instance.GetString(L10N_MENUUI_COLLECTION_REWARD) + "  - ";
            btnPartnerReward.SetActive(false);
            TipManager.instance.ForceUpdatePartnerReward(false);
            TipManager.instance.CheckPartnerCardState();
            return;
        }

        // Progress counts owned partners whose rank is at least the milestone's required rank.
        int currentPartnerCollectCount = SeniaPlayerData.instance.ListPartnerData.FindAll(x => x.rank >= partnerCollectData.rank).Count;

        textReward.text = partnerCollectData.rewardViolet.ToString();
        // For rank-1 milestones the rank is left out of the format arguments.
        if (partnerCollectData.rank == 1)
            textPartnerProgress.text = string.Format(LocalizationManager.instance.GetString(L10N_PARTNER_COLLECTION_NAME), partnerCollectData.value, currentPartnerCollectCount);
        else
            textPartnerProgress.text = string.Format(LocalizationManager.instance.GetString(L10N_PARTNER_COLLECTION_NAME), partnerCollectData.value, partnerCollectData.rank, currentPartnerCollectCount);
        // The fraction complete, e.g. 4 qualifying partners of a target of 10 gives 0.4.
        sliderPartnerProgress.value = (float)currentPartnerCollectCount / partnerCollectData.value;
        // The reward becomes claimable once the count reaches the target. TipManager is updated in
        // both branches so its indicator matches the button.
        if (currentPartnerCollectCount >= partnerCollectData.value)
        {
            btnPartnerReward.SetActive(true);
            TipManager.instance.ForceUpdatePartnerReward(true);
        }
        else
        {
            btnPartnerReward.SetActive(false);
            TipManager.instance.ForceUpdatePartnerReward(false);
            TipManager.instance.CheckPartnerCardState();
        }
        #endregion
    }

    /// <summary>
    /// Performance Issue , 讓管理所有的scrollview item 一次只load三個
    /// </summary>
    /// <returns></returns>
    IEnumerator<float> StartLoadItem()
    {
        //先判斷下一次要拉img的位置
        List<PartnerData> sortPartnerData = GetPartnerSortData();
        // Reuse path: the existing items are set up again in the new sort order instead of being
        // destroyed. This requires sortPartnerData to have no more entries than the list.
        if (listPartnerItemUI.Count != 0 && listPartnerItemUI.Count == partnerVisableCount)
        {
            for (int i = 0; i < sortPartnerData.Count; i++)
            {
                // Stops if the panel was hidden mid-load. The next OnEnable restarts loading
                // through Setup.
                if (!gameObject.activeSelf)
                    yield break;
                PartnerItemUI checkItem = listPartnerItemUI[i];
                checkItem.gameObject.SetActive(true);
                checkItem.Setup(sortPartnerData[i], true);
                
                //每三次等一偵 減緩fps error
                if (i % COUNT_FOR_YIELD == 0)
                    yield return Timing.WaitForOneFrame;
            }
        }
        else
        {
            // Rebuild path: every existing item is destroyed first, so old and new items never mix
            // in the list.
            for (int i = 0; i < listPartnerItemUI.Count; i++)
            {
                Destroy(listPartnerItemUI[i].gameObject);
            }
            listPartnerItemUI.Clear();

            for (int i = 0; i < sortPartnerData.Count; i++)
            {
                //玩家跳回戰鬥時 , 中斷此功能
                if (!gameObject.activeSelf)
                {
                    // Zeroing the count marks the partly built list as incomplete, so the next run
                    // rebuilds it instead of reusing it.
                    partnerVisableCount = 0;
                    yield break;
                }

                var item = Instantiate(partnerItemUI);

                // The name gets a two-digit index, e.g. index 5 appends "05" to the template's
                // name.
                item.name = partnerItemUI.name + i.ToString("00");
                // Passing false keeps the template's local layout under the content transform.
                item.transform.SetParent(content, false);

                item.gameObject.SetActive(true);
                item.Setup(sortPartnerData[i], true);

                listPartnerItemUI.Add(item);

                //每三張等一偵 減緩fps error
                if (i % COUNT_FOR_YIELD == 0)
                    yield return Timing.WaitForOneFrame;
            }
            // The count is recorded only after every item exists, and this is what enables the
            // reuse path next time.
            partnerVisableCount = sortPartnerData.Count;
        }
        //此段code 因為可能要等一陣子才可以開始所以放到coroutine中
        TutorialManager.instance.TargetUIloadingComplete = true; //教學關卡需求
    }

    /// <summary>
    /// Ranks each visible partner: 2 if owned, 1 if not owned but holding at least one of its card
    /// items, 0 otherwise. Higher ranks come first, and ties are broken by ascending order, then
    /// ascending star. sortOrder is written onto the PartnerData objects the table returns.
    /// </summary>
    public List<PartnerData> GetPartnerSortData()
    {
        List<PartnerData> inputData = partnerTable.GetVisablePartnerData();
        for (int i=0;i<inputData.Count;i++)
        {
            inputData[i].sortOrder = SeniaPlayerData.instance.GetItemCount(inputData[i].cardid);
            SeniaPartnerData ownedData = SeniaPlayerData.instance.ListPartnerData.Find(x => x.id == inputData[i].cardid);
            bool isOnwed = ownedData != null ? true : false;
            if (isOnwed)
            {
                inputData[i].sortOrder = 2;
            }
            else
            {
                inputData[i].sortOrder = SeniaPlayerData.instance.GetItemCount(inputData[i].cardid) < 1 ? 0 : 1;
            }
        }

        var sortPartnerData = inputData.OrderByDescending(x => x.sortOrder).ThenBy(x => x.order).ThenBy(x => x.star).ToList();
        return sortPartnerData.ToList();
    }

    void OnSetCurrentPartner(params object[] args)
    {
        // Setting any nonzero current partner closes the panel.
        if (SeniaPlayerData.instance.CurrentPartnerID != 0)
            Close();
    }

    void OnPartnerRankup(params object[] args)
    {   
        // (0, 1) scrolls the view back to the top. Zeroing the count makes StartLoadItem rebuild
        // the list in the new sort order.
        scrollRect.normalizedPosition = new Vector2(0, 1);
        partnerVisableCount = 0;
        Setup();
    }

    public void OnClickPartnerReward()
    {
        var dtPartnerCollect = TableManager.instance.GetLoadedTable<PartnerCollectTable>("partner_collect");
        var partnerCollectData = dtPartnerCollect.GetPartnerCollectData(SeniaPlayerData.instance.CurrentPartnerCollectID);

        if (partnerCollectData != null)
        {
            // The condition is checked again on click instead of relying on the button being
            // visible.
            int currentPartnerCollectCount = SeniaPlayerData.instance.ListPartnerData.FindAll(x => x.rank >= partnerCollectData.rank).Count;
            if (currentPartnerCollectCount >= partnerCollectData.value)
            {
                // After the click sound, the violet window is opened with auto-close, so
                // PermanentUI shows the saved total and closes it after three seconds.
                SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
                
                // Set up animated text UI
                EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true, true); 

                // The collect ID advances before the reward is added and saved and before
                // SetupPartnerReward runs, so the refreshed panel shows the next milestone.
                SeniaPlayerData.instance.CurrentPartnerCollectID++;

                SeniaPlayerData.instance.Violet += partnerCollectData.rewardViolet;
                SeniaPlayerData.SaveToPlayerPrefs(false);

                // Color animation number         
                DropOutViolet((int)partnerCollectData.rewardViolet);

                SetupPartnerReward();
            }
            else
            {
                Debug.LogFormat("獎勵條件不符, partnerCollectData.id={0}, partnerCollectData.value={1}, currentPartnerCollectCount={2}",
                    partnerCollectData.id, partnerCollectData.value, currentPartnerCollectCount);
            }
        }
        else
        {
            Debug.LogError("找不到PartnerCollectData, CurrentPartnerCollectID=" + SeniaPlayerData.instance.CurrentPartnerCollectID);
        }
    }

    /// <summary>
    /// Splits the reward across every icon in violetObj. Each icon gets violetNum / length, and the
    /// last one also takes the remainder. For example, 25 over 10 icons gives nine icons 2 and the
    /// last icon 7, for a total of 25. leftViolet is never reduced, so every share is computed from
    /// the full amount.
    /// </summary>
    private void DropOutViolet(int violetNum)
    {
        /// 粒子效果的數量大概設定最大為10個比較適當 ; 超過會導致執行緒跑較久 

        var length = violetObj.Length;
        var leftViolet = violetNum;   // 紫晶剩餘量
        for (int i = 0; i < length; i++)
        {
            GameObject violetIcon = violetObj[i];
            violetIcon.SetActive(true);

            // Range with int bounds excludes the max, so each icon plays one of the three coin
            // animations at random, restarted from time 0.
            int randomNum = UnityEngine.Random.Range(0, 3);
            Animator anim = violetIcon.GetComponentInChildren<Animator>();
            anim.enabled = true;
            switch (randomNum)
            {
                case 0:
                    anim.Play(HASH_ANIM_COIN_0, 0, 0);
                    break;
                case 1:
                    anim.Play(HASH_ANIM_COIN_1, 0, 0);
                    break;
                case 2:
                    anim.Play(HASH_ANIM_COIN_2, 0, 0);
                    break;
                default:
                    Debug.LogError("error randomNum=" + randomNum);
                    break;
            }

            //粒子計算
            long numEachAmount = 0; //根據該對象需要顯示的紫晶數值計算
            if (i == length - 1)
            {
                 numEachAmount = (leftViolet / length) + (leftViolet % length);
            }
            else
            {
                numEachAmount = leftViolet / length;
            }

            var setupVioletDropout = violetIcon.GetComponentInChildren<VioletDropout>();
            // The icon's VioletDropout receives this share.
            setupVioletDropout.Setup(numEachAmount, null);
        }
    }

    public void Open()
    {
        // Activating the object triggers OnEnable, which runs Setup before the handlers are
        // registered.
        gameObject.SetActive(true);
        EventManager.instance.RegisterEvent(EventManager.EventID.PartnerRankup, OnPartnerRankup);
        EventManager.instance.RegisterEvent(EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner);
    }

    public void Close()
    {
        // Guards against repeated closes, so the animation is not replayed and the handlers are
        // not unregistered twice.
        if (gameObject.activeSelf == false)
            return;
        
        // Close only starts the animation. The object stays active until OnAnimClose runs.
        animator.Play(HASH_CLOSE);
        
        EventManager.instance.UnRegisterEvent(EventManager.EventID.PartnerRankup, OnPartnerRankup);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner);
    }

    public void OnAnimClose()
    {
        //關閉物件
        gameObject.SetActive(false);
    }
}
