/*
 * Banner variant that ignores its data, logs a fixed error message and hides itself.
 */
using UnityEngine;

public class ShopItemUI_2 : ShopItemUIBase {
	#region implemented abstract members of ShopItemUI
	public override void Setup (ShopUI shopUI, ShopData data)
	{
        Debug.LogError ("隐藏 精靈麻糬貓組合包");
        gameObject.SetActive (false);
	}
	#endregion
}
