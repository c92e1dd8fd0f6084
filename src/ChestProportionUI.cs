/*
 * Builds a list of drop-rate rows for one chest group. Setup stores the group id and starts a
 * coroutine that loads the chest and item tables if needed, sums the group's weights and appends
 * rows to grid in display order. Each row is a clone of the uiItem or uiItemline template, and
 * AddUnitText picks which ChestProportionUIItem setter fills it. The sections come in order: rates
 * per card count, the player's draw count with the protect list, then each item's own rate per
 * rank, with one-frame pauses between them.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class ChestProportionUI : ZalvanoUIBase
{

  #region L10N
    private const string L10N_PROPORTION_CHEST_RATE_TITLE = "PROPORTION_CHEST_RATE_TITLE";
    private const string L10N_PROPORTION_LIMIT_CHEST_RATE_TITLE = "PROPORTION_LIMIT_CHEST_RATE_TITLE";
    private const string L10N_PROPORTION_CARD_TITLE = "PROPORTION_CARD_TITLE";
    private const string L10N_PROPORTION_RECORD_TITLE = "PROPORTION_RECORD_TITLE";
    private const string L10N_PROPORTION_RECORD_COUNT = "PROPORTION_RECORD_COUNT";
    private const string L10N_PROPORTION_RARE_LIST_TITLE = "PROPORTION_RARE_LIST_TITLE";
    #endregion
    ChestTable chestTable;
    ItemTable itemTable;

    /// <summary>
    /// Selects which ChestProportionUIItem setter AddUnitText calls; the two double types differ
    /// only in column layout and font size.
    /// </summary>
    private enum TextType{
        TITLE,
        SMALL,
        DOUBLE_TYPE_A,
        DOUBLE_TYPE_B,
    };
    /// <summary>
    /// Set by Setup before the coroutine starts; every table query and the draw count use it.
    /// </summary>
    private int groupId;
    public GameObject grid;
    public ChestProportionUIItem uiItem;
    public GameObject uiItemline;
    Language nowLanguage;
    public ChestProportionUI()
    {
        
    }

    /// <summary>
    /// Rows are appended to grid and never cleared, so each call adds another full set.
    /// </summary>
    public void Setup(int p_groupId)
    {
        groupId=p_groupId;
        Timing.RunCoroutine(OnStartSetupUI());
    }

    IEnumerator<float> OnStartSetupUI()
    {
        // Tables are kept in fields, so a later Setup on the same instance skips loading; the
        // first run waits for the load coroutine before reading the table.
        if (chestTable==null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChestTable>("chest")));
            chestTable = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        }
            
        if (itemTable==null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
            itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        }
        nowLanguage=LocalizationManager.instance.CurrentLanguage;
            
        int i;
        int j;
        // totalWeight sums every entry of the group and is the denominator for both the rank rates
        // and the per-item rates.
        List<ChestData> listAllChestGroup = chestTable.GetChestGroupList(groupId);
        int totalWeight = 0;
        for (i = 0; i < listAllChestGroup.Count; ++i)
            totalWeight += listAllChestGroup[i].weight;
        // Ranks shown, highest first; the same array drives the summary and the detail section, so
        // percent[i] lines up with cardList[i].
        int[] cardList = new int[] { 5, 4, 3, 2 };
        int[] percent = new int[4];
        for (i = 0; i < cardList.Length; ++i)
        {
            List<ChestData> listDetail = new List<ChestData>();
            listDetail = chestTable.GetChestListByRank(groupId, cardList[i]);
            int groupWeight = 0;
            for (j = 0; j < listDetail.Count; ++j)
            {
                groupWeight += listDetail[j].weight;
            }
            // Adding 0.005 before scaling and truncating rounds to the nearest whole percent, e.g.
            // 3 of 4 gives 0.755 × 100 = 75.5, truncated to 75.
            percent[i] = (int)(((float)groupWeight / (float)totalWeight + 0.005f) * 100f);
        }


        //標題
        if (chestTable.IsLimitChestGroup(groupId))            
            AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_LIMIT_CHEST_RATE_TITLE) }, true);
        else
            AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_CHEST_RATE_TITLE) }, true);
        AddUnitLine();
        //5~2張機率
        for (i = 0; i < cardList.Length; ++i)
        {
            // Chinese layouts get a two-column row with the percentage on the right; other
            // languages get one title line with the percentage appended.
            if (nowLanguage == Language.Chinese_TW || LocalizationManager.instance.CurrentLanguage == Language.Chinese_CN)
            {
                AddUnitText(TextType.DOUBLE_TYPE_A, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), cardList[i]), $"{percent[i]}％" }, false);
            }
            else
            {
                AddUnitText(TextType.TITLE, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), cardList[i]) +$" {percent[i]}％" }, false);
            }

        }
        // Two empty title rows act as vertical spacing before the next section.
        AddUnitText(TextType.TITLE, new string[] { string.Empty }, false);
        AddUnitText(TextType.TITLE, new string[] { string.Empty }, false);
        // Pausing a frame between sections spreads row instantiation over several frames.
        yield return Timing.WaitForOneFrame;

        //抽卡紀錄
        AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_RECORD_TITLE) }, true);
        AddUnitText(TextType.SMALL, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_RECORD_COUNT), SeniaPlayerData.instance.GetChestConutByGroup(groupId)) }, false);

        AddUnitLine();
        // Each protect-list entry becomes one title row holding its item name, looked up by itemId
        // in the item table.
        List<ChestData> listProtect = chestTable.GetChestGroupProtectList(groupId);
        for (i = 0; i < listProtect.Count; ++i)
        {
            GGManager.Log($"ProtectList name:{itemTable.dicTableData[listProtect[i].itemId].name}");
            AddUnitText(TextType.TITLE, new string[] { itemTable.dicTableData[listProtect[i].itemId].name }, false);
        }
        AddUnitText(TextType.TITLE, new string[] { string.Empty }, false);
        AddUnitText(TextType.TITLE, new string[] { string.Empty }, false);
        yield return Timing.WaitForOneFrame;

        //當期出卡概率
        AddUnitText(TextType.TITLE, new string[] { LocalizationManager.instance.GetString(L10N_PROPORTION_RARE_LIST_TITLE) }, true);
        AddUnitLine();
        for (i = 0; i < cardList.Length; ++i)
        {
            List<ChestData> listDetail = new List<ChestData>();
            listDetail = chestTable.GetChestListByRank(groupId, cardList[i]);
            for (j = 0; j < listDetail.Count; ++j)
            {
                // The rank heading with an empty right column is added only before the first item,
                // so a rank with no entries gets no heading.
                if (j == 0)
                {
                    AddUnitText(TextType.DOUBLE_TYPE_B, new string[] { string.Format(LocalizationManager.instance.GetString(L10N_PROPORTION_CARD_TITLE), cardList[i]), string.Empty }, false);
                }
                GGManager.Log($"RankList name:{itemTable.dicTableData[listDetail[j].itemId].name}");
                // Uses the same totalWeight with three decimals, e.g. weight 3 of 2000 gives 0.15,
                // shown as 0.150.
                string value = (((float)listDetail[j].weight / (float)totalWeight) * 100).ToString("#0.000");
                AddUnitText(TextType.DOUBLE_TYPE_B, new string[] { itemTable.dicTableData[listDetail[j].itemId].name, $"{value}％" }, false);
            } 
            AddUnitText(TextType.TITLE, new string[] { string.Empty }, false);
            yield return Timing.WaitForOneFrame;
        }



    }

    void AddUnitLine()
    {
        // Passing false to SetParent keeps the clone's local layout values; the clone is appended
        // after earlier rows.
        GameObject tmpLine= Instantiate(uiItemline);
        tmpLine.gameObject.SetActive(true);
        tmpLine.transform.SetParent(grid.transform, false);
    }

    /// <summary>
    /// activeGlow is used only for TITLE rows; p_strs needs one string for TITLE and SMALL and two
    /// for the double types.
    /// </summary>
    void AddUnitText(TextType p_type, string[] p_strs, bool activeGlow=false)
    {
        ChestProportionUIItem tmp = Instantiate(uiItem);
        tmp.gameObject.SetActive(true);
        tmp.transform.SetParent(grid.transform, false);
        switch (p_type)
        {
            case TextType.TITLE:
                tmp.SetTitleText(p_strs[0],activeGlow);
                break;
            case TextType.SMALL:
                // Small rows use font size 22 for Chinese and 18 otherwise.
                if(nowLanguage==Language.Chinese_TW|| LocalizationManager.instance.CurrentLanguage == Language.Chinese_CN)
                {
                    tmp.SetTitleTextSmall(p_strs[0], 22);
                }else
                {
                    tmp.SetTitleTextSmall(p_strs[0], 18);
                }
                
                break;
            case TextType.DOUBLE_TYPE_A:
                tmp.SetupDoubleText(p_strs[0], p_strs[1]);
                break;
            case TextType.DOUBLE_TYPE_B:
                tmp.SetupDoubleText2(p_strs[0], p_strs[1]);
                break;
        }
    }
}
