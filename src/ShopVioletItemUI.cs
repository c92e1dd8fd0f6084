using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

public class ShopVioletItemUI : MonoBehaviour {
	private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
	private const string SOUNDFX_BTN_SOUND_BUY_OK = "lvup_general";
	private const string UI_SHOP_FIRST_PURCHASE_VIOLET = "UI_SHOP_FIRST_PURCHASE_VIOLET";
	private const string UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP = "UI_SHOP_FIRST_PURCHASE_VIOLET_ADSKIP";
	private const string UI_SHOP_FIRST_PURCHASE_VIOLET_NAME = "UI_SHOP_FIRST_PURCHASE_VIOLET_NAME";

	public Text textName;
	public Text textDes;
	public Text textPrice;
	public GameObject tagHot;
	public GameObject tagSale;
	public GameObject imageFrame;

	public Image imageIcon;
	public Sprite spriteNormalIcon;
	public Sprite spriteFirstIcon;

	private ShopVioletData _ShopVioletData;
	private Product _product;
	private bool isPurchased;

	/// <summary>
	/// Safe to call again after a purchase: the name, description, frame and icon are rebuilt from
	/// the first-purchase state.
	/// </summary>
	public void Setup(ShopVioletData data, Product product) {
		_ShopVioletData = data;
		_product = product;

		textPrice.text = product.metadata.localizedPriceString;

		// The first-purchase bonus applies until this item id is recorded in FirstPurchasedViolet.
		isPurchased = SeniaPlayerData.instance.FirstPurchasedViolet.Exists(x => x == _ShopVioletData.id);
		
		if (isPurchased) {
			textName.text = data.name;
			textDes.text = data.description.ToString().Replace("\\n", "\n");
			imageFrame.SetActive(false);
			imageIcon.sprite = spriteNormalIcon;
		}
		else {
			textName.text = string.Format(LocalizationManager.instance.GetString(UI_SHOP_FIRST_PURCHASE_VIOLET_NAME), data.name, data.violet);
			textDes.text = LocalizationManager.instance.GetString(UI_SHOP_FIRST_PURCHASE_VIOLET, true);
			imageFrame.SetActive(true);
			imageIcon.sprite = spriteFirstIcon;
		}

		switch (data.tag) {
			case ShopVioletDataTag.hot:
				tagHot.SetActive(true);
				break;
			case ShopVioletDataTag.sale:
				tagSale.SetActive(true);
				break;
		}
	}

	public void OnCLickItemBtn() {
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		Debug.Log("!$! --InitiatePurchase-------" + _product.definition.id);
		MenuUIPurchase.purchaseCallback = PurchaseCallback;
		new AndroidJavaClass("org.roid.purchase.PurchaseHelper").CallStatic("setPurchaseObject", "ui_menu_v3");
		new AndroidJavaClass("org.roid.purchase.PurchaseHelper").CallStatic("setPurchaseFunction", "budanSuccess");
		new AndroidJavaClass("org.roid.oms.billing.OMSBillingManager").CallStatic("payNew", _product.definition.id);
	}

	/// <summary>
	/// 支付完成的回调 请务必彻底理解这个方法的执行
	/// </summary>
	/// <param name="id">支付物品ID.</param>
	public void PurchaseCallback(string id, Product product, ResultCode resultCode) {
		GGManager.Log("ShopVioletItemUI PurchaseCallback:" + id);
		// The purchasing flag is cleared on every result, including failures.
		EventManager.instance.SendEvent(EventManager.EventID.ShopUiPurchasing, false);
		if (resultCode == ResultCode.Success) {
			SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_BUY_OK);
			ObscuredInt add = 0;
			if (isPurchased) {
				add = _ShopVioletData.violet;
			}
			else {
				add = _ShopVioletData.violet * 2;
				SeniaPlayerData.instance.FirstPurchasedViolet.Add(_ShopVioletData.id);
				isPurchased = true;
			}
			// The ObscuredInt is converted to int and then widened to long for the event payload.
			EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmount, (long)(int)add);
			SeniaPlayerData.instance.Violet += add;
			if (_ShopVioletData.skipAds) {
				SeniaPlayerData.instance.CanSkipAd = true;
			}
			// Player data is saved locally first. It is uploaded only when logged in, reusing the
			// same JSON.
			string strJsonData = SeniaPlayerData.SaveToPlayerPrefs(true);
			if (SeniaLoginManager.instance.IsLogined) {
				SeniaLoginManager.instance.SaveData(strJsonData, null);
			}
			UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", ui => {
				ui.Setup(LocalizationManager.instance.GetString("UI_SHOP_PURCHASE_SUCCESS"), null, null, null);
			});
		}
		// Refreshes the display so the first-purchase frame and text disappear after the bonus is
		// used.
		Setup(_ShopVioletData, _product);
	}
}
