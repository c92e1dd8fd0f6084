/*
 * Shows what a dismantled weapon returns, and grants those rewards to the player while the list is
 * built. Setup stores the weapon and equip records and starts a coroutine. The coroutine grants
 * SP, creates one row per undo drop group, adds each item to the player and then notifies the bag.
 * The confirm button is made interactable only after all of this has run.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DismantlingUI : ZalvanoUIBase
{
    public const string PATH_ASSET = "UI/ui_dismantling";
    public DismantlingUiUnit unit;
    public Transform content;
    public Button btnConfirm;

    WeaponData weaponData;
    SeniaEquipData seniaEquipData;

    public void Setup(WeaponData p_weaponData, SeniaEquipData p_seniaEquipData)
    {
        weaponData = p_weaponData;
        seniaEquipData = p_seniaEquipData;

        Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        DropgroupTable dropgroupTable = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");

        ItemTable itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        WeaponStatTable weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat");

        // 뽑아낸 무기의 총 레벨에 상응하는 Sp를 획득
        int i = 0;
        int spCount = 0;
        // Adds up the sp value from weapon_stat for every level from 1 up to and including the
        // equip level, so each of those levels must exist in the table.
        for (i = 1; i <= seniaEquipData.level; i++)
        {
            spCount += weaponStatTable.dicTableData[i].sp;
        }

        // Keeps 60 percent, truncated toward zero. For example, 1000 + 800 = 1800 gives 1080. If
        // the result is below 1000, no SP is granted and no SP row is shown.
        spCount = (int)(spCount * 0.6f);
        if (spCount >= 1000)
        {
            SeniaPlayerData.instance.SP += spCount;
            DismantlingUiUnit spUnit = Instantiate(unit);
            // The SP row takes the suffix 00, so the item rows, named from 01 upward, follow it.
            spUnit.gameObject.name = unit.name + "00";
            spUnit.gameObject.SetActive(true);
            spUnit.transform.SetParent(content, false);
            spUnit.SetupSp(spCount);

            // 메뉴의 Sp 표시를 갱신
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
            
            // 갱신된 Sp에 맞춰 Tip을 확인
            TipManager.instance.CheckCharacterLvTip();
        }

        // Setup
        for (i = 0; i < weaponData.undoDropGroupId.Count; i++)
        {
            DismantlingUiUnit dismantlingUiUnit = Instantiate(unit);
            DropgroupData dropgroupData = dropgroupTable.GetDropgroupData(weaponData.undoDropGroupId[i]);

            ItemData itemData = itemTable.dicTableData[dropgroupData.itemId];

            dismantlingUiUnit.gameObject.name = unit.name + (i + 1).ToString("00");
            dismantlingUiUnit.gameObject.SetActive(true);
            dismantlingUiUnit.transform.SetParent(content, false);
            dismantlingUiUnit.Setup(itemData, dropgroupData.count);

            // Each drop group is granted as soon as its row is built, so the same item id
            // appearing in two groups is added twice.
            SeniaPlayerData.instance.AddItemCount(dropgroupData.itemId, dropgroupData.count);
        }

        // 배낭 데이터 Update
        EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);

        btnConfirm.interactable = true;
        // The frame wait only ends the coroutine; every reward has already been applied before it.
        yield return Timing.WaitForOneFrame;
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        base.OnClickCloseBtn();
    }
}
