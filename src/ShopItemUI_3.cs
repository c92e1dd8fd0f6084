/*
 * Banner variant that always hides itself on Setup, logging a fixed error message.
 */
using UnityEngine;

public class ShopItemUI_3 : ShopItemUIBase {
	#region implemented abstract members of ShopItemUI
	public override void Setup (ShopUI shopUI, ShopData data)
	{
        Debug.LogError ("隐藏 莫迪亞組合包");
        gameObject.SetActive (false);
	}
	#endregion
}
