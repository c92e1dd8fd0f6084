/*
 * Drives a settings panel that shows the last cloud save time and lets a signed-in player save
 * progress to, or load it from, SeniaLoginManager. Each save, load or login request passes through
 * a CommonInfoUI confirm popup, then a reachability check, then an InterConectUI overlay. That
 * overlay is kept in interConectUI so the matching result callback can close it. Loading is
 * chained: OnLoadResult parses the downloaded JSON, enforces a 24-hour gap since the last load,
 * stamps a new load time and keeps the serialized data in loadResultMsg. OnSaveLastLoadTimeResult
 * then passes that text to SeniaPlayerData.SaveDataAndQuit only if the server stored the time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 設定選單IO
public class SettingsSaveUI : ZalvanoUIBase
{

    /// <summary>
    /// Localization keys for the last-save label and the save and load confirm popups.
    /// </summary>
    const string SETTINGSUI_NO_SAVE = "SETTINGSUI_NO_SAVE";
    const string SETTINGSUI_LAST_SAVE = "SETTINGSUI_LAST_SAVE";
    const string SETTINGSUI_SAVE_CONFIRM_TITLE = "SETTINGSUI_SAVE_CONFIRM_TITLE";
    const string SETTINGSUI_SAVE_CONFIRM = "SETTINGSUI_SAVE_CONFIRM";
    const string SETTINGSUI_LOAD_CONFIRM_TITLE = "SETTINGSUI_LOAD_CONFIRM_TITLE";
    const string SETTINGSUI_LOAD_CONFIRM = "SETTINGSUI_LOAD_CONFIRM";

    /// <summary>
    /// imageBg and textNetworkConnecting are used only by EnableBlocker.
    /// </summary>
    public Transform imageBg;
    public GameObject textNetworkConnecting;
    /// <summary>
    /// Filled by Setup, and refilled after a successful save.
    /// </summary>
    public Text textLastSaveTime;

    /// <summary>
    /// Serialized player data carried from OnLoadResult to OnSaveLastLoadTimeResult while the
    /// load-time upload runs; it is cleared when that upload fails.
    /// </summary>
    string loadResultMsg;

    /// <summary>
    /// The connecting overlay currently open. It is set in each overlay's completion callback, and
    /// each result handler closes it and nulls it. The null checks skip closing when no overlay was
    /// recorded.
    /// </summary>
    InterConectUI interConectUI;

    void Start()
    {
        // Setup runs first so the label is filled even when the login prompt opens over the panel.
        Setup();

        // 尚未登入, 顯示先登入
        if (!SeniaLoginManager.instance.IsLogined) {
             ShowNeedLoginUI();
        }
    }

    /// <summary>
    /// The connecting overlay is closed. On failure the result popup opens and the whole settings
    /// screen closes, since save and load both need a signed-in player.
    /// </summary>
    void OnLoginResult(bool isSuccess, string msg, SeniaLoginManager.ReturnCode returnCode)
    {
        if (!isSuccess) {
            UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                Debug.LogError(msg);

                var hintMsg = "";

                // User_Cancel gets its own message. Any other code uses the formatted failure
                // text, and string.Format puts the code's integer value into its {0} placeholder.
                if (returnCode == SeniaLoginManager.ReturnCode.User_Cancel) {
                    hintMsg = LocalizationManager.instance.GetString("SETTINGSUI_USER_CANCEL");
                }
                else {
                    hintMsg = LocalizationManager.instance.GetString("SETTINGSUI_LOGIN_FAILDED", formatted: true);
                }

                ui.Setup(string.Format(hintMsg, (int)returnCode));

            }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
        }

        // The overlay is closed whether login succeeded or not.
        if (interConectUI != null) {
            interConectUI.OnClickCloseBtn();
            interConectUI = null;
        }

        if (isSuccess) {
        }
        else {
            OnClickCloseBtn();
        }
    }

    void Setup()
    {
        DateTime lastTime = SeniaLoginManager.GetLastSaveTime();
        // Ticks of 0 is the default DateTime, which is read as never saved. Otherwise the label
        // text is followed by the time, which ToLocalTime converts for display, treating an
        // unmarked value as UTC.
        if (lastTime.Ticks == 0) {
            textLastSaveTime.text = LocalizationManager.instance.GetString(SETTINGSUI_NO_SAVE);
        }
        else {
            textLastSaveTime.text = LocalizationManager.instance.GetString(SETTINGSUI_LAST_SAVE, formatted: true) + lastTime.ToLocalTime();
        }
    }

    // 點擊儲存
    public void OnClickBtnSave()
    {
        // Both buttons recheck login on each click. Without a login they fall back to the same
        // prompt that Start shows.
        if (SeniaLoginManager.instance.IsLogined) {
            // 彈出是否執行確認窗
            UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                ui.Setup(LocalizationManager.instance.GetString(SETTINGSUI_SAVE_CONFIRM_TITLE), LocalizationManager.instance.GetString(SETTINGSUI_SAVE_CONFIRM), delegate () {

                    // 檢查無網路
                    if (Application.internetReachability == NetworkReachability.NotReachable) {
                        // 提示無網路 並彈回設定UI
                        UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui2) {

                            ui2.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NO_NETWORK"));

                        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
                    }
                    else {
                        // 顯示讀取
                        UIManager.instance.OpenUI<InterConectUI>(uiPrefabName: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2) {

                            // Recorded before SaveData starts so that OnSaveResult can close it.
                            interConectUI = ui2;

                            // 執行儲存數據
                            SeniaLoginManager.instance.SaveData(SeniaPlayerData.SaveToPlayerPrefs(false), OnSaveResult);

                        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
                    }

                }, delegate () {

                    Debug.Log("OnClickBtnSave: cancel");
                });

            }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
        }
        else {
            ShowNeedLoginUI();
        }
    }

    // 點擊讀取
    public void OnClickBtnLoad()
    {
        if (SeniaLoginManager.instance.IsLogined) {
            // 彈出是否執行確認窗
            UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                ui.Setup(LocalizationManager.instance.GetString(SETTINGSUI_LOAD_CONFIRM_TITLE), LocalizationManager.instance.GetString(SETTINGSUI_LOAD_CONFIRM, formatted: true), delegate() {

                    // 檢查無網路
                    if (Application.internetReachability == NetworkReachability.NotReachable) {
                        // 提示無網路 並彈回設定UI
                        UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui2) {

                            ui2.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NO_NETWORK"));

                        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
                    }
                    else {
                        // 顯示讀取
                        UIManager.instance.OpenUI<InterConectUI>(uiPrefabName: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2) {

                            interConectUI = ui2;

                            // 執行讀取數據
                            SeniaLoginManager.instance.LoadData(OnLoadResult);

                        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
                    }
                }, delegate () {

                    Debug.Log("OnClickBtnLoad: cancel");
                });

            }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
        }
        else {
            ShowNeedLoginUI();
        }
    }

    /// <summary>
    /// Confirming starts Google sign-in through Firebase behind the connecting overlay, and the
    /// outcome goes to OnLoginResult. Cancelling closes this UI.
    /// </summary>
    void ShowNeedLoginUI()
    {
        UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

            ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_NEED_LOGIN", formatted: true), null, delegate () {

                // 連線進行登入
                UIManager.instance.OpenUI<InterConectUI>(uiPrefabName: "UI/ui_inter_conect", onComplete: delegate (InterConectUI ui2) {

                    interConectUI = ui2;
                    SeniaLoginManager.instance.LoginFirebaseWithGoogle(OnLoginResult);

                }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);

            }, delegate () {

                OnClickCloseBtn();
            });

        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);
    }

    /// <summary>
    /// On success, a localized message is shown and Setup reruns so the label shows the new save
    /// time. On failure, the raw isSuccess and msg values are shown instead of localized text. The
    /// overlay closes either way.
    /// </summary>
    void OnSaveResult(bool isSuccess, string msg)
    {
        UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

            if (isSuccess) {
                ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_SAVE_SUCCESS"));
            }
            else {
                ui.Setup("OnSaveResult", string.Format("isSuccess={0}\nmsg={1}", isSuccess, msg));
            }
        }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);


        if (interConectUI != null) {
            interConectUI.OnClickCloseBtn();
            interConectUI = null;
        }

        if (isSuccess) {
            Setup();
        }
    }

    /// <summary>
    /// On success, msg carries the save JSON. On failure, a null msg means no cloud save exists,
    /// and any other text is logged as an error.
    /// </summary>
    void OnLoadResult(bool isSuccess, string msg)
    {

        if (isSuccess) {

            SeniaPlayerData data = null;
            // A parse exception is swallowed and leaves data null, so it reaches the same failure
            // popup as JSON that decodes to null.
            try {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<SeniaPlayerData>(msg);
            }
            catch {
                Debug.LogError("SaveDataAndQuit: Parse save text failed");
            }

            if (data == null) {
                UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_FAILED"));

                }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);

                if (interConectUI != null) {
                    interConectUI.OnClickCloseBtn();
                    interConectUI = null;
                }
                return;
            }

            // The stored load time is subtracted from DateTime.UtcNow, so it is treated as UTC.
            DateTime laveLoadTime = data.GetLastLoadTime();

            var deltaTime = DateTime.UtcNow - laveLoadTime;

            // 檢查24小時
            if (deltaTime.TotalHours < 24d) {

                Debug.LogError("進行雲端讀檔後24小時內無法再次讀檔: TotalHours=" + deltaTime.TotalHours);

                UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                    // Shown in local time. Adding one day matches the 24-hour check, so a load at
                    // 09:00 shows 09:00 the next day.
                    var lastLoadLocalTime = data.GetLastLoadTime().ToLocalTime();
                    var nextLoadLocalTime = lastLoadLocalTime + TimeSpan.FromDays(1d);

                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN_TITLE"),
                        LocalizationManager.instance.GetString("SETTINGSUI_LOAD_COOLDOWN", formatted: true) + nextLoadLocalTime);

                    // 取消連線視窗
                    if (interConectUI != null) {
                        interConectUI.OnClickCloseBtn();
                        interConectUI = null;
                    }

                }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);

            }
            else {

                // The new load time is written into the data before serializing. The kept data
                // therefore carries this load's time, and the same ticks are sent to the server.
                data.LastLoadTime = DateTime.UtcNow.Ticks;

                loadResultMsg = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                // Nothing is applied until the server accepts the load time, and
                // OnSaveLastLoadTimeResult finishes the step.
                SeniaLoginManager.instance.SaveLastLoadTime(data.LastLoadTime, OnSaveLastLoadTimeResult);
            }
        }
        else {

            UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                // A null msg is read as no save found rather than as an error.
                if (msg == null) {
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_NOSAVE"));
                }
                else {
                    Debug.LogError("OnLoadResult: " + msg);
                    ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_FAILED"));
                }

            }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);

            if (interConectUI != null) {
                interConectUI.OnClickCloseBtn();
                interConectUI = null;
            }
        }
    }

    /// <summary>
    /// On success, the kept data goes to SaveDataAndQuit and the overlay is not closed here. On
    /// failure, the kept data is dropped and the load is reported as failed, so the downloaded data
    /// is not passed on.
    /// </summary>
    void OnSaveLastLoadTimeResult(bool isSuccess)
    {
        if (isSuccess) {

            SeniaPlayerData.SaveDataAndQuit(loadResultMsg);
        }
        else {
            Debug.LogError("OnSaveLastLoadTimeResult: fail");

            loadResultMsg = null;

            UIManager.instance.OpenUI<CommonInfoUI>(uiPrefabName: "UI/ui_commonInfo", onComplete: delegate (CommonInfoUI ui) {

                ui.Setup(LocalizationManager.instance.GetString("SETTINGSUI_LOAD_FAILED"));

            }, effect: UIManager.TransferEffect.FADE, isEnableBlocker: false);

            if (interConectUI != null) {
                interConectUI.OnClickCloseBtn();
                interConectUI = null;
            }
        }
    }

    /// <summary>
    /// Making imageBg the last sibling draws it above its siblings, with the connecting text shown.
    /// Making it the first sibling puts it behind them and hides the text.
    /// </summary>
    void EnableBlocker(bool enable)
    {
        if (enable) {
            imageBg.SetAsLastSibling();
            textNetworkConnecting.SetActive(true);
        }
        else {
            imageBg.SetAsFirstSibling();
            textNetworkConnecting.SetActive(false);
        }
    }
}
