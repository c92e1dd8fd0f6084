/*
 * Builds the rows of a weapon picker for one equipment slot and hands them to an infinite scroll.
 * Setup registers for the ChangeWeapon event and starts a coroutine. The coroutine sorts the
 * player's equipment by computed attack and lists the weapon already in the chosen slot first as
 * REMOVE. Weapons equipped in other slots become SWITCH rows and the rest become CHANGE rows. It
 * then gives the row count and this instance to WeaponChangeUIItemController, which reads rows
 * back through GetWeaponChangeUnitData. A ChangeWeapon event closes the panel through UIManager,
 * and OnDisable unregisters and stops the coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine;
using MovementEffects;

public class WeaponChangeUI : ZalvanoInfiniteScroll
{
	/// <summary>
	/// SetItemObj fills this in display order, so a row's index here is the scroll item index the
	/// controller asks for.
	/// </summary>
	private List<WeaponChangeUnitData> WeaponChangeUnitDataList = new List<WeaponChangeUnitData>();

    public WeaponChangeUIItemController weaponChangeUIItemController;

    private Dictionary<int, WeaponData> weaponTable;
    private Dictionary<int, WeaponStatData> weaponStatTable;

    int currentSlotIndex;

    MovementEffects.CoroutineHandle coroutineStartSetupScrollItem;

	void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);
        Timing.KillCoroutines(coroutineStartSetupScrollItem);
    }

	public void Setup(int slotIndex)
	{
        EventManager.instance.RegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);

        currentSlotIndex = slotIndex;

        // Kills any earlier build still running so that two coroutines never append rows at the
        // same time.
        if (coroutineStartSetupScrollItem.IsValid)
            Timing.KillCoroutines(coroutineStartSetupScrollItem);
        coroutineStartSetupScrollItem = Timing.RunCoroutine(SetupScrollItem());
    }

    IEnumerator<float> SetupScrollItem()
    {
        weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;

        List<SeniaEquipData> equipList = new List<SeniaEquipData>(SeniaPlayerData.instance.ListEquipData);
        // Attack is (level stat atk + bonusAtk) × atkMod, truncated to int. For example, (10 + 5)
        // × 1.5 gives 22. Comparing y to x sorts the highest attack first.
        equipList.Sort(delegate(SeniaEquipData x, SeniaEquipData y)
        {
            int y_atk = (int)((weaponStatTable[y.level].atk + weaponTable[y.id].bonusAtk) * weaponTable[y.id].atkMod);
            int x_atk = (int)((weaponStatTable[x.level].atk + weaponTable[x.id].bonusAtk) * weaponTable[x.id].atkMod);
            return y_atk.CompareTo(x_atk);
        });

        // Holds one uid per slot, and 0 marks an empty slot.
        long[] currentEquipList = SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipList;

        long currentUid = currentEquipList[currentSlotIndex];
        int currentWeaponAtk = 0;
        // For an empty slot, currentWeaponAtk stays 0, so every CHANGE row shows its full attack
        // as a gain.
        if (currentUid != 0)
        {
            SeniaEquipData wrapData = equipList.Find(x => x.uid == currentUid);
            currentWeaponAtk = (int)( (weaponStatTable[wrapData.level].atk + weaponTable[wrapData.id].bonusAtk) * weaponTable[wrapData.id].atkMod);

            SetItemObj(wrapData, currentSlotIndex, currentWeaponAtk, (int)WeaponChangeUIScrollItem.EquipBtnType.REMOVE);
            // Removed here so the equipped weapon is not listed a second time by the loop below.
            equipList.Remove(wrapData);
        }

        for (int i = 0; i < equipList.Count; i++)
        {
            SeniaEquipData wrapData = equipList[i];

            // This weapon is equipped in another slot, since the current slot's weapon was already
            // removed from the list.
            if (currentEquipList.Contains(wrapData.uid))
            {
                // Ends as the index of the slot holding this uid. With slots [7, 0, 42] and uid
                // 42, the result is 2.
                int switchIndex = 0;
                for (int j = 0; j < currentEquipList.Length; j++)
                {
                    long uid = currentEquipList[j];
                    if(uid == wrapData.uid)
                        break;
                    switchIndex++;
                }

                SetItemObj(wrapData, switchIndex, currentWeaponAtk, (int)WeaponChangeUIScrollItem.EquipBtnType.SWITCH);
            }
            else
            {
                SetItemObj(wrapData, currentSlotIndex, currentWeaponAtk, (int)WeaponChangeUIScrollItem.EquipBtnType.CHANGE);
            }
        }

        // The controller reads both values whenever scroll items update, so they are assigned
        // before the base Setup runs.
        weaponChangeUIItemController.weaponChangeUI = this;
        weaponChangeUIItemController.max = WeaponChangeUnitDataList.Count;
		Setup();

        // The tutorial's loading-complete flag is set one frame after the scroll setup.
        yield return Timing.WaitForOneFrame;

        if (TutorialManager.IS_TUTORIAL && TutorialManager.instance.TargetUIState == TutorialManager.TARGET_UI_STATE.WAIT_LOAD)
        {
            TutorialManager.instance.TargetUIloadingComplete = true;
        }
    }

    void SetItemObj(SeniaEquipData equipData, int slotIndex, int currentWeaponAtk, int type)
    {
        WeaponChangeUnitData data = new WeaponChangeUnitData();
        data.zalvanoEquipData = equipData;
        // slotIIndex is the slot this row acts on, which for SWITCH rows is the weapon's own slot.
        // currentSlotIndex is the slot the picker was opened for.
        data.slotIIndex = slotIndex;
        data.currentSlotIndex = currentSlotIndex;
        data.currentWeaponAtk = currentWeaponAtk;
        data.type = type;

        this.WeaponChangeUnitDataList.Add(data);
    }

    public WeaponChangeUnitData GetWeaponChangeUnitData(int idx)
    {
        return this.WeaponChangeUnitDataList[idx];
    }

    void OnEventChangeWeapon(params object[] args)
    {
        // A ChangeWeapon event sent from any row's button closes this panel with a fade.
        UIManager.instance.CloseUI(this.gameObject, null, UIManager.TransferEffect.FADE);
    }


    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }

    public void OnClickBgCloseBtn()
    {
        // Behaves like the close button, except it does nothing while a tutorial is running.
        if (TutorialManager.instance.IsDoingTutorial())
            return;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}

public class WeaponChangeUnitData
{
    public SeniaEquipData zalvanoEquipData;
    public int slotIIndex;
    public int currentSlotIndex;
    public int currentWeaponAtk;
    public int type;

    public WeaponChangeUnitData()
    {

    }
}
