/*
 * Displays one weapon row of the picker and applies the player's choice. Setup reads the weapon's
 * name and attack from the weapon tables. By button type, it then chooses which button, arrow,
 * equipped marker and text colours appear. Each click handler plays a sound, updates the current
 * character's equipment and sends ChangeWeapon, which closes the picker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class WeaponChangeUIScrollItem : MonoBehaviour
{
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    public long uid;
	public int id;
    public int level;

    public GameObject btnChange;
    public GameObject btnRemove;
    public GameObject btnSwtich;

    public GameObject imageUp;
    public GameObject imageDown;
    public Transform icon;

    public Text textName;
    public Text textAtk;

    int slotIndex;
    int targetIndex;

    public WeaponIconUI weaponIconUI;

    public GameObject imageIsEquip;

    private bool isClick;

    /// <summary>
    /// In each pair, index 0 is the text colour and index 1 is the outline colour.
    /// </summary>
    Color[] valueDownColor = new Color[] { new Color(1f, 0.525f, 0.521f), new Color(0.988f, 0.078f, 0.105f) };
    Color[] valueUpColor = new Color[] { new Color(1f, 0.902f, 0.557f), new Color(0.494f, 0.235f, 0.043f) };

    /// <summary>
    /// These values match the ints stored in WeaponChangeUnitData.type.
    /// </summary>
    public enum EquipBtnType
    {
        REMOVE = 0,
        CHANGE = 1,
        SWITCH = 2,
    }

    public void Setup(SeniaEquipData data, int slotIndex, int targetIndex, int currentWeaponAtk, EquipBtnType equipBtnType)
    {
        this.uid = data.uid;
        this.id = data.id;
        this.level = data.level;

        // slotIndex is the slot this row writes to. targetIndex is the slot the picker was opened
        // for.
        this.slotIndex = slotIndex;
        this.targetIndex = targetIndex;

        Dictionary<int, WeaponData> weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        Dictionary<int, WeaponStatData> weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;

        WeaponData weaponTableData = weaponTable[this.id];
        textName.text = weaponTableData.name;

        int weaponAtk = 0;

        switch (equipBtnType)
        {
            case EquipBtnType.REMOVE:
                // REMOVE shows the equipped weapon's own attack, with no arrow.
                weaponAtk = (int)( (weaponStatTable[this.level].atk + weaponTableData.bonusAtk) * weaponTableData.atkMod);

                textAtk.text = Mathf.Abs(weaponAtk).ToString();

                imageUp.SetActive(false);
                imageDown.SetActive(false);

                btnRemove.SetActive(true);
                btnChange.SetActive(false);
                btnSwtich.SetActive(false);

                imageIsEquip.SetActive(true);

                textAtk.color = valueUpColor[0];
                textAtk.GetComponent<Outline>().effectColor = valueUpColor[1];

                break;
            case EquipBtnType.CHANGE:
                // CHANGE shows the difference from the current slot's weapon. At 30 against 22 it
                // shows 8 with the up arrow; at 18 it shows 4 with the down arrow and down
                // colours. A difference of 0 counts as up.
                weaponAtk = (int)((weaponStatTable[this.level].atk + weaponTableData.bonusAtk) * weaponTableData.atkMod) - currentWeaponAtk;

                textAtk.text = Mathf.Abs(weaponAtk).ToString();

                if (weaponAtk >= 0)
                {
                    imageUp.SetActive(true);
                    imageDown.SetActive(false);
                    textAtk.color = valueUpColor[0];
                    textAtk.GetComponent<Outline>().effectColor = valueUpColor[1];
                }
                else
                {
                    imageUp.SetActive(false);
                    imageDown.SetActive(true);
                    textAtk.color = valueDownColor[0];
                    textAtk.GetComponent<Outline>().effectColor = valueDownColor[1];
                }

                btnRemove.SetActive(false);
                btnChange.SetActive(true);
                btnSwtich.SetActive(false);

                imageIsEquip.SetActive(false);

                break;
            case EquipBtnType.SWITCH:
                // SWITCH shows the weapon's own attack and the equipped marker, because the weapon
                // sits in another slot.
                weaponAtk = (int)((weaponStatTable[this.level].atk + weaponTableData.bonusAtk) * weaponTableData.atkMod);
                textAtk.text = Mathf.Abs(weaponAtk).ToString();

                imageUp.SetActive(false);
                imageDown.SetActive(false);

                btnRemove.SetActive(false);
                btnChange.SetActive(false);
                btnSwtich.SetActive(true);

                imageIsEquip.SetActive(true);

                textAtk.color = valueUpColor[0];
                textAtk.GetComponent<Outline>().effectColor = valueUpColor[1];

                break;
        }


        // The same icon object is reparented under icon on every Setup, so a reused row keeps a
        // single icon.
        weaponIconUI.transform.SetParent(icon, false);

        weaponIconUI.Setup(weaponTableData, this.level, false, false, false, true);
    }

    public void OnClickChangeBtn()
    {
        // Nothing in this class resets isClick, so each row instance acts on its first click only.
        if (isClick)
            return;

        isClick = true;

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        SeniaPlayerData.instance.GetCurrentCharacterData().SetEquip(this.slotIndex, this.uid);
        EventManager.instance.SendEvent(EventManager.EventID.ChangeWeapon);

        TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP);
    }

    public void OnClickRemoveBtn()
    {
        if (isClick)
            return;

        isClick = true;

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // A uid of 0 empties the slot, which matches the empty-slot check in WeaponChangeUI.
        SeniaPlayerData.instance.GetCurrentCharacterData().SetEquip(this.slotIndex, 0);
        EventManager.instance.SendEvent(EventManager.EventID.ChangeWeapon);
    }

    public void OnClickSwitchBtn()
    {
        if (isClick)
            return;

        isClick = true;

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // The arguments are the picker's slot, this weapon's current slot and this weapon's uid.
        SeniaPlayerData.instance.GetCurrentCharacterData().SwitchEquip(this.targetIndex, this.slotIndex, this.uid);
        EventManager.instance.SendEvent(EventManager.EventID.ChangeWeapon);
    }
}
