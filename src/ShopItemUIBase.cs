/*
 * Base shop banner entry: Setup shows or hides the object by the data's visibility flag, picks a
 * language-specific banner sprite and stores the shop UI and data; clicking the banner then opens
 * a layout chosen by the stored data's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUIBase : MonoBehaviour {
	protected ShopUI tmpShopUI;
	protected ShopData tmpData;

	private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

	[SerializeField] private Image 		imageBanner;
	[SerializeField] private Sprite[]	listLocalizationSprite;

	public virtual void Setup(ShopUI shopUI, ShopData data) {
		if (data.visable) {
			SetupLocalizationSprite ();
			gameObject.SetActive (true);
			this.tmpShopUI = shopUI;
			tmpData = data;
		} else {
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Relies on Setup having run with visible data, since only then are tmpShopUI and tmpData
	/// assigned.
	/// </summary>
	public virtual void OnClickBanner() {
		SoundManager.instance.PlaySound (SOUNDFX_BTN_SOUND_CLICK);
		// Only the id "violet" opens the dedicated layout; any other id opens the generic pack
		// window for this data.
		if (tmpData.id == "violet")
        {
			tmpShopUI.SetupVioletLayout ();
		}
        else
        {
			tmpShopUI.SetupPackWindowLayout (tmpData);
		}
	}

	protected void SetupLocalizationSprite() {
		// Sprites are indexed by language in a fixed order: Chinese_TW 0, Chinese_CN 1, Japanese
		// 2, English 3, Korean 4; any other language keeps the current sprite.
		switch (LocalizationManager.instance.CurrentLanguage) {
		case Language.Chinese_TW:
			imageBanner.sprite = listLocalizationSprite [0];
			break;
		case Language.Chinese_CN:
			imageBanner.sprite = listLocalizationSprite [1];
			break;
		case Language.Japanese:
			imageBanner.sprite = listLocalizationSprite [2];
			break;
		case Language.English:
			imageBanner.sprite = listLocalizationSprite [3];
			break;
		case Language.Korean:
			imageBanner.sprite = listLocalizationSprite [4];
			break;
		}
	}
}
