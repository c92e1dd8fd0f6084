/*
 * Banner variant whose Setup only logs a fixed error message and hides the object.
 */
using UnityEngine;

public class ShopItemUI_4 : ShopItemUIBase {
	#region implemented abstract members of ShopItemUI
	public override void Setup (ShopUI shopUI, ShopData data)
	{
        Debug.LogError ("隐藏 恭喜發柴組合包");
        gameObject.SetActive (false);
	}
	#endregion
}
