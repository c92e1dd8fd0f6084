/*
 * Shows the player's bag as a grid of cloned BagUIItem cells, with three modes: items with their
 * amounts, unequipped weapons, and the same weapons in dismantling mode. Switching mode, changing
 * the sort choice, buying space or receiving an UpdateBag event destroys every cell and rebuilds
 * the grid in a MEC coroutine that spawns a few cells per frame. Before a new build starts, both
 * build handles are killed, so only one build runs at a time; closing and destroying the UI kill
 * them too. The weapon build drops equipped weapons, computes each attack value, sorts by the
 * dropdown choice, then pads with empty slots. The sort choice and the weapon info mode are kept
 * in PlayerPrefs across sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class BagUI : ZalvanoUIBase
{
    /// <summary>
    /// Localization keys for the space counter and for the dialogs that buy more bag space.
    /// </summary>
    private const string L10N_UI_BAG_SPACE            = "UI_BAG_SPACE";
    private const string L10N_UI_BAG_SPACE_ITEM       = "UI_BAG_SPACE_ITEM";
    private const string L10N_UI_BAG_SPACE_ADD_MAX    = "UI_BAG_SPACE_ADD_MAX";
    private const string L10N_UI_BAG_SPACE_ADD_MSG3   = "UI_BAG_SPACE_ADD_MSG3";
    private const string L10N_UI_BAG_SPACE_ADD_MSG2   = "UI_BAG_SPACE_ADD_MSG2";
    
    /// <summary>
    /// PlayerPrefs keys holding the enum values of sortingType and weaponInfoType as ints.
    /// </summary>
    private const string KEY_BAG_UI_SORT_TYPE        = "zalvano_bag_ui_sort_type";
    private const string KEY_BAG_UI_WEAPON_INFO_TYPE = "zalvano_bag_ui_weapon_info_type";

    private WeaponInfoType weaponInfoType;
    private SortingType    sortingType;
    /// <summary>
    /// bagMode is not saved, so the UI always opens in item mode.
    /// </summary>
    private BagMode        bagMode;
    
    public Button   buttonWeapon;
    public Button   buttonItem;
    public Button   buttonDestroy;
    public Sprite   spriteTag_01;
    public Sprite   spriteTag_02;
    /// <summary>
    /// Overwritten from bagSpaceMAX at the start of every weapon build, so a value set in the
    /// inspector does not last.
    /// </summary>
    public int      maxBagUIItemSlot;
    public Transform        content;
    /// <summary>
    /// Template that every cell is cloned from; it is never added to listBagUIItem itself.
    /// </summary>
    public BagUIItem        bagUIItem;
    public GridLayoutGroup  gridLayoutGroup;
    public Text             textWeaponInfo;
    public Dropdown         dropdown;
    public Text             textSpaceItem;
    public Text             textSpaceWepon;
    public GameObject       topBarItem;
    public GameObject       topBarWeapon;

    private CoroutineHandle coroutineStartSetupWeaponItem;
    private CoroutineHandle coroutineStartSetupItemItem;

    /// <summary>
    /// Counter colours: the first is used when the weapon count reaches bagSpace, the second from
    /// 90% of it.
    /// </summary>
    private Color fontColor_bag_full    = new Color(1f, 0.36078432f, 0.47843137f);
    private Color fontColor_bag_warning = new Color(1f, 0.6745098f, 0.38431373f);
    private List<string> ListSortingName = new List<string>();
    /// <summary>
    /// Every cell spawned by the current build; the next build destroys and clears them all.
    /// </summary>
    public List<BagUIItem>  listBagUIItem = new List<BagUIItem>();
    /// <summary>
    /// Unequipped weapons with their computed attack, refilled and reordered by each weapon build.
    /// </summary>
    private List<BagEquipData> listBagEquipData = new List<BagEquipData>();
    /// <summary>
    /// Number of cells spawned between frame waits in the build coroutines.
    /// </summary>
    private int COUNT_FOR_YIELD = 5;
    
    private void Start()
    {
        Debug.Log("!$! BagUI Start ===========================================123212");
        GGManager.Log("背包页面");
        GGManager.showAD(6);
        // These registrations must be matched by the UnRegisterEvent calls in OnDestroy.
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateBag, OnUpdateBag);
        EventManager.instance.RegisterEvent(EventManager.EventID.AddSpace, OnAddSpace);

        bagMode = BagMode.item;
        // A saved int outside the enum range would break the index lookup in InitSortingName.
        sortingType = (SortingType)PlayerPrefs.GetInt(KEY_BAG_UI_SORT_TYPE, 0);
        weaponInfoType = (WeaponInfoType)PlayerPrefs.GetInt(KEY_BAG_UI_WEAPON_INFO_TYPE, 0);
        textWeaponInfo.text = weaponInfoType.ToString();

        // Runs before InitSortingName, so the first build is already started when the dropdown
        // gets filled.
        SetupItemLayout();
        InitSortingName();
    }

    protected override void OnDestroy()
    {
        // Kills any build still running, so it cannot spawn cells into a destroyed content
        // transform.
        if (coroutineStartSetupWeaponItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupWeaponItem);
        }

        if (coroutineStartSetupItemItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupItemItem);
        }
        
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateBag, OnUpdateBag);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.AddSpace, OnAddSpace);
        
        base.OnDestroy();
    }

    private void SetupWeaponLayout()
    {
        if (coroutineStartSetupWeaponItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupWeaponItem);
        }
        if (coroutineStartSetupItemItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupItemItem);
        }

        // Replaces the killed item handle with a default one.
        coroutineStartSetupItemItem = new CoroutineHandle();
        
        for (int i = 0; i < listBagUIItem.Count; i++)
        {
            Destroy(listBagUIItem[i].gameObject);
        }
        listBagUIItem.Clear();
        
        // Must be cleared here because StartSetupWeaponItem only appends to the list.
        listBagEquipData.Clear();
        // Weapon cells are taller (150) than item cells (110), so the grid cell size changes with
        // the mode.
        gridLayoutGroup.cellSize = new Vector2(110, 150);

        coroutineStartSetupWeaponItem = Timing.RunCoroutine(StartSetupWeaponItem());
    }

    private IEnumerator<float> StartSetupWeaponItem()
    {
        // Interaction stays off until the last cell is spawned. A build that is killed never
        // reaches the call that turns it back on; the next build turns it on when it finishes.
        SetInteractable(false);
        maxBagUIItemSlot = SeniaDefineScriptableObject.instance.bagSpaceMAX;

        int bagSpace = SeniaPlayerData.instance.bagSpace;

        Dictionary<int, WeaponData> weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        Dictionary<int, WeaponStatData> weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;
        
        // Works on a copy, so removing equipped weapons leaves the player data untouched.
        List<SeniaEquipData> equipDataList = new List<SeniaEquipData>(SeniaPlayerData.instance.ListEquipData);
        List<SeniaEquipData> equiped = SeniaPlayerData.instance.GetCurrentCharacterData().GetAllSetEquipDataList();

        int i;
        
        // Removes each equipped weapon by matching uid, so only unequipped weapons are listed. A
        // uid with no match is skipped.
        for (i = 0; i < equiped.Count; i++)
        {
            long uid = equiped[i].uid;
            SeniaEquipData zalvanoEquipData = equipDataList.Find(x => x.uid == uid);
            if (zalvanoEquipData != null)
            {
                equipDataList.Remove(zalvanoEquipData);
            }
        }

        for (i = 0; i < equipDataList.Count; i++)
        {
            // Attack is (stat atk for the level + the weapon's bonusAtk) × atkMod, then cast to
            // int. For example, (100 + 20) × 1.5 = 180. A level or id missing from its table
            // throws a KeyNotFoundException.
            int weaponAtk = (int)((weaponStatTable[equipDataList[i].level].atk + weaponTable[equipDataList[i].id].bonusAtk) * weaponTable[equipDataList[i].id].atkMod);
            
            BagEquipData bagEquipData = new BagEquipData(equipDataList[i], weaponTable[equipDataList[i].id], weaponAtk);
            listBagEquipData.Add(bagEquipData);
        }
        
        // With bagSpace 50 the counter turns full-colour at 50 or more and warning-colour from
        // (int)45.0 = 45. With bagSpace 55 the warning starts at (int)49.5 = 49.
        if (listBagEquipData.Count >= bagSpace)
        {
            textSpaceWepon.color = fontColor_bag_full;   
        }
        else if (listBagEquipData.Count >= (int) (bagSpace * 0.9f))
        {
            textSpaceWepon.color = fontColor_bag_warning;
        }
        else
        {
            textSpaceWepon.color = Color.white;
        }
        
        textSpaceWepon.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE, false), listBagEquipData.Count, bagSpace);

        // sorting data
        Timing.WaitUntilDone(Timing.RunCoroutine(StartSortingData()));

        // Read once here, so every cell of this build gets the same dismantling flag.
        bool isDismantling = bagMode == BagMode.dismantling;
        
        for (i = 0; i < listBagEquipData.Count; i++)
        {
            BagUIItem bagUIItem = Instantiate(this.bagUIItem);
            bagUIItem.transform.SetParent(content, false);
            bagUIItem.name = "item_" + i;
            bagUIItem.gameObject.SetActive(true);                        
            listBagUIItem.Add(bagUIItem);
            bagUIItem.Setup(listBagEquipData[i], isDismantling, weaponInfoType);

            // Waits after cells 0, 5, 10 and so on, so the first frame spawns one cell and each
            // later frame spawns five.
            if (i % COUNT_FOR_YIELD == 0)
            {
                yield return Timing.WaitForOneFrame;
            }
        }
        
        // Pads the grid with empty cells up to bagSpaceMAX. Cells whose index is at or past the
        // bought bagSpace get true from DisableWeaponInfo. Names continue the numbering of the
        // filled cells.
        for (i = listBagEquipData.Count; i < maxBagUIItemSlot; i++)
        {
            BagUIItem bagUIItem = Instantiate(this.bagUIItem);
            bagUIItem.transform.SetParent(content, false);
            bagUIItem.name = "item_" + i;
            bagUIItem.gameObject.SetActive(true);
            listBagUIItem.Add(bagUIItem);
            bagUIItem.DisableWeaponInfo(i >= bagSpace);
        }
        
        SetInteractable(true);
    }
    
    private void SetupItemLayout()
    {
        if (coroutineStartSetupWeaponItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupWeaponItem);
        }
        if (coroutineStartSetupItemItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupItemItem);
        }

        // Mirror of SetupWeaponLayout: resets the weapon handle and starts the item build.
        // listBagEquipData is left untouched because item cells do not use it.
        coroutineStartSetupWeaponItem = new CoroutineHandle();
        
        for (int i = 0; i < listBagUIItem.Count; i++)
        {
            Destroy(listBagUIItem[i].gameObject);
        }
        
        listBagUIItem.Clear();
        gridLayoutGroup.cellSize = new Vector2(110, 110);
        coroutineStartSetupItemItem = Timing.RunCoroutine(StartSetupItemItem());
    }
    
    private IEnumerator<float> StartSetupItemItem()
    {
        SetInteractable(false);
        
        Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>(ItemTable.TABLE_NAME).GetDicData();
        Dictionary<int, int> itemAmountList = SeniaPlayerData.instance.DicItemData;

        // One cell per entry in DicItemData, shown in dictionary order. An id missing from
        // itemTable throws at Setup.
        foreach (KeyValuePair<int, int> item in itemAmountList)
        {
            BagUIItem bagUIItem = Instantiate(this.bagUIItem);
            bagUIItem.transform.SetParent(content, false);
            bagUIItem.name = "item_" + item.Key;
            bagUIItem.gameObject.SetActive(true);                        
            listBagUIItem.Add(bagUIItem);
            bagUIItem.Setup(itemTable[item.Key], item.Value);

            // Here the wait depends on the item id, not on a count: the build pauses after each
            // item whose id is a multiple of COUNT_FOR_YIELD.
            if (item.Key % COUNT_FOR_YIELD == 0)
            {
                yield return Timing.WaitForOneFrame;
            }
        }
        
        SetInteractable(true);
    }
    
    public void OnClickWeaponBtn()
    {
        // Clicking the active tab does nothing, so the grid is not rebuilt and no sound plays.
        if (bagMode == BagMode.weapon) return; 
        
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        bagMode = BagMode.weapon;
        
        buttonWeapon.image.sprite = spriteTag_01;
        buttonItem.image.sprite = spriteTag_02;
        buttonDestroy.image.sprite = spriteTag_02;

        // The sort dropdown is only usable in the two weapon modes.
        dropdown.interactable = true;
        
        topBarItem.SetActive(false);
        topBarWeapon.SetActive(true);
        
        SetupWeaponLayout();
    }
    
    public void OnClickItemBtn()
    {
        if (bagMode == BagMode.item) return; 
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        bagMode = BagMode.item;
        
        buttonWeapon.image.sprite = spriteTag_02;
        buttonItem.image.sprite = spriteTag_01;
        buttonDestroy.image.sprite = spriteTag_02;
        
        dropdown.interactable = false;
        
        topBarItem.SetActive(true);
        topBarWeapon.SetActive(false);
        
        SetupItemLayout();
    }

    public void OnClickWeaponDestroyBtn()
    {
        // Dismantling uses the weapon layout. The only difference is the isDismantling flag passed
        // to each cell.
        if (bagMode == BagMode.dismantling) return;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        bagMode = BagMode.dismantling;
        
        buttonWeapon.image.sprite = spriteTag_02;
        buttonItem.image.sprite = spriteTag_02;
        buttonDestroy.image.sprite = spriteTag_01;
        
        dropdown.interactable = true;
        
        topBarItem.SetActive(false);
        topBarWeapon.SetActive(true);
        
        SetupWeaponLayout();
    }

    public void OnClickUpdateWeaponInfoBtn()
    {
        // Only weapon cells show this info, so the button is ignored in item mode.
        if (bagMode == BagMode.item) return;
        
        // Cycles LV → ATK → RANK → LV. The ++ relies on the three enum values being consecutive.
        switch (weaponInfoType)
        {
            case WeaponInfoType.LV:
            case WeaponInfoType.ATK:
                weaponInfoType++;
                break;
            default:
                weaponInfoType = WeaponInfoType.LV;
                break;
        }
        
        textWeaponInfo.text = weaponInfoType.ToString();
        PlayerPrefs.SetInt(KEY_BAG_UI_WEAPON_INFO_TYPE, (int)weaponInfoType);
        
        int i;
        // Updates the existing cells in place instead of rebuilding. Empty padding cells get the
        // call as well.
        for (i = 0; i < listBagUIItem.Count; i++)
        {
            listBagUIItem[i].UpdateWeaponInfo(weaponInfoType);    
        }
    }
    
    public void OnClickAddSpaceBtn()
    {
        // The button and the AddSpace event both go through the same path.
        OnAddSpace();
    }
    
    private void OnUpdateBag(params object[] args)
    {
        TipManager.instance.CheckWeaponTipState();
        // Any bag update rebuilds the layout that matches the active mode.
        if (bagMode == BagMode.item)
        {
            SetupItemLayout();
            return;
        }
        // Both weapon mode and dismantling mode end up here, and the rebuild reads bagMode again
        // for the dismantling flag.
        SetupWeaponLayout();
    }

    private void OnAddSpace(params object[] args)
    {
        // Space is only sold for weapons, so the request is ignored on the item tab.
        if (bagMode == BagMode.item)
        {
            return;
        }
        
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", ui =>
        {
            // At or above bagSpaceMAX, the dialog shows only the max message, with no callbacks.
            if (SeniaPlayerData.instance.bagSpace >= SeniaDefineScriptableObject.instance.bagSpaceMAX)
            {
                ui.Setup(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MAX, true), null, null, null);
            }
            else
            {
                // Sends true when the purchase dialog opens. The OK path (AddSpaceBtnOkCb) and the
                // cancel path both send false.
                EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
                ui.Setup(string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG3, true), SeniaDefineScriptableObject.instance.bagSpaceCost.y), null, AddSpaceBtnOkCb, () =>
                {
                    // cancel
                    Debug.Log("OnClickBtnCancel: cancel");
                    EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
                });

                // bagSpaceCost.y is the price. If the player has too little, the dialog still
                // opens but its yes button is disabled.
                if ((long) SeniaPlayerData.instance.Violet < (int) SeniaDefineScriptableObject.instance.bagSpaceCost.y)
                {
                    ui.YesBtn.interactable = false;
                }
            }
        }, UIManager.TransferEffect.FADE, false);
    }
    
    private void AddSpaceBtnOkCb()
    {
        // The old size is kept for the message. For example, 50 with bagSpaceCost (5, 100) becomes
        // 55, costs 100 Violet, and the dialog reports 50 and 55.
        int spaceOld = SeniaPlayerData.instance.bagSpace;
        SeniaPlayerData.instance.bagSpace += (int)SeniaDefineScriptableObject.instance.bagSpaceCost.x;
        SeniaPlayerData.instance.Violet -= (int)SeniaDefineScriptableObject.instance.bagSpaceCost.y;

        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", ui =>
        {
            ui.Setup(string.Format(LocalizationManager.instance.GetString(L10N_UI_BAG_SPACE_ADD_MSG2, true), spaceOld, SeniaPlayerData.instance.bagSpace), null, null, null);
        }, UIManager.TransferEffect.FADE, false);

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        // Rebuilds so the new slots turn into usable empty cells.
        SetupWeaponLayout();
    }
    
    public override void OnClickCloseBtn()
    {
        // Stops any build still in progress before the base close runs.
        if (coroutineStartSetupWeaponItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupWeaponItem);
        }
        
        if (coroutineStartSetupItemItem.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetupItemItem);
        }
        
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        base.OnClickCloseBtn();
    }

    private void InitSortingName()
    {
        // The key order matches the SortingType values, so a dropdown index maps directly to the
        // enum value.
        string[] sortingNameKey = { 
            "UI_BAG_SORT_LV_HIGH", 
            "UI_BAG_SORT_LV_LOW",
            "UI_BAG_SORT_ATK_HIGH", 
            "UI_BAG_SORT_ATK_LOW",
            "UI_BAG_SORT_EVO_HIGH", 
            "UI_BAG_SORT_EVO_LOW",
            "UI_BAG_SORT_RARE_HIGH", 
            "UI_BAG_SORT_RARE_LOW"
        };

        for (int i = 0; i < sortingNameKey.Length; i++)
        {
            ListSortingName.Add(LocalizationManager.instance.GetString(sortingNameKey[i], false));
        }

        dropdown.AddOptions(ListSortingName);
        // Only the caption text is set from the saved sort type.
        dropdown.captionText.text = ListSortingName[(int)sortingType];
    }

    public void OnClickDropDownBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
    }

    public void DropDownIndexChange(int idx)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        
        PlayerPrefs.SetInt(KEY_BAG_UI_SORT_TYPE, idx);
        // The index is saved before the rebuild, so the choice is restored the next time the UI
        // opens.
        sortingType = (SortingType)idx;        
        SetupWeaponLayout();
    }
    
    private IEnumerator<float> StartSortingData()
    {
        // Each HIGH/LOW pair shares one descending sort: a main key plus three tie-breakers. The
        // main key is the level, the attack, limitLv or star. Unknown values fall back to the
        // level order.
        switch (sortingType)
        {
            case SortingType.ATK_HIGH:
            case SortingType.ATK_LOW:
                listBagEquipData = listBagEquipData.OrderByDescending(x => x.weaponAtk).ThenByDescending(x => x.zalvanoEquipData.level).ThenByDescending(x => x.weaponData.limitLv).ThenByDescending(x => x.weaponData.star).ToList();
                break;
            case SortingType.EVO_HIGH:
            case SortingType.EVO_LOW:
                listBagEquipData = listBagEquipData.OrderByDescending(x => x.weaponData.limitLv).ThenByDescending(x => x.zalvanoEquipData.level).ThenByDescending(x => x.weaponAtk).ThenByDescending(x => x.weaponData.star).ToList();
                break;
            case SortingType.RARE_HIGH:
            case SortingType.RARE_LOW:
                listBagEquipData = listBagEquipData.OrderByDescending(x => x.weaponData.star).ThenByDescending(x => x.zalvanoEquipData.level).ThenByDescending(x => x.weaponAtk).ThenByDescending(x => x.weaponData.limitLv).ToList();
                break;
            case SortingType.LV_HIGH:
            case SortingType.LV_LOW:
            default:
                listBagEquipData = listBagEquipData.OrderByDescending(x => x.zalvanoEquipData.level).ThenByDescending(x => x.weaponAtk).ThenByDescending(x => x.weaponData.limitLv).ThenByDescending(x => x.weaponData.star).ToList();
                break;
        }

        // The LOW values are odd (LV_LOW = 1, ATK_LOW = 3, and so on). Reversing the descending
        // list gives ascending order, with the tie-breakers reversed too.
        if ((int)sortingType % 2 != 0)
        {
            listBagEquipData.Reverse();
        }

        yield return Timing.WaitForOneFrame;
    }
    
    /// <summary>
    /// The tab the UI is showing. Only item mode uses the item layout.
    /// </summary>
    private enum BagMode
    {
        item,
        weapon,
        dismantling
    }

    /// <summary>
    /// HIGH values are even and LOW values are odd. StartSortingData depends on this, and the
    /// dropdown keys follow the same order.
    /// </summary>
    private enum SortingType
    {
        LV_HIGH,
        LV_LOW,
        ATK_HIGH,
        ATK_LOW,
        EVO_HIGH,
        EVO_LOW,
        RARE_HIGH,
        RARE_LOW,
    }

    /// <summary>
    /// Value shown in textWeaponInfo and passed to weapon cells. The order drives the cycle in
    /// OnClickUpdateWeaponInfoBtn.
    /// </summary>
    public enum WeaponInfoType
    {
        LV,
        ATK,
        RANK
    }
}

/// <summary>
/// Groups one unequipped weapon's player record, its weapon table row and its computed attack, so
/// the sort and the cell setup can read all three without looking them up again.
/// </summary>
public class BagEquipData
{
    public SeniaEquipData zalvanoEquipData;
    public WeaponData weaponData;
    public int weaponAtk;

    public BagEquipData(SeniaEquipData zalvanoEquipData, WeaponData weaponData, int weaponAtk)
    {
        this.zalvanoEquipData = zalvanoEquipData;
        this.weaponData = weaponData;
        this.weaponAtk = weaponAtk;
    }
}
