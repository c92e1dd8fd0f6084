/*
 * Drives one weapon's screen from its SeniaEquipData, which is found by uid in the player's
 * equipment list. Both Setup overloads end in the uid overload, which caches the weapon and
 * weapon_stat tables. UpdateWeaponInfo then redraws every text, button and icon from equipData,
 * and runs again after each level-up or evolution. These actions change the player data directly
 * and send events so other screens refresh. A ChangeWeapon event closes this screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weapon's screen: level it up with SP (weapon_stat sp of its level, less the exp it holds),
/// evolve it at max level with items into the weapon whose limitWeaponId names it, change the weapon
/// of its equip slot, or, opened from the bag's dismantle list, break it down through DismantlingUI.
/// </summary>
public class WeaponUI : ZalvanoUIBase
{
	private const string WEAPONICON_S2 = "WeaponIcon_S/ui_weaponicon_S2";
	private const string SOUNDFX_WEAPON_LV_UP = "lvup_general";

	public Transform iconPos;
	public Text textName;
	public Text textLevel;
	public Text textAtk;
	public Text textNextAtk;
	public Text textSp;
	public Button buttonEnhance;
	public Button buttonEvo;
	public Button buttonDismantling;
	public Button buttonChange;
	public WeaponSkillDesc[] listWeaponSkillDesc;
	public WeaponEvoItemDesc[] listWeaponEvoItemDesc;
	public Text[] listTextEvoItemCount;
	public GameObject infoWindow;
	public Text textInfoName;
	public Text textInfoDesc;

	private Dictionary<int, WeaponData> weaponTable;
	private Dictionary<int, WeaponStatData> weaponStatTable;
	private SeniaEquipData equipData;
	private WeaponData weaponData;
	private WeaponData evoWeaponData;
	private bool isDismantlingMode;
	/// <summary>
	/// -1 means the screen was not opened from an equip slot; the change button shows only for 0 or
	/// more.
	/// </summary>
	private int slotIndex = -1;
	/// <summary>
	/// The icon created by the last redraw, destroyed before the next icon is loaded.
	/// </summary>
	private GameObject tmpIcon;

	private void OnEnable()
	{
		// Handlers are tied to enable and disable, so a disabled screen does not react to these
		// events.
		EventManager.instance.RegisterEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, OnActiveWeaponUIInfoWindow);
		EventManager.instance.RegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);
	}

	private void OnDisable()
	{
		EventManager.instance.UnRegisterEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, OnActiveWeaponUIInfoWindow);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);
	}

	/// <summary>
	/// From an equip slot: the weapon can also be changed, switched or removed there.
	/// </summary>
	public void Setup(int slot)
	{
		slotIndex = slot;
		// The slot holds the equipped item's uid; dismantling stays off when opened from a slot.
		Setup(SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipList[slot], false);
	}

	public void Setup(long uid, bool dismantlingMode)
	{
		weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
		weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;
		// Precondition: uid is in ListEquipData, since UpdateWeaponInfo reads equipData without a
		// check.
		equipData = SeniaPlayerData.instance.ListEquipData.Find(x => x.uid == uid);
		isDismantlingMode = dismantlingMode;
		UpdateWeaponInfo();
		TutorialManager.instance.TargetUIloadingComplete = true;
	}

	private int GetAtk(int level)
	{
		// Adds bonusAtk to the level's base attack, then scales and truncates. For example, base
		// 100, bonus 20 and atkMod 1.5 give 180.
		return (int)((weaponStatTable[level].atk + weaponData.bonusAtk) * weaponData.atkMod);
	}

	/// <summary>
	/// SP still needed for the next level; the exp the weapon holds counts toward it.
	/// </summary>
	public int GetEnhanceSp()
	{
		// Example: sp 200 at this level with exp 50 gives 150. The level must have a weapon_stat
		// row, or the lookup throws.
		return weaponStatTable[equipData.level].sp - equipData.exp;
	}

	private void UpdateWeaponInfo()
	{
		weaponData = weaponTable[equipData.id];
		// The evolution target is the first weapon whose limitWeaponId equals this weapon's id;
		// null means this weapon cannot evolve.
		evoWeaponData = weaponTable.Values.FirstOrDefault(x => x.limitWeaponId == weaponData.id);
		// isMax splits level-up (below max) from evolution (at max), so the two buttons are never
		// both enabled.
		bool isMax = equipData.level >= weaponData.maxlevel;

		textName.text = weaponData.name;
		textLevel.text = string.Format("Lv.{0}/{1}", equipData.level, weaponData.maxlevel);
		textAtk.text = GetAtk(equipData.level).ToString();
		// At max level there is no next level, so no weapon_stat row is looked up for level + 1.
		textNextAtk.text = isMax ? "-" : GetAtk(equipData.level + 1).ToString();
		textSp.text = isMax ? "Max" : GetEnhanceSp().ToString();

		buttonEnhance.gameObject.SetActive(!isDismantlingMode);
		buttonEnhance.interactable = !isMax && SeniaPlayerData.instance.SP >= GetEnhanceSp();
		buttonEvo.gameObject.SetActive(!isDismantlingMode && evoWeaponData != null);
		buttonEvo.interactable = isMax && HasEvoItems();
		buttonDismantling.gameObject.SetActive(isDismantlingMode);
		buttonChange.gameObject.SetActive(slotIndex >= 0);

		listWeaponSkillDesc[0].Setup(weaponData.skill1name != string.Empty, weaponData.skill1name, weaponData.skill1des);
		listWeaponSkillDesc[1].Setup(weaponData.skill2name != string.Empty, weaponData.skill2name, weaponData.skill2des);

		Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
		int[,] evoItems = GetEvoItems();
		for (int i = 0; i < listWeaponEvoItemDesc.Length; i++)
		{
			ItemData itemData = null;
			// itemData stays null for -1 ids and unknown ids, which hides that row and blanks its
			// count.
			itemTable.TryGetValue(evoItems[i, 0], out itemData);
			listWeaponEvoItemDesc[i].Setup(itemData != null, itemData != null ? itemData.name : "", itemData != null ? itemData.des : "");
			// Shows the count held over the count needed, for example 2/5.
			listTextEvoItemCount[i].text = itemData != null ? string.Format("{0}/{1}", SeniaPlayerData.instance.GetItemCount(itemData.id), evoItems[i, 1]) : string.Empty;
		}

		// The old icon is removed before the load; the new one is stored in tmpIcon when the load
		// callback runs.
		Destroy(tmpIcon);
		LoadGameObject<WeaponIconUI>(WEAPONICON_S2, icon =>
		{
			icon.transform.SetParent(iconPos, false);
			icon.Setup(weaponData, equipData.level, true, false, true, true);
			tmpIcon = icon.gameObject;
		});
	}

	/// <summary>
	/// The items (id, count) the evolution asks for; an id of -1 is an unused row.
	/// </summary>
	private int[,] GetEvoItems()
	{
		if (evoWeaponData == null)
		{
			// Three -1 rows when there is no target, so callers can index rows 0 to 2 without a
			// null check.
			return new int[,] { { -1, 0 }, { -1, 0 }, { -1, 0 } };
		}
		return new int[,] { { evoWeaponData.limitItemId1, evoWeaponData.count1 }, { evoWeaponData.limitItemId2, evoWeaponData.count2 }, { evoWeaponData.limitItemId3, evoWeaponData.count3 } };
	}

	private bool HasEvoItems()
	{
		int[,] evoItems = GetEvoItems();
		for (int i = 0; i < 3; i++)
		{
			// A row that names an item fails when the player holds fewer than its count; -1 rows
			// are skipped.
			if (evoItems[i, 0] != -1 && SeniaPlayerData.instance.GetItemCount(evoItems[i, 0]) < evoItems[i, 1])
			{
				return false;
			}
		}
		// Even with every count met, evolution needs a target weapon.
		return evoWeaponData != null;
	}

	public void OnClickEnhanceBtn()
	{
		int needSp = GetEnhanceSp();
		// Repeats the button's rules, so a click cannot raise the level past maxlevel or spend
		// more SP than the player holds.
		if (equipData.level >= weaponData.maxlevel || SeniaPlayerData.instance.SP < needSp)
		{
			Debug.Log("OnClickEnhanceBtn: SP不足或已滿級");
			return;
		}
		SoundManager.instance.PlaySound(SOUNDFX_WEAPON_LV_UP);
		SeniaPlayerData.instance.SP -= needSp;
		// exp goes to 0 because needSp already counted it toward the cost.
		equipData.exp = 0;
		// The level rises before the redraw, so the texts and buttons show the new level.
		equipData.level++;
		UpdateWeaponInfo();
		EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
		EventManager.instance.SendEvent(EventManager.EventID.EnhanceWeapon, equipData.uid);
		TipManager.instance.CheckCharacterLvTip();
	}

	public void OnClickEvoBtn()
	{
		if (equipData.level < weaponData.maxlevel || !HasEvoItems())
		{
			Debug.Log("OnClickEvoBtn: 未滿級或道具不足");
			return;
		}
		SoundManager.instance.PlaySound(SOUNDFX_WEAPON_LV_UP);
		int[,] evoItems = GetEvoItems();
		for (int i = 0; i < 3; i++)
		{
			if (evoItems[i, 0] != -1)
			{
				// Items are taken by adding a negative count, and only for rows that name an item.
				SeniaPlayerData.instance.AddItemCount(evoItems[i, 0], -evoItems[i, 1]);
			}
		}
		// Evolution swaps the weapon id in place; uid, level and exp stay, so the new weapon keeps
		// the level already reached.
		equipData.id = evoWeaponData.id;
		UpdateWeaponInfo();
		EventManager.instance.SendEvent(EventManager.EventID.EvoWeapon, equipData.uid);
		EventManager.instance.SendEvent(EventManager.EventID.UpdateBag);
	}

	/// <summary>
	/// The weapon leaves the player's list before DismantlingUI pays its SP and items back.
	/// </summary>
	public void OnClickDismantlingBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		SeniaPlayerData.instance.ListEquipData.Remove(equipData);
		// Locals are captured so the callback does not read fields of this screen, which is closed
		// just before.
		WeaponData dismantledWeaponData = weaponData;
		SeniaEquipData dismantledEquipData = equipData;
		UIManager.instance.CloseUI(gameObject, null, transferEffect);
		UIManager.instance.OpenUI<DismantlingUI>(DismantlingUI.PATH_ASSET, ui =>
		{
			ui.Setup(dismantledWeaponData, dismantledEquipData);
		}, UIManager.TransferEffect.FADE, false);
	}

	public void OnClickChangeBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		UIManager.instance.OpenUI<WeaponChangeUI>("UI/ui_weaponchange", ui =>
		{
			ui.Setup(slotIndex);
		}, UIManager.TransferEffect.FADE, false);
	}

	private void OnEventChangeWeapon(params object[] args)
	{
		// Any ChangeWeapon event closes this screen, whatever its arguments.
		UIManager.instance.CloseUI(gameObject, null, transferEffect);
	}

	private void OnActiveWeaponUIInfoWindow(params object[] args)
	{
		// args: [0] is the show flag; when it is true, [1] is the title and [2] is the
		// description, whose literal \n sequences become line breaks.
		infoWindow.SetActive((bool)args[0]);
		if ((bool)args[0])
		{
			textInfoName.text = (string)args[1];
			textInfoDesc.text = ((string)args[2]).Replace(@"\n", "\n");
		}
	}

	public override void OnClickCloseBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		base.OnClickCloseBtn();
	}
}
