/*
 * Confirmation dialog that stores a callback: Setup must run before OnClickYes, which invokes the
 * callback and then closes the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using GameDataEditor;
using UnityEngine.Purchasing;
using JUTPack.IAP;
using System;


public class SettingsLoginUI : ZalvanoUIBase
{
    public const string PATH_ASSET = "UI/ui_settings_login";

    Action btnYesCallback;

    public void Setup(Action btnYesCallback)
    {
        this.btnYesCallback = btnYesCallback;
    }

	public void OnClickYes()
	{
		btnYesCallback();
		OnClickCloseBtn();
	}
}
