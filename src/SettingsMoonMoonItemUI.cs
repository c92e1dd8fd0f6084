/*
 * On Start, shows the MoonMoon settings row as locked or unlocked based on saved player data, and
 * sends the unlock button to the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMoonMoonItemUI : MonoBehaviour
{
    public Button button;
    public GameObject toggleSlider;
    public GameObject textUnlockMoonMoon;

	private void Start()
	{
		Debug.Log("!$! SettingsMoonMoonItemUI Start ==========================");
        // When MoonMoon is owned, the unlock button is disabled and the toggle is shown; otherwise
        // the button and the unlock text appear.
        if (SeniaPlayerData.instance.MoonMoon)
        {
            button.enabled = false;
            toggleSlider.SetActive(true);
            textUnlockMoonMoon.SetActive(false);
        }
        else
        {
            button.enabled = true;
            toggleSlider.SetActive(false);
            textUnlockMoonMoon.SetActive(true);
        }

		// Logs the name of this object and of each active child transform, since
		// GetComponentsInChildren includes the object itself.
		foreach (var v in GetComponentsInChildren<Transform>())
		{ 
			Debug.Log("!$! SettingsMoonMoonItemUI Start =======" + v.name);

		}

		Debug.Log("!$! end SettingsMoonMoonItemUI Start ==========================");
	}

    public void OnClickUnlockMoonMoon()
    {
		// 關閉Settings UI
		UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
        // 商店直購
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiOpenShop);
	}
}
