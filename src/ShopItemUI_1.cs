/*
 * Banner variant that stays hidden when the player's MoonMoon flag is set or its id is in the
 * restoration list; otherwise it sets up like the base class and, if the shop asked to open this
 * pack's layout, handles that request with a simulated banner click.
 */
using UnityEngine;

public class ShopItemUI_1 : ShopItemUIBase {

	#region implemented abstract members of ShopItemUI
	public override void Setup (ShopUI shopUI, ShopData data)
	{
        Debug.Log ("!! ShopItemUI_1 Setup ====================");
        if (SeniaPlayerData.instance.MoonMoon ||
            SeniaPlayerData.instance.ListRestoration.Find (x => x == data.id) != null) {
            Debug.LogError ("SeniaPlayerData.instance.MoonMoon=" + SeniaPlayerData.instance.MoonMoon);
            gameObject.SetActive (false);
        } else {
            if (data.visable) {
                SetupLocalizationSprite ();
                tmpShopUI = shopUI;
                tmpData = data;
                gameObject.SetActive (true);
                // The request flag is cleared before clicking, so each request opens the layout
                // just once.
                if (shopUI.OpenMoonMoonPackLayout)
                {
                    shopUI.OpenMoonMoonPackLayout = false;
                    OnClickBanner ();
                }
            } else {
                gameObject.SetActive (false);
            }
        }
	}
	#endregion


}
