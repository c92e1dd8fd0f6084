using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One rune choice button. The full Setup gives it an index, id and callback. The short Setup only
/// sets sprites, so a click then logs a warning.
/// </summary>
public class SkillInfoUIRuneButton : MonoBehaviour {
	private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

	public delegate void Callback(int index, int id);

	public Button button;
	public GameObject imageLock;
	public GameObject imageTip;
	private Sprite spriteButtonNormal;
	private Sprite spriteButtonSelect;

	private int btnIndex;
	private int id;
	private Callback btnCallback;

	public void Setup(int index, int id, Callback cb, Sprite spriteButtonNormal, Sprite spriteButtonSelect) {
		btnIndex = index;
		this.id = id;
		btnCallback = cb;
		this.spriteButtonNormal = spriteButtonNormal;
		this.spriteButtonSelect = spriteButtonSelect;
		button.image.sprite = spriteButtonNormal;
		imageTip.SetActive(TipManager.instance.CheckSingleRuneTip(this.id));
	}

	public void Setup(Sprite spriteButtonNormal, Sprite spriteButtonSelect) {
		this.spriteButtonNormal = spriteButtonNormal;
		this.spriteButtonSelect = spriteButtonSelect;
		button.image.sprite = spriteButtonNormal;
	}

	/// <summary>
	/// 開啟或關閉按鈕狀態為鎖定
	/// </summary>
	/// <param name="enable"></param>
	public void SetLock(bool enable) {
		if (enable) {
			button.interactable = false;
			imageLock.SetActive(true);
		}
		else {
			button.interactable = true;
			imageLock.SetActive(false);
		}
	}

	/// <summary>
	/// This needs one of the Setup overloads first, because it only swaps the stored sprites.
	/// </summary>
	public void SetSelect(bool enable) {
		if (enable) {
			button.image.sprite = spriteButtonSelect;
		}
		else {
			button.image.sprite = spriteButtonNormal;
		}
	}

	public void OnClickBtn() {
		if(btnCallback != null) {
			SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
			btnCallback(btnIndex, id);
			imageTip.SetActive(false);

			// Setting the per-rune PlayerPrefs key marks the new-rune tip as seen for this id.
			string key = string.Format(TipManager.instance.KEY_TIP_RUNE_NEW, id);
			PlayerPrefs.SetInt(key, 1);
		}
		else {
			Debug.LogWarning("OnClickBtn: btnCallback is null");
		}
	}
}
