/*
 * Settings menu that keeps two on/off options in PlayerPrefs as 1 or 0, and opens the cloud save
 * and language windows. Start sets each toggle from its stored value before adding the listeners.
 * After that, each toggle writes its new value at once.
 */
using UnityEngine;

// 設定選單
public class SettingsUI : ZalvanoUIBase
{
    const string KEY_SETTINGS_NOTIFICATION = "senia_settings_notification";
    const string KEY_SETTINGS_MOONMOON = "senia_settings_moonmoon";

    public SettingsMoonMoonItemUI moonMoonItem;
    public SettingsRestoringItemUI restoringItem;
    public SettingsToggleSlider toggleMoonMoon;
    public SettingsToggleSlider toggleNotification;

    void Start()
    {
        // Both keys default to on, as their readers (SeniaPlayerData, BattleScene) take them.
        toggleNotification.Setup(PlayerPrefs.GetInt(KEY_SETTINGS_NOTIFICATION, 1));
        // A key that was never saved reads as 1, so both options start on.
        toggleMoonMoon.Setup(PlayerPrefs.GetInt(KEY_SETTINGS_MOONMOON, 1));

        toggleNotification.onSliderToggle.AddListener(OnToggleNotification);
        toggleMoonMoon.onSliderToggle.AddListener(OnToggleMoonMoon);
    }

    void OnToggleNotification(SettingsToggleSlider slider, bool enable)
    {
        PlayerPrefs.SetInt(KEY_SETTINGS_NOTIFICATION, enable ? 1 : 0);
    }

    void OnToggleMoonMoon(SettingsToggleSlider slider, bool enable)
    {
        // Besides saving the value, the MoonMoon change is sent through EventManager with the new
        // bool, which the notification toggle does not do.
        PlayerPrefs.SetInt(KEY_SETTINGS_MOONMOON, enable ? 1 : 0);
        EventManager.instance.SendEvent(EventManager.EventID.SettingsEnableMoonMoon, enable);
    }

    // 點擊雲端存讀檔
    public void OnClickSaveBtn()
    {
        UIManager.instance.OpenUI<SettingsSaveUI>("UI/ui_settings_save", null, UIManager.TransferEffect.FADE, false);
    }

    // 點擊語系
    public void OnClickLanguageBtn()
    {
        UIManager.instance.OpenUI<LanguageUI>("UI/ui_language", null, UIManager.TransferEffect.FADE, false);
    }
}
