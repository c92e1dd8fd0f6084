/*
 * Shows an item's name, description and icon, taken from the item table by id. An unknown id
 * throws from the dictionary lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponItemInfoUI : ZalvanoUIBase
{
	private const string ITEMICON = "ItemIcon/";

    public Text textName;
    public Text textDes;
    public Transform imageSlot;

	public void Setup(int itemID)
	{
		Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
		ItemData itemTableDta = itemTable[itemID];

		textName.text = itemTableDta.name;
		textDes.text = itemTableDta.des;

		// The icon prefab loads from the "ItemIcon/" folder and is placed first under imageSlot,
		// so the slot's other children draw over it.
		LoadGameObject<Transform>(ITEMICON + itemTableDta.icon, delegate(Transform icon) {
			icon.SetParent(imageSlot, false);
			icon.SetAsFirstSibling();
		});
	}

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
