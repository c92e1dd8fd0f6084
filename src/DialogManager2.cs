/*
 * Plays a scripted dialogue scene. StartDialog loads the "dialog" table, picks the row list for
 * one category, and then State_Next runs the rows one at a time. Each row's type selects a
 * command, such as loading portraits or a background, showing text, fading, changing music or
 * shaking the camera. The command's value columns give names, "x,y" positions, times or language
 * text. Every handled command ends by calling State_Next again, either at once, after a MEC wait,
 * in a LeanTween completion, in an asset-load callback, or after the player clicks past a text
 * line. Running past the last row starts EndDialog, which unloads the recorded bundles, restores
 * or stops the music, destroys this object and reports the category to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 對白系統2 (參考Tactics Ogre，以UI當作畫面顯示)
/// </summary>
public class DialogManager2 : MonoBehaviour
{
    #region 欄位
    public GameObject sprite_bg;                //純背景圖片
    public CanvasGroup image_messagebox;        //全畫面文字訊息框屬性
    public GameObject imageLogBg;               //過去的對話瀏覽框 Background Image
    public GameObject btnLog;                   //開啟過去對話按鈕
    public GameObject btnSkip;                  //跳過對話按鈕

    /// <summary>
    /// Full-screen image used by FADE_IN_OUT_BLACK and FADE_IN_OUT_WHITE; its colour is set per
    /// command and only its alpha is tweened.
    /// </summary>
    public Image blockerCenter;                 //螢幕負責遮畫面的
    public Text text_name;                      //文字訊息：名稱
    public Text text_message;                   //文字訊息：訊息
    /// <summary>
    /// StartShakeCamera moves this camera's local position every frame and sets it back to zero
    /// when the shake ends.
    /// </summary>
    public Camera cameraTachie;                 //主角色圖鏡頭(攝影機抖動用)
    public Transform cameraTachieEffect;        //角色圖的特效
    public ScrollRect scrollRectLog;            //對話捲軸
    public Transform logContent;                //對話的容器
    /// <summary>
    /// Cloned once per text row by SetupLog to build the backlog entries under logContent.
    /// </summary>
    public DialogUItem itemDialog;              //對話的元件 (Item Prefab)

    /// <summary>
    /// Holds images loaded by LOAD_SPRITE. UnloadSprite, SetSprite and MoveSpritePos search this
    /// slot before pos_0..pos_4, but the animation and speaker helpers search only pos_0..pos_4.
    /// </summary>
    public GameObject pos_sprite;               //角色 點(更前面)
    /// <summary>
    /// LOAD_TACHIE, SET_POS, FADE_IN, FADE_OUT and SET_GREY map their value0..value4 columns to
    /// pos_0..pos_4 in that order.
    /// </summary>
    public GameObject pos_0;                    //角色 點(左)
    public GameObject pos_1;                    //角色 點(左中左)
    public GameObject pos_2;                    //角色 點(中)
    public GameObject pos_3;                    //角色 點(右中)
    public GameObject pos_4;                    //角色 點(右)

    /// <summary>
    /// Shown and filled by SHOW_TEXT_CG, hidden by HIDE_TEXT_CG, and retexted without waiting by
    /// SET_TEXT_CG.
    /// </summary>
    public GameObject messageboxTypeB;          //上半部文字訊息框屬性
    public Text textNameTypeB;                  //上半部文字訊息：名稱
    public Text textMessageTypeB;               //上半部文字訊息：訊息

    /// <summary>
    /// Shown and filled by SHOW_TEXT_BLACK, hidden by HIDE_TEXT_BLACK, and retexted by
    /// SET_TEXT_BLACK.
    /// </summary>
    public GameObject messageboxTypeC;          //下半部文字訊息框屬性
    public Text textNameTypeC;                  //下半部文字訊息：名稱
    public Text textMessageTypeC;               //下半部文字訊息：訊息

    /// <summary>
    /// Set in Awake and cleared in EndDialog; while it refers to another live instance, a newly
    /// awakened one destroys itself.
    /// </summary>
    private static DialogManager2 m_instance;   //DialogManager2
    /// <summary>
    /// Assigned only inside the LoadTable callback; its dicTableData maps a category name to the
    /// ordered rows of that scene.
    /// </summary>
    private DialogTable dialogTable;            //對白表
    /// <summary>
    /// Rows are run strictly in list order; the index into this list is currentDialogCategoryStep.
    /// </summary>
    private List<DialogData> currentDialogCategory;         //目前對白類型
    /// <summary>
    /// Starts at -1 so that the pre-increment in State_Next lands on row 0. SetupLog also uses -1
    /// to decide between building the backlog and highlighting it. OnClickSkipBtn sets it to the
    /// row count to force the end.
    /// </summary>
    private int currentDialogCategoryStep;                  //目前對白步
    /// <summary>
    /// The row being run. Asset callbacks and OnTypewriterEffectEnd read it later, and EndDialog
    /// uses its category to mark the story as read.
    /// </summary>
    private DialogData currentDialogData;                   //目前對白資料
    /// <summary>
    /// Counts the five portrait slots handled by LoadImage. WaitSetSpriteAndGotoNextState advances
    /// only when it reaches 5.
    /// </summary>
    private int totalSetSpriteCount;            //目前有設定的圖片數量
    /// <summary>
    /// Music that was playing before the first SET_BGM, or null when nothing has been saved.
    /// REVERT_BGM and EndDialog play it back and clear it.
    /// </summary>
    private string tmpBgmName;                  //暫存的BGM名稱
    /// <summary>
    /// In OP mode EndDialog stops the music instead of restoring it, and OnDisable leaves the
    /// battle cameras switched off.
    /// </summary>
    private bool isOPMode;                      //是否為OP模式
    /// <summary>
    /// Category name given to StartDialog, passed unchanged to the finish callback.
    /// </summary>
    private string currentDialogCategoryCallbackName;       //目前對白類型Callback名稱
    private DialogFinish currenDialogFinishCallback;        //目前對白的結束Callback
    /// <summary>
    /// Points at the typewriter on whichever text box the latest text command used, so
    /// OnClickDialogButton can finish that box's typing.
    /// </summary>
    private SeniaTypewriterEffect zalvanoTypewriterEffect;    //逐字顯示的文字效果
    /// <summary>
    /// Objects tagged "BattleCamera" that SetBattleCamera switched off, kept so that exactly these
    /// are switched back on.
    /// </summary>
    private GameObject[] listCamera;

    private Language currentLanguage;           //目前語系

    /// <summary>
    /// Receives the category name that was passed to StartDialog.
    /// </summary>
    public delegate void DialogFinish(string dialogCategory);

    #region 欄位：對話用的變數
    /// <summary>
    /// Marks an empty value column. Every helper compares against it before parsing, so a numeric
    /// column holding "0" is also treated as empty: FadeOut("0", ...) returns 0 without starting
    /// any tween.
    /// </summary>
    public const string FIELD_NONE = "0";
    /// <summary>
    /// These strings are the values of DialogData.type that State_Next switches on; the columns
    /// each command reads are described at its case.
    /// </summary>
    public const string FIELD_LOAD_TACHIE = "LOAD_TACHIE";      //載入角色Tachie
    public const string FIELD_UNLOAD_TACHIE = "UNLOAD_TACHIE";  //卸載角色Tachie
    public const string FIELD_LOAD_SPRITE = "LOAD_SPRITE";      //載入角色
    public const string FIELD_UNLOAD_SPRITE = "UNLOAD_SPRITE";  //卸載角色
    public const string FIELD_SET_POS = "SET_POS";              //角色 - 設定位置
    public const string FIELD_SET_ORDER = "SET_ORDER";          //角色 - 設定角色相依順序
    public const string FIELD_SET_SPRITE = "SET_SPRITE";        //角色 - 設定角色
    public const string FIELD_MOVE_POS = "MOVE_POS";            //角色 - 移動位置(緩慢動畫)   
    public const string FIELD_SHOW_TEXT = "SHOW_TEXT";          //文字訊息：設定訊息 
    public const string FIELD_SHOW_TEXT_2 = "SHOW_TEXT_2";      //文字訊息：設定訊息
    public const string FIELD_FADE_OUT = "FADE_OUT";            //角色 - 淡出(緩慢動畫)  
    public const string FIELD_FADE_IN = "FADE_IN";              //角色 - 淡入(緩慢動畫)
    public const string FIELD_LOAD_BG = "LOAD_BG";              //載入背景
    public const string FIELD_FADEOUT_BG = "FADEOUT_BG";        //背景淡出
    public const string FIELD_MOVE_DIALOG_UI = "MOVE_DIALOG_UI";  //移動對話UI
    public const string FIELD_SET_ANIM = "SET_ANIM";            //角色 - 播放動畫
    public const string FIELD_WAIT_SECOND = "WAIT_SECOND";      //等待幾秒鐘
    public const string FIELD_SET_GREY = "SET_GREY";            //角色 - 灰色化
    public const string FIELD_SET_BGM = "SET_BGM";              //播放BGM
    public const string FIELD_REVERT_BGM = "REVERT_BGM";        //回復BGM
    public const string FIELD_SHAKE_CAMERA = "SHAKE_CAMERA";    //攝影機抖動
    public const string FIELD_PLAY_SOUNDFX = "PLAY_SOUNDFX";    //播放音效
    public const string FIELD_SHOW_EFFECT = "SHOW_EFFECT";      //角色特效
    public const string FIELD_SHOW_TEXT_CG = "SHOW_TEXT_CG";    //設定文字訊息CG模式 的文字
    public const string FIELD_HIDE_TEXT_CG = "HIDE_TEXT_CG";    //設定文字訊息CG模式 隱藏
    public const string FIELD_SET_TEXT_CG = "SET_TEXT_CG";      //設定文字訊息CG模式 設定
    public const string FIELD_SHOW_TEXT_BLACK = "SHOW_TEXT_BLACK";      //設定部分 上半部文字訊息框
    public const string FIELD_HIDE_TEXT_BLACK = "HIDE_TEXT_BLACK";      //設定部分 上半部文字訊息框 隱藏
    public const string FIELD_SET_TEXT_BLACK = "SET_TEXT_BLACK";        //設定部分 上半部文字訊息框 設定文字
    public const string FIELD_FADE_IN_OUT_BLACK = "FADE_IN_OUT_BLACK";
    public const string FIELD_FADE_IN_OUT_WHITE = "FADE_IN_OUT_WHITE";
    public const string FIELD_FADEOUT_DIALOG = "FADEOUT_DIALOG";
    public const string FIELD_ED_STAFF_ROLL = "ED_STAFF_ROLL";          //ED演職員名單
    #endregion

    private float mousePressDeltaTime;          //滑鼠按下中
    private bool isMousePress;                  //滑鼠Press狀態
    /// <summary>
    /// Set by OnClickDialogButton once typing is done; WaitShowText clears it on entry and polls it
    /// each frame.
    /// </summary>
    private bool isMouseClick;                  //滑鼠Click狀態
    /// <summary>
    /// True from the start of WaitShowText until the typewriter end callback fires. While it is
    /// true, a click finishes the typing instead of advancing.
    /// </summary>
    private bool isTypewriterEffect;            //是否打字中
    /// <summary>
    /// Built once per scene by SetupLog, one entry per text row that has any text in the current
    /// language.
    /// </summary>
    private List<DialogUItem> listDialogUIItem = new List<DialogUItem>();       //List
    /// <summary>
    /// Every bundle path that loaded successfully during the scene; EndDialog unloads them one per
    /// frame and then clears the list.
    /// </summary>
    private List<string> listLoadedBundlePrefabName = new List<string>();       //List
    #endregion

    #region Method
    /// <summary>
    /// OnEnable
    /// </summary>
    private void OnEnable()
    {
        //遊戲戰鬥暫時停止
        EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, false);

        //啟用戰鬥中的攝影機
        Timing.RunCoroutine(SetBattleCamera(false));
    }

    /// <summary>
    /// OnDisable
    /// </summary>
    private void OnDisable()
    {
        //遊戲戰鬥繼續
        EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, true);

        //關閉戰鬥中的攝影機
        if (!isOPMode) Timing.RunCoroutine(SetBattleCamera(true));
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        // Releases the cached prefab this manager was created from, under the same path used to
        // load it.
        ResourceManager.instance.UnloadCache("Dialog/DialogManager2");
    }

    #region 對話功能性

    /// <summary>
    /// With true, reactivates the cameras stored earlier. With false, waits two seconds, then finds
    /// and deactivates every object tagged "BattleCamera" and stores them in listCamera.
    /// </summary>
    private IEnumerator<float> SetBattleCamera(bool enableAllCamera)
    {
        if (enableAllCamera)
        {
            // Stays null if the component is disabled before the two-second search has run, so
            // there is nothing to reactivate.
            if (listCamera != null)
            {
                foreach (GameObject otherCamera in listCamera)
                {
                    otherCamera.SetActive(true);
                }
            }
        }
        else
        {
            // The search runs only after this delay, so battle cameras stay active during the
            // first two seconds of the scene.
            yield return Timing.WaitForSeconds(2f);

            // EndDialog may destroy this object during the wait; the check skips the search once
            // that has happened.
            if (!SeniaUtility.IsNullOrDestroyed(this))
            {
                // Cameras tagged after this search are not tracked and are not reactivated later.
                listCamera = GameObject.FindGameObjectsWithTag("BattleCamera");
                foreach (GameObject otherCamera in listCamera)
                {
                    otherCamera.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// When the event's first argument is true, sends the same event again with false, the value
    /// OnEnable sends when the dialogue opens.
    /// </summary>
    private void OnBattlePauseEvent(params object[] args)
    {
        bool isPause = (bool)args[0];
        if (isPause)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, false);
        }
    }

    /// <summary>
    /// Plays a sound only for "soundfx" events, using the second argument as the sound name; other
    /// event names are ignored.
    /// </summary>
    private void OnNGUIEvent(params object[] args)
    {
        if (args[0].ToString() == "soundfx")
        {
            SoundManager.instance.PlaySound(args[1].ToString());
        }
    }

    /// <summary>
    /// 開始對白
    /// </summary>
    public void StartDialog(string dialogCategory, DialogFinish dialogFinishCallback = null, bool isOPMode = false)
    {
        // Nothing is shown until the table callback below runs, so this log line can appear well
        // before playback starts.
        Debug.Log("StartDialog: dialogCategory=" + dialogCategory);

        //取得目前語系
        currentLanguage = LocalizationManager.instance.CurrentLanguage;

        // All scene state is assigned inside this callback, so the fields keep their old values
        // until the table is available.
        TableManager.instance.LoadTable("dialog", delegate (string tableName, DialogTable tableObj)
        {
            dialogTable = tableObj;
            this.currenDialogFinishCallback = dialogFinishCallback;
            this.currentDialogCategoryCallbackName = dialogCategory;
            this.isOPMode = isOPMode;

            // On a missing category, EndDialog still runs and invokes the finish callback, with
            // the category name already stored.
            if (dialogTable.dicTableData.TryGetValue(dialogCategory, out currentDialogCategory))
            {
                // Reset before SetupLog, because SetupLog builds the backlog only while the step
                // is -1.
                currentDialogCategoryStep = -1;
                // Must run before State_Next: once State_Next moves the step to 0, SetupLog would
                // only highlight entries and never create them.
                SetupLog();
                State_Next();
            }
            else
            {
                Debug.LogError("StartDialog: dialogCategory錯誤=" + dialogCategory);
                Timing.RunCoroutine(EndDialog());
            }
        });
    }

    /// <summary>
    /// 建立Log
    /// </summary>
    private void SetupLog()
    {
        // The first call, from StartDialog, builds the entries. Later calls, from OnClickLogBtn,
        // only update which entry is current.
        if (currentDialogCategoryStep == -1)
        {
            // dialogStep rises with i, so each entry's step equals its row index, counting
            // non-text rows too. For rows [LOAD_BG, SHOW_TEXT, WAIT_SECOND, SHOW_TEXT], the
            // entries get steps 1 and 3.
            int dialogStep = 0;
            for (int i = 0; i < currentDialogCategory.Count; dialogStep++, i++)
            {
                DialogData itemData = currentDialogCategory[i];
                // Only the four text commands produce entries; SET_TEXT_CG and SET_TEXT_BLACK
                // change text without one.
                if (itemData.type == FIELD_SHOW_TEXT || itemData.type == FIELD_SHOW_TEXT_2 || itemData.type == FIELD_SHOW_TEXT_CG || itemData.type == FIELD_SHOW_TEXT_BLACK)
                {
                    string value0 = GetLocalizationValue0(itemData);
                    string value1 = GetLocalizationValue1(itemData);
                    // Rows with neither a name nor a message in the current language get no entry,
                    // the same rows that State_Next skips without waiting.
                    if (string.IsNullOrEmpty(value0) && string.IsNullOrEmpty(value1))
                    {
                        continue;
                    }

                    // Each entry is created hidden and attached with worldPositionStays false, so
                    // it keeps the prefab's local layout inside logContent.
                    DialogUItem dialogUIItem = UnityEngine.Object.Instantiate(itemDialog);
                    dialogUIItem.Setup(itemData, dialogStep);
                    dialogUIItem.gameObject.SetActive(false);
                    dialogUIItem.transform.SetParent(logContent, false);
                    listDialogUIItem.Add(dialogUIItem);
                }
            }
        }
        else
        {
            // Entries for earlier rows are marked not current and the entry whose step equals the
            // current row is marked current; entries for later rows are left unchanged.
            for (int i = 0; i < listDialogUIItem.Count; i++)
            {
                DialogUItem dialogUIItem = listDialogUIItem[i];
                if (dialogUIItem.dialogStep < currentDialogCategoryStep)
                {
                    dialogUIItem.SetCurrentDialog(false);
                }
                else if (dialogUIItem.dialogStep == currentDialogCategoryStep)
                { 
                    dialogUIItem.SetCurrentDialog(true);
                }
            }
            // In a Unity ScrollRect a vertical normalized position of 0 is the bottom end of the
            // content.
            scrollRectLog.verticalNormalizedPosition = 0;   //移到容器最上面
        }
    }

    /// <summary>
    /// 結束對白
    /// </summary>
    private IEnumerator<float> EndDialog()
    {
        // Bundles are unloaded one per frame, so ending a scene with many loaded assets takes that
        // many frames before the music and callback steps run.
        for (int i = 0; i < listLoadedBundlePrefabName.Count; i++)
        {
            ResourceManager.instance.UnloadCache(listLoadedBundlePrefabName[i]);
            yield return Timing.WaitForOneFrame;
        }
        listLoadedBundlePrefabName.Clear();

        //劇情的ID
        if (currentDialogData != null)
        {
            // Stays null only if no row was ever reached, for example when the category was not
            // found, so no story ID is recorded then.
            SeniaPlayerData.instance.AddListReadedStoryID(currentDialogData.category);
        }

        //對白結束時 播放戰鬥的BGM (遊戲中)
        if (isOPMode)
        {
            // OP mode fades the music out over one second and does not restore the saved track.
            SoundManager.instance.StopBgm(1f);
        }
        else        
        {
            // Restores the music saved by the first SET_BGM, or passes null when no SET_BGM ran or
            // REVERT_BGM already cleared it.
            SoundManager.instance.PlayBgm(tmpBgmName, 1f, true);
            tmpBgmName = null;
        }

        //卸載對話管理員
        m_instance = null;
        // Destroy takes effect at the end of the frame, so the callback on the next line still
        // runs on this object; OnDisable and OnDestroy follow afterwards.
        Destroy(gameObject);

        //callback dialog category is done.
        if (currenDialogFinishCallback != null) currenDialogFinishCallback.Invoke(currentDialogCategoryCallbackName);
    }

    /// <summary>
    /// 轉換為下一個狀態
    /// </summary>
    private void State_Next()
    {
        // Pre-increment: from -1 the first call runs row 0. After OnClickSkipBtn sets the step to
        // the row count, the next call goes past the end.
        currentDialogCategoryStep++;

        //如果超出則結束
        if (currentDialogCategoryStep >= currentDialogCategory.Count)
        {
            Debug.Log("State_Next: dialog category play complete");
            // Reached when the last row has advanced, or after a skip, or at once for an empty
            // category.
            Timing.RunCoroutine(EndDialog());
            return;
        }

        //現在資料
        currentDialogData = currentDialogCategory[currentDialogCategoryStep];
        // Logs the row id and type before the command runs.
        Debug.LogFormat("currentDialogData: id={0}, type={1}", currentDialogData.id, currentDialogData.type);

        // Shared by LOAD_BG and FADEOUT_BG; the load callback writes this captured local after the
        // switch has returned.
        float fadeTime = 0;
        // When a case calls State_Next directly, the call recurses, so a run of instant commands
        // such as SET_POS, SET_GREY and PLAY_SOUNDFX is handled in one frame until a command that
        // waits.
        switch (currentDialogData.type)
        {
            #region FIELD_LOAD_TACHIE
            // value0..value4 name the portrait prefab for each slot, or "0" to leave that slot
            // alone. The counter is reset before the five loads, because a "0" slot counts itself
            // at once.
            case FIELD_LOAD_TACHIE:
                {
                    totalSetSpriteCount = 0;
                    LoadImage(currentDialogData.value0, pos_0);
                    LoadImage(currentDialogData.value1, pos_1);
                    LoadImage(currentDialogData.value2, pos_2);
                    LoadImage(currentDialogData.value3, pos_3);
                    LoadImage(currentDialogData.value4, pos_4);
                    // Advances only after all five slots have counted themselves, including slots
                    // whose loads finish in later frames.
                    Timing.RunCoroutine(WaitSetSpriteAndGotoNextState());
                }
                break;
            #endregion

            #region FIELD_UNLOAD_TACHIE
            // value0 is the object name; it is removed from the first of pos_sprite and
            // pos_0..pos_4 that holds it, with no fade.
            case FIELD_UNLOAD_TACHIE:
                {
                    UnloadSprite(currentDialogData.value0);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_LOAD_SPRITE
            // value0 is the prefab under Dialog/ and the name of the new child, value1 is an "x,y"
            // position for pos_sprite, and value2 is the fade-in time or "0" to show the image at
            // once.
            case FIELD_LOAD_SPRITE:
                {
                    //載入Load_Sprite
                    if (pos_sprite.transform.childCount >= 2)
                    {
                        // With two children already present, the oldest one is destroyed first,
                        // which keeps pos_sprite at two images including the one about to load.
                        Destroy(pos_sprite.transform.GetChild(0).gameObject);
                    }

                    string spriteBundlePrefabName = "Dialog/" + currentDialogData.value0;
                    // The rest of the command runs in the load callback, and advancing is
                    // scheduled only from there.
                    ResourceManager.instance.LoadGameObject<Image>(spriteBundlePrefabName, delegate (Image comp)
                    {
                        listLoadedBundlePrefabName.Add(spriteBundlePrefabName);

                        // Named after value0 so that UNLOAD_SPRITE, SET_SPRITE and MOVE_POS can
                        // find it with Transform.Find.
                        comp.gameObject.name = currentDialogData.value0;
                        comp.transform.SetParent(pos_sprite.transform, false);
                        // SetPos moves the pos_sprite slot itself, so every image already in that
                        // slot moves with the new one.
                        SetPos(currentDialogData.value1, pos_sprite);

                        //是否淡入 (兩個位置固定是關鍵幀)
                        float fadeInTime = 0;
                        // With value2 "0", the image keeps its prefab alpha and fadeInTime stays
                        // 0, so the next row starts after a zero-second wait.
                        if (currentDialogData.value2 != FIELD_NONE)
                        {
                            //透明化
                            Color color = comp.GetComponent<Image>().color;
                            // Alpha is cleared before FadeInImage tweens it back to 1 over the
                            // parsed time.
                            comp.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0);
                            fadeInTime = FadeInImage(currentDialogData.value2, comp.gameObject);
                        }

                        Timing.RunCoroutine(WaitSecAndGotoNextState(fadeInTime));
                    });
                }
                break;
            #endregion

            #region FIELD_UNLOAD_SPRITE
            // value0 is the image name under pos_sprite and value1 is its fade-out time; the
            // coroutine fades the image, removes it and then advances.
            case FIELD_UNLOAD_SPRITE:
                {
                    Timing.RunCoroutine(StartUnloadSprite(currentDialogData.value0, currentDialogData.value1));
                }
                break;
            #endregion

            #region FIELD_SET_POS
            // Each column is an "x,y" local position for its slot, or "0" to leave that slot where
            // it is.
            case FIELD_SET_POS:
                {
                    SetPos(currentDialogData.value0, pos_0);
                    SetPos(currentDialogData.value1, pos_1);
                    SetPos(currentDialogData.value2, pos_2);
                    SetPos(currentDialogData.value3, pos_3);
                    SetPos(currentDialogData.value4, pos_4);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SET_ORDER
            case FIELD_SET_ORDER:
                {
                    Debug.LogError("SET_ORDER功能無作用");
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SET_SPRITE
            // value0 names the object; value1 is a position, value2 an "r,g,b,a" colour and value3
            // a starting sorting order, each "0" to skip. They apply to the first slot that holds
            // the name.
            case FIELD_SET_SPRITE:
                {
                    //設定Sprite
                    SetSprite(currentDialogData.value0, currentDialogData.value1, currentDialogData.value2, currentDialogData.value3);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_MOVE_POS
            // value2 is the move time in seconds, and the next row waits the same time. For
            // example "1.5" moves the slot holding value0 to the "x,y" in value1 over 1.5 s and
            // advances after 1.5 s.
            case FIELD_MOVE_POS:
                {
                    float timeVlaue = float.Parse(currentDialogData.value2, CultureInfo.InvariantCulture);
                    MoveSpritePos(currentDialogData.value0, currentDialogData.value1, timeVlaue);
                    Timing.RunCoroutine(WaitSecAndGotoNextState(timeVlaue));
                }
                break;
            #endregion

            #region FIELD_SHOW_TEXT
            // The name comes from the value0 language column and the message from the value1
            // column; value2 names the speaking portrait.
            case FIELD_SHOW_TEXT:
                {
                    text_name.text = GetLocalizationValue0(currentDialogData);
                    text_message.text = GetLocalizationValue1(currentDialogData);

                    // A row with no name and no message in the current language is skipped at
                    // once, without showing anything or waiting for a click.
                    if (string.IsNullOrEmpty(text_name.text) && string.IsNullOrEmpty(text_message.text))
                    {
                        State_Next();
                    }
                    else
                    {
                        // value3 holds one or two comma-separated animation states for the
                        // speaker; any third state is ignored. value5 is one more state, and "0"
                        // entries are ignored by SetAnim.
                        string[] strPosSprite = currentDialogData.value3.Split(',');
                        ShowTextAnim(strPosSprite[0], currentDialogData.value2);
                        ShowTextAnim(currentDialogData.value5, currentDialogData.value2);
                        if (strPosSprite.Length == 2) ShowTextAnim(strPosSprite[1], currentDialogData.value2);
                        // Other slots are greyed to 0.75 and the speaker's slot set to 1, with a
                        // tweened colour change.
                        ShowTextSetGrey(currentDialogData.value2);
                        // Moves the speaker's slot to the end of its sibling list so it is drawn
                        // over the other portraits.
                        SetSpeakingOrder(currentDialogData.value2);
                        zalvanoTypewriterEffect = text_message.GetComponent<SeniaTypewriterEffect>();
                        // OnTypewriterEffectEnd plays value4 on the speaker when the typing
                        // finishes or a click completes it.
                        zalvanoTypewriterEffect.StartEffect(OnTypewriterEffectEnd);
                        // The next row starts only after typing has ended and a further click
                        // arrives.
                        Timing.RunCoroutine(WaitShowText());
                    }
                }
                break;
            #endregion

            #region FIELD_SHOW_TEXT_2
            // Identical to SHOW_TEXT except that greying is applied without a colour tween.
            case FIELD_SHOW_TEXT_2:
                {
                    text_name.text = GetLocalizationValue0(currentDialogData);
                    text_message.text = GetLocalizationValue1(currentDialogData);

                    if (string.IsNullOrEmpty(text_name.text) && string.IsNullOrEmpty(text_message.text))
                    {
                        State_Next();
                    }
                    else
                    {
                        string[] strPosSprite = currentDialogData.value3.Split(',');
                        ShowTextAnim(strPosSprite[0], currentDialogData.value2);
                        ShowTextAnim(currentDialogData.value5, currentDialogData.value2);
                        if (strPosSprite.Length == 2) ShowTextAnim(strPosSprite[1], currentDialogData.value2);
                        ShowTextSetGrey(currentDialogData.value2, false);
                        SetSpeakingOrder(currentDialogData.value2);
                        zalvanoTypewriterEffect = text_message.GetComponent<SeniaTypewriterEffect>();
                        zalvanoTypewriterEffect.StartEffect(OnTypewriterEffectEnd);
                        Timing.RunCoroutine(WaitShowText());
                    }
                }
                break;
            #endregion

            #region FIELD_FADE_OUT
            // value0..value4 are fade-out times per slot; the next row waits for the longest. For
            // "0.5", "0", "1", "0", "0" the waits are 0.5, 0, 1, 0, 0, so it waits 1 s.
            case FIELD_FADE_OUT:
                {
                    float posTime0 = 0;
                    float posTime1 = 0;
                    float posTime2 = 0;
                    float posTime3 = 0;
                    float posTime4 = 0;

                    float realTime = 0;
                    posTime0 = FadeOut(currentDialogData.value0, pos_0);
                    posTime1 = FadeOut(currentDialogData.value1, pos_1);
                    posTime2 = FadeOut(currentDialogData.value2, pos_2);
                    posTime3 = FadeOut(currentDialogData.value3, pos_3);
                    posTime4 = FadeOut(currentDialogData.value4, pos_4);

                    realTime = posTime0 > realTime ? posTime0 : realTime;
                    realTime = posTime1 > realTime ? posTime1 : realTime;
                    realTime = posTime2 > realTime ? posTime2 : realTime;
                    realTime = posTime3 > realTime ? posTime3 : realTime;
                    realTime = posTime4 > realTime ? posTime4 : realTime;

                    Timing.RunCoroutine(WaitSecAndGotoNextState(realTime));
                }
                break;
            #endregion

            #region FIELD_FADE_IN
            // Each column is "time" or "time,stateA,stateB", which also sets two animation states
            // on that slot; the next row waits for the longest time.
            case FIELD_FADE_IN:
                {
                    float posTime0 = 0;
                    float posTime1 = 0;
                    float posTime2 = 0;
                    float posTime3 = 0;
                    float posTime4 = 0;

                    float realTime = 0;
                    posTime0 = FadeIn(currentDialogData.value0, pos_0);
                    posTime1 = FadeIn(currentDialogData.value1, pos_1);
                    posTime2 = FadeIn(currentDialogData.value2, pos_2);
                    posTime3 = FadeIn(currentDialogData.value3, pos_3);
                    posTime4 = FadeIn(currentDialogData.value4, pos_4);

                    realTime = posTime0 > realTime ? posTime0 : realTime;
                    realTime = posTime1 > realTime ? posTime1 : realTime;
                    realTime = posTime2 > realTime ? posTime2 : realTime;
                    realTime = posTime3 > realTime ? posTime3 : realTime;
                    realTime = posTime4 > realTime ? posTime4 : realTime;

                    Timing.RunCoroutine(WaitSecAndGotoNextState(realTime));
                }
                break;
            #endregion

            #region FIELD_LOAD_BG
            // value0 names the background and value1 gives the fade-in time in seconds; "0" or a
            // negative time shows it without a fade.
            case FIELD_LOAD_BG:
                {
                    //取得場景背景UI
                    DynamicBackground dynaBg = sprite_bg.GetComponentInChildren<DynamicBackground>();
                    //如果是目前已存在的，動畫效果改為淡入淡出
                    if (dynaBg != null && dynaBg.gameObject.name == currentDialogData.value0)
                    {
                        // The existing background is reused: its DynamicBackground component is
                        // disabled and it is moved last among sprite_bg's children so it is drawn
                        // over the others. Only the first DynamicBackground found under sprite_bg
                        // is compared by name.
                        dynaBg.enabled = false;
                        dynaBg.transform.SetAsLastSibling();
                        // Only Images inside the reused background are faded from alpha 0 to 1.
                        fadeTime = float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture);
                        if (fadeTime > 0)
                        {
                            foreach (RectTransform rectTF in dynaBg.GetComponentsInChildren<RectTransform>())
                            {
                                Image img = rectTF.GetComponent<Image>();
                                if (img != null)
                                {
                                    Color color = img.color;
                                    img.color = new Color(color.r, color.g, color.b, 0);
                                    LeanTween.alpha(rectTF, 1, fadeTime);
                                }
                            }
                        }

                        // The next row waits for the fade time, or starts after a zero wait when
                        // there is no fade.
                        Timing.RunCoroutine(WaitSecAndGotoNextState(fadeTime));
                    }
                    else
                    {
                        //實際載入新背景
                        string bgBundlePrefabName = "BattleBG/" + currentDialogData.value0;
                        // Anything not already present is loaded from the BattleBG/ bundle path
                        // and added to sprite_bg beside any earlier backgrounds, which stay in
                        // place.
                        ResourceManager.instance.LoadGameObject<Transform>(bgBundlePrefabName, delegate (Transform comp)
                        {
                            listLoadedBundlePrefabName.Add(bgBundlePrefabName);

                            comp.transform.SetParent(sprite_bg.transform, false);
                            comp.gameObject.name = currentDialogData.value0;
                            // The whole new hierarchy is put on sprite_bg's layer.
                            SeniaUtility.SetAllGameObjectLayer(comp.gameObject, sprite_bg.layer);

                            // Restacks the z of every Image under sprite_bg, old backgrounds
                            // included, each time a new one is added.
                            SetBackgroundZAxis(sprite_bg);

                            // Parsed inside the callback; a positive value fades each Image in the
                            // new background from 0 to 1.
                            fadeTime = float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture);
                            if (fadeTime > 0)
                            {
                                foreach (RectTransform rectTF in comp.GetComponentsInChildren<RectTransform>())
                                {
                                    Image img = rectTF.GetComponent<Image>();
                                    if (img != null)
                                    {
                                        Color color = img.color;
                                        img.color = new Color(color.r, color.g, color.b, 0);
                                        LeanTween.alpha(rectTF, 1, fadeTime);
                                    }
                                }
                            }

                            Timing.RunCoroutine(WaitSecAndGotoNextState(fadeTime));
                        });
                    }
                }
                break;
            #endregion

            #region FIELD_FADEOUT_BG
            // value0 is the fade-out time. A positive time tweens every Image under sprite_bg to
            // alpha 0; otherwise each Image is set at once to white at alpha 0.
            case FIELD_FADEOUT_BG:
                {
                    fadeTime = float.Parse(currentDialogData.value0, CultureInfo.InvariantCulture);
                    if (fadeTime > 0)
                    {
                        foreach (Image bg in sprite_bg.GetComponentsInChildren<Image>())
                        {
                            LeanTween.alpha(bg.GetComponent<RectTransform>(), 0, fadeTime);
                        }
                    }
                    else
                    {
                        foreach (Image bg in sprite_bg.GetComponentsInChildren<Image>())
                        {
                            // The RGB is set to white as well as alpha 0, so a later fade-in
                            // brings the Image back untinted.
                            bg.color = new Color(1, 1, 1, 0);
                        }
                    }

                    Timing.RunCoroutine(WaitSecAndGotoNextState(fadeTime));
                }
                break;
            #endregion

            #region FIELD_MOVE_DIALOG_UI
            // value0 is an "x,y" target for the message box and value1 a time. -1 fades the box in
            // and -2 fades it out, each over 0.3 s, and they advance when the fade completes. Any
            // other value, such as "0.5", moves the box over that time and waits that long.
            // MovePos is called with value1 in every case.
            case FIELD_MOVE_DIALOG_UI:
                {
                    float timeValue = float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture);
                    MovePos(currentDialogData.value0, timeValue, image_messagebox.gameObject);
                    if (timeValue == -1)
                    {
                        //顯示動畫
                        image_messagebox.alpha = 0;
                        // State_Next runs from the LeanTween completion callback, not from a MEC
                        // coroutine.
                        LeanTween.alphaCanvas(image_messagebox, 1, 0.3f).setOnComplete(State_Next);
                    }
                    else if (timeValue == -2)
                    {
                        //隱藏動畫
                        image_messagebox.alpha = 1;
                        LeanTween.alphaCanvas(image_messagebox, 0, 0.3f).setOnComplete(State_Next);
                    }
                    else
                    {
                        image_messagebox.alpha = 1;
                        Timing.RunCoroutine(WaitSecAndGotoNextState(timeValue));
                    }
                }
                break;
            #endregion

            #region FIELD_SET_ANIM
            // value0 names the portrait in pos_0..pos_4; value1 and value2 are comma-separated
            // animation states for it. The next row follows after a fixed 0.35 s.
            case FIELD_SET_ANIM:
                {
                    //value0是正在講話中
                    SetAnim(currentDialogData.value0, currentDialogData.value1, currentDialogData.value2);
                    Timing.RunCoroutine(WaitSecAndGotoNextState(0.35f));
                }
                break;
            #endregion

            #region FIELD_WAIT_SECOND
            case FIELD_WAIT_SECOND:
                {
                    // value0 is the pause in seconds, parsed with invariant culture so "1.5"
                    // always uses a dot.
                    Timing.RunCoroutine(WaitSecAndGotoNextState(float.Parse(currentDialogData.value0, CultureInfo.InvariantCulture)));
                }
                break;
            #endregion

            #region FIELD_SET_GREY
            // Each column is a grey level for its slot, such as "0.75", or "0" to skip; it is
            // applied without a colour tween.
            case FIELD_SET_GREY:
                {
                    //角色：灰色化
                    SetGrey(currentDialogData.value0, pos_0, false);
                    SetGrey(currentDialogData.value1, pos_1, false);
                    SetGrey(currentDialogData.value2, pos_2, false);
                    SetGrey(currentDialogData.value3, pos_3, false);
                    SetGrey(currentDialogData.value4, pos_4, false);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SET_BGM
            case FIELD_SET_BGM:
                {
                    //播放對白BGM
                    if (tmpBgmName == null)
                    {
                        // Saved only while nothing is stored, so after several SET_BGM rows the
                        // saved track is still the one from before the first of them.
                        tmpBgmName = SoundManager.instance.CurrentPlayingBGM;
                    }
                    // value0 is the track and value1 the fade time in seconds.
                    SoundManager.instance.PlayBgm(currentDialogData.value0, float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture), true);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_REVERT_BGM
            // value0 is the fade time. tmpBgmName is cleared afterwards, so the next SET_BGM saves
            // the track then playing.
            case FIELD_REVERT_BGM:
                {
                    //播放對白BGM
                    SoundManager.instance.PlayBgm(tmpBgmName, float.Parse(currentDialogData.value0, CultureInfo.InvariantCulture), true);
                    tmpBgmName = null;
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SHAKE_CAMERA
            // value0 is the shake radius and value1 the duration in seconds; the next row starts
            // after the same duration while the shake runs in parallel.
            case FIELD_SHAKE_CAMERA:
                {
                    Timing.RunCoroutine(StartShakeCamera(float.Parse(currentDialogData.value0, CultureInfo.InvariantCulture), float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)));
                    Timing.RunCoroutine(WaitSecAndGotoNextState(float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)));
                }
                break;
            #endregion

            #region FIELD_PLAY_SOUNDFX
            // value0 is the sound name; the command advances without waiting for the sound to
            // finish.
            case FIELD_PLAY_SOUNDFX:
                {
                    //播放SoundFX
                    SoundManager.instance.PlaySound(currentDialogData.value0);
                    State_Next();
                }
                break;
            #endregion  

            #region FIELD_SHOW_EFFECT
            // value0 is the prefab under Dialog/. value1 is an "x,y,z" local position under
            // cameraTachieEffect. The command advances only from the load callback.
            case FIELD_SHOW_EFFECT:
                {
                    string effectBundlePrefabName = "Dialog/" + currentDialogData.value0;
                    ResourceManager.instance.LoadGameObject<Transform>(effectBundlePrefabName, delegate (Transform trans)
                    {
                        listLoadedBundlePrefabName.Add(effectBundlePrefabName);

                        trans.SetParent(cameraTachieEffect, false);

                        string[] posValues = currentDialogData.value1.Split(',');
                        trans.localPosition = new Vector3(float.Parse(posValues[0], CultureInfo.InvariantCulture), float.Parse(posValues[1], CultureInfo.InvariantCulture), float.Parse(posValues[2], CultureInfo.InvariantCulture));
                        State_Next();
                    });
                }
                break;
            #endregion

            #region FIELD_SHOW_TEXT_CG
            // The typewriter here ends through OnFinishTypewritingEffect, so no value4 animation
            // is played.
            case FIELD_SHOW_TEXT_CG:
                {
                    CanvasGroup cg = messageboxTypeB.GetComponent<CanvasGroup>();

                    // A fade-in of 0.3 s starts only when the box is not fully opaque; any running
                    // tween on the box is cancelled first.
                    if (cg.alpha != 1)
                    {
                        LeanTween.cancel(messageboxTypeB, true);
                        cg.alpha = 0;
                        LeanTween.alphaCanvas(cg, 1, 0.3f);
                    }

                    // Activated after the tween has started, so the box appears at alpha 0 and
                    // fades up.
                    messageboxTypeB.SetActive(true);

                    textNameTypeB.text = GetLocalizationValue0(currentDialogData);
                    textMessageTypeB.text = GetLocalizationValue1(currentDialogData);

                    // With neither text present in the current language, the box stays shown and
                    // the next row runs at once.
                    if (string.IsNullOrEmpty(textNameTypeB.text) && string.IsNullOrEmpty(textMessageTypeB.text))
                    {
                        State_Next();
                    }
                    else
                    {
                        zalvanoTypewriterEffect = textMessageTypeB.GetComponent<SeniaTypewriterEffect>();
                        zalvanoTypewriterEffect.StartEffect(OnFinishTypewritingEffect);
                        Timing.RunCoroutine(WaitShowText());
                    }
                }
                break;
            #endregion

            #region FIELD_HIDE_TEXT_CG
            // Only deactivates the box; its alpha is left as it was, so after a completed fade a
            // later SHOW_TEXT_CG finds alpha 1 and shows the box without fading.
            case FIELD_HIDE_TEXT_CG:
                {
                    messageboxTypeB.SetActive(false);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SET_TEXT_CG
            // Replaces the texts directly, with no typing effect and no click wait.
            case FIELD_SET_TEXT_CG:
                {
                    textNameTypeB.text = GetLocalizationValue0(currentDialogData);
                    textMessageTypeB.text = GetLocalizationValue1(currentDialogData);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SHOW_TEXT_BLACK
            // Unlike SHOW_TEXT_CG, there is no check for empty text; the row waits for the typing
            // and a click even with both texts empty.
            case FIELD_SHOW_TEXT_BLACK:
                {
                    CanvasGroup cg = messageboxTypeC.GetComponent<CanvasGroup>();
                    if (cg.alpha != 1)
                    {
                        LeanTween.cancel(messageboxTypeC, true);
                        cg.alpha = 0;
                        LeanTween.alphaCanvas(cg, 1, 0.3f);
                    }

                    messageboxTypeC.SetActive(true);

                    textNameTypeC.text = GetLocalizationValue0(currentDialogData);
                    textMessageTypeC.text = GetLocalizationValue1(currentDialogData);

                    zalvanoTypewriterEffect = textMessageTypeC.GetComponent<SeniaTypewriterEffect>();
                    zalvanoTypewriterEffect.StartEffect(OnFinishTypewritingEffect);
                    Timing.RunCoroutine(WaitShowText());
                }
                break;
            #endregion

            #region FIELD_HIDE_TEXT_BLACK
            // Only deactivates the box; its alpha is left unchanged.
            case FIELD_HIDE_TEXT_BLACK:
                {
                    messageboxTypeC.SetActive(false);
                    State_Next();
                }
                break;
            #endregion

            #region FIELD_SET_TEXT_BLACK
            case FIELD_SET_TEXT_BLACK:
                {
                    textNameTypeC.text = GetLocalizationValue0(currentDialogData);
                    textMessageTypeC.text = GetLocalizationValue1(currentDialogData);
                    State_Next();
                }
                break;
            #endregion  

            #region FIELD_FADE_IN_OUT_BLACK
            // value0 must parse as a bool and value1 is the time. "true" fades black in from clear
            // and leaves the blocker covering the screen. "false" fades from opaque black to clear
            // and then hides the blocker.
            case FIELD_FADE_IN_OUT_BLACK:
                {
                    blockerCenter.gameObject.SetActive(true);

                    if (bool.Parse(currentDialogData.value0))
                    {
                        blockerCenter.color = new Color(0, 0, 0, 0);

                        LeanTween.alpha(blockerCenter.rectTransform, 1, float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)).setOnComplete(OnCompleteAlpha_0);
                    }
                    else
                    {
                        blockerCenter.color = new Color(0, 0, 0, 1);

                        LeanTween.alpha(blockerCenter.rectTransform, 0, float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)).setOnComplete(OnCompleteAlpha_1);
                    }
                }
                break;
            #endregion

            #region FIELD_FADE_IN_OUT_WHITE
            // Same as FADE_IN_OUT_BLACK but with a white screen: "true" fades white in and "false"
            // fades it out and hides the blocker.
            case FIELD_FADE_IN_OUT_WHITE:
                {
                    blockerCenter.gameObject.SetActive(true);

                    if (bool.Parse(currentDialogData.value0))
                    {
                        blockerCenter.color = new Color(1, 1, 1, 0);

                        LeanTween.alpha(blockerCenter.rectTransform, 1, float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)).setOnComplete(OnCompleteAlpha_0);
                    }
                    else
                    {
                        blockerCenter.color = new Color(1, 1, 1, 1);

                        LeanTween.alpha(blockerCenter.rectTransform, 0, float.Parse(currentDialogData.value1, CultureInfo.InvariantCulture)).setOnComplete(OnCompleteAlpha_1);
                    }
                }
                break;
            #endregion

            #region FIELD_FADEOUT_DIALOG
            // Destroys every Image found by GetComponentsInChildren on pos_sprite, then fades this
            // object's own CanvasGroup to 0 over value0 seconds before advancing.
            case FIELD_FADEOUT_DIALOG:
                {
                    //角色刪除
                    foreach (var img in pos_sprite.GetComponentsInChildren<Image>())
                    {
                        Destroy(img.gameObject);
                    }

                    LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0, float.Parse(currentDialogData.value0, CultureInfo.InvariantCulture)).setOnComplete(OnCompleteFadeoutDialog);
                }
                break;
            #endregion

            #region FIELD_ED_STAFF_ROLL
            // The row advances only after the opened UI's RollingTime has elapsed from the point
            // its Setup returns.
            case FIELD_ED_STAFF_ROLL:
                {
                    UIManager.instance.OpenUI("UI/ui_ed_staff_roll", delegate (EdStaffRollUI ui)
                    {
                        ui.Setup();
                        Timing.RunCoroutine(WaitSecAndGotoNextState(ui.RollingTime));
                    }, UIManager.TransferEffect.FADE);
                }
                break;
            #endregion

            // Unknown types are logged with the type string.
            default:
                {
                    Debug.LogError("State_Next: data.type error=" + currentDialogData.type);
                }
                break;
        }
    }

    /// <summary>
    /// SetBackgroundZAxis
    /// </summary>
    /// <param name="spriteBg"></param>
    private void SetBackgroundZAxis(GameObject spriteBg)
    {
        // Gives each Image a z of count minus index. With three Images in hierarchy order the z
        // values are 3, 2 and 1, so earlier Images get larger z. x and y are kept.
        Image[] imgs = spriteBg.GetComponentsInChildren<Image>();
        int imgLength = imgs.Length;
        for (int i = 0; i < imgLength; i++)
        {
            var pos = imgs[i].transform.localPosition;
            imgs[i].transform.localPosition = new Vector3(pos.x, pos.y, imgLength - i);
        }
    }

    /// <summary>
    /// OnCompleteFadeoutDialog
    /// </summary>
    private void OnCompleteFadeoutDialog()
    {
        // Runs when the FADEOUT_DIALOG alpha tween completes.
        State_Next();
    }

    /// <summary>
    /// OnFinishTypewritingEffect
    /// </summary>
    private void OnFinishTypewritingEffect()
    {
        // Ends typing for the CG and black boxes without playing a follow-up animation.
        isTypewriterEffect = false;
    }

    /// <summary>
    /// 淡入淡出完成
    /// </summary>
    private void OnCompleteAlpha_0()
    {
        // Leaves the blocker active and fully covering, so a later "false" fade can start from it.
        State_Next();
    }

    /// <summary>
    /// 淡入淡出完成
    /// </summary>
    private void OnCompleteAlpha_1()
    {
        // Hides the blocker once it is transparent, so it no longer covers the screen.
        blockerCenter.gameObject.SetActive(false);
        State_Next();
    }

    /// <summary>
    /// 攝影機抖動
    /// </summary>
    private IEnumerator<float> StartShakeCamera(float shakeAmount, float shakeTime)
    {
        // Each frame the camera is moved to a random point within a circle of radius shakeAmount.
        // A 2D offset assigned to localPosition has z 0.
        Vector2 rndPt;
        while (shakeTime > 0)
        {
            rndPt = UnityEngine.Random.insideUnitCircle * shakeAmount;
            cameraTachie.transform.localPosition = rndPt;
            // Counts down by frame time, so a 0.5 s shake lasts about as many frames as fit in 0.5
            // s; a time of 0 or less never moves the camera.
            shakeTime -= Time.deltaTime;
            yield return Timing.WaitForOneFrame;
        }
        // Restores the camera to its local origin after the last frame.
        cameraTachie.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 載入影像
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="posValue"></param>
    private void LoadImage(string spriteName, GameObject pos)
    {
        // A name other than "0" replaces the slot's current portrait; "0" leaves the slot
        // unchanged but still counts toward the five.
        if (spriteName != FIELD_NONE)
        {
            CharacterTachieController tachie = pos.GetComponentInChildren<CharacterTachieController>();
            if (tachie != null)
            {
                // Only the first CharacterTachieController under the slot is removed before the
                // new one is added.
                Destroy(tachie.gameObject);
            }

            //載入Sprite
            string imageBundlePrefabName = "Tachie/" + spriteName;
            // Loaded from the Tachie/ bundle path and instantiated as a clone.
            ResourceManager.instance.Load(imageBundlePrefabName, delegate (UnityEngine.Object objBG)
            {
                listLoadedBundlePrefabName.Add(imageBundlePrefabName);

                GameObject imgBg = UnityEngine.Object.Instantiate(objBG) as GameObject;
                imgBg.name = spriteName;
                imgBg.transform.SetParent(pos.transform, false);
                // Only the root of the clone takes the slot's layer; its children keep their own.
                imgBg.layer = pos.layer;
                // Counts the slot as done only once its clone is in place.
                totalSetSpriteCount += 1;
            });
        }
        else
        {
            totalSetSpriteCount += 1;
        }
    }

    /// <summary>
    /// 等待設定儲存完成和進入下一個狀態
    /// </summary>
    private IEnumerator<float> WaitSetSpriteAndGotoNextState()
    {
        // Polls once per frame until all five slots have counted themselves.
        while (totalSetSpriteCount < 5)
        {
            yield return Timing.WaitForOneFrame;
        }
        State_Next();
    }

    /// <summary>
    /// 開始Sprite卸載
    /// </summary>
    private IEnumerator<float> StartUnloadSprite(string spriteName, string fadeTime)
    {
        // The fade target is looked up only under pos_sprite. UnloadSprite then searches
        // pos_sprite and all five slots.
        float fadeOutTime = FadeOutImage(fadeTime, pos_sprite.transform.Find(spriteName).gameObject);
        yield return Timing.WaitForSeconds(fadeOutTime);
        UnloadSprite(spriteName);
        State_Next();
    }

    /// <summary>
    /// UnloadSprite
    /// </summary>
    /// <param name="spriteName"></param>
    private void UnloadSprite(string spriteName)
    {
        // Transform.Find with a plain name checks only direct children. The first match found in
        // pos_sprite, pos_0..pos_4 order is destroyed, and later matches are kept.
        Transform trans = pos_sprite.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }

        trans = pos_0.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }

        trans = pos_1.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }

        trans = pos_2.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }

        trans = pos_3.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }

        trans = pos_4.transform.Find(spriteName);
        if (trans != null)
        {
            Destroy(trans.gameObject);
            return;
        }
    }

    /// <summary>
    /// 設定Sprite
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="posValue"></param>
    /// <param name="colorValue"></param>
    /// <param name="orderValue"></param>
    private void SetSprite(string spriteName, string posValue, string colorValue, string orderValue)
    {
        // The first slot holding the name receives position, sorting order and colour; later slots
        // are not checked.
        if (pos_sprite.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_sprite);
            SetSpriteOrder(orderValue, pos_sprite);
            SetColor(colorValue, pos_sprite);
        }
        else if (pos_0.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_0);
            SetSpriteOrder(orderValue, pos_0);
            SetColor(colorValue, pos_0);
        }
        else if (pos_1.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_1);
            SetSpriteOrder(orderValue, pos_1);
            SetColor(colorValue, pos_1);
        }
        else if (pos_2.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_2);
            SetSpriteOrder(orderValue, pos_2);
            SetColor(colorValue, pos_2);
        }
        else if (pos_3.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_3);
            SetSpriteOrder(orderValue, pos_3);
            SetColor(colorValue, pos_3);
        }
        else if (pos_4.transform.Find(spriteName) != null)
        {
            SetPos(posValue, pos_4);
            SetSpriteOrder(orderValue, pos_4);
            SetColor(colorValue, pos_4);
        }
    }

    /// <summary>
    /// 設定顏色
    /// </summary>
    /// <param name="colorValue"></param>
    /// <param name="pos"></param>
    private void SetColor(string colorValue, GameObject pos)
    {
        // Expects four comma-separated floats. "0.5,0.5,0.5,1" gives mid-grey at full opacity. The
        // colour applies to every SpriteRenderer under the slot; UI Images are not changed.
        if (colorValue != FIELD_NONE)
        {
            string[] strParams = colorValue.Split(',');
            float r = float.Parse(strParams[0], CultureInfo.InvariantCulture);
            float g = float.Parse(strParams[1], CultureInfo.InvariantCulture);
            float b = float.Parse(strParams[2], CultureInfo.InvariantCulture);
            float a = float.Parse(strParams[3], CultureInfo.InvariantCulture);
            Color color = new Color(r, g, b, a);

            SpriteRenderer[] sprList = pos.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spr in sprList)
            {
                spr.color = color;
            }
        }
    }

    /// <summary>
    /// 設定角色的相依順序
    /// </summary>
    private void SetSpriteOrder(string sortingOrder, GameObject pos)
    {
        Debug.LogError("SetSpriteOrder需要修正");
        if (sortingOrder != FIELD_NONE)
        {
            // The order is parsed with int.Parse and rises by one per renderer: with "10" and
            // three renderers, they get 10, 11 and 12 in hierarchy order.
            int num = int.Parse(sortingOrder);

            SpriteRenderer[] sprList = pos.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spr in sprList)
            {
                spr.sortingOrder = num;
                num++;
            }
        }
    }

    /// <summary>
    /// 設定位置
    /// </summary>
    /// <param name="posValue"></param>
    private void SetPos(string posValue, GameObject pos)
    {
        // Expects "x,y". For example "-200,50" places the slot at (-200, 50, 0), so any z is reset
        // to 0.
        if (posValue != FIELD_NONE)
        {
            string[] strParams = posValue.Split(',');
            float x = float.Parse(strParams[0], CultureInfo.InvariantCulture);
            float y = float.Parse(strParams[1], CultureInfo.InvariantCulture);
            pos.transform.localPosition = new Vector3(x, y, 0);
        }
    }

    /// <summary>
    /// 移動角色的位置
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="posValue"></param>
    /// <param name="timeValue"></param>
    private void MoveSpritePos(string spriteName, string posValue, float timeValue)
    {
        // The slot containing the named child is moved, in pos_sprite, pos_0..pos_4 order; if no
        // slot holds it, nothing moves.
        if (pos_sprite.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_sprite);
        }
        else if (pos_0.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_0);
        }
        else if (pos_1.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_1);
        }
        else if (pos_2.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_2);
        }
        else if (pos_3.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_3);
        }
        else if (pos_4.transform.Find(spriteName) != null)
        {
            MovePos(posValue, timeValue, pos_4);
        }
    }

    /// <summary>
    /// 移動角色的位置
    /// </summary>
    /// <param name="posValue"></param>
    /// <param name="timeValue"></param>
    private void MovePos(string posValue, float timeValue, GameObject pos)
    {
        if (posValue != FIELD_NONE)
        {
            string[] strParams = posValue.Split(',');
            float x = float.Parse(strParams[0], CultureInfo.InvariantCulture);
            float y = float.Parse(strParams[1], CultureInfo.InvariantCulture);
            // Tweens the slot's local position to (x, y, 0) over timeValue seconds; "0" leaves it
            // untouched.
            LeanTween.moveLocal(pos, new Vector3(x, y, 0), timeValue);
        }
    }

    /// <summary>
    /// 淡出效果
    /// </summary>
    /// <param name="posValue">時間</param>
    /// <param name="pos"></param>
    private float FadeOut(string posValue, GameObject pos, bool fadeChildAlpha = true)
    {
        // Returns the parsed time so callers can wait for it, or 0 for "0".
        if (posValue != FIELD_NONE)
        {
            float time = float.Parse(posValue, CultureInfo.InvariantCulture);

            //座標點的子物件也要淡出
            if (fadeChildAlpha)
            {
                // Each Animator child's Image is reset to opaque white before fading to 0, which
                // also undoes any grey tint. Every Animator here is expected to have an Image.
                Animator[] anims = pos.GetComponentsInChildren<Animator>();
                for (int i = 0; i < anims.Length; i++)
                {
                    //角色亮度復原 & 淡出
                    anims[i].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    LeanTween.alpha(anims[i].transform as RectTransform, 0, time);
                }
            }

            // The slot's own CanvasGroup is faded too; tweens already running on the slot object
            // are cancelled just before.
            var canvasGroup = pos.GetComponent<CanvasGroup>();
            LeanTween.cancel(pos, true);
            LeanTween.alphaCanvas(canvasGroup, 0, time);

            return time;
        }
        return 0;
    }

    /// <summary>
    /// 淡出效果
    /// </summary>
    /// <param name="posValue"></param>
    /// <param name="pos"></param>
    private float FadeOutImage(string posValue, GameObject pos)
    {
        // Fades a single object, used for pos_sprite images, by tweening its RectTransform alpha
        // to 0; returns the time or 0.
        if (posValue != FIELD_NONE)
        {
            float time = float.Parse(posValue, CultureInfo.InvariantCulture);

            var rect = pos.GetComponent<RectTransform>();
            LeanTween.cancel(pos, true);
            LeanTween.alpha(rect, 0, time);

            return time;
        }
        return 0;
    }

    /// <summary>
    /// 淡入效果
    /// </summary>
    /// <param name="posValue"></param>
    /// <param name="pos"></param>
    private float FadeIn(string posValue, GameObject pos, bool fadeChildAlpha = true)
    {
        if (posValue != FIELD_NONE)
        {
            // "time,stateA,stateB" also sets two animation states; other part counts use only the
            // first part as the time.
            string[] parameters = posValue.Split(',');
            if (parameters.Length == 3)
            {
                SetAnim(parameters[1], parameters[2], pos);
            }

            float time = float.Parse(parameters[0], CultureInfo.InvariantCulture);

            //座標點的子物件也要淡入
            if (fadeChildAlpha)
            {
                Animator[] anims = pos.GetComponentsInChildren<Animator>();
                for (int i = 0; i < anims.Length; i++)
                {
                    //角色亮度 & 淡入
                    anims[i].GetComponent<Image>().color = new Color(1, 1, 1, 0.15f);
                    LeanTween.alpha(anims[i].transform as RectTransform, 1, time);
                }
            }

            var canvasGroup = pos.GetComponent<CanvasGroup>();
            LeanTween.cancel(pos, true);
            // The slot's CanvasGroup is tweened to 1 after tweens already on the slot object are
            // cancelled.
            LeanTween.alphaCanvas(canvasGroup, 1, time);

            return time;
        }
        return 0;
    }

    /// <summary>
    /// 淡入效果
    /// </summary>
    /// <param name="posValue"></param>
    /// <param name="pos"></param>
    private float FadeInImage(string posValue, GameObject pos)
    {
        // Tweens one object's RectTransform alpha to 1 over the parsed time and returns it; "0"
        // returns 0 without a tween.
        if (posValue != FIELD_NONE)
        {
            float time = float.Parse(posValue, CultureInfo.InvariantCulture);

            var rect = pos.GetComponent<RectTransform>();
            LeanTween.cancel(pos, true);
            LeanTween.alpha(rect, 1, time);

            return time;
        }
        return 0;
    }

    /// <summary>
    /// 設定灰色化
    /// </summary>
    /// <param name="posValue"></param>
    /// <param name="pos"></param>
    private void SetGrey(string posValue, GameObject pos, bool tweenColor = true)
    {
        // "0" is skipped; any other value is parsed as a float and passed with tweenColor to the
        // first CharacterTachieController in the slot.
        if (posValue != FIELD_NONE)
        {
            CharacterTachieController tachie = pos.GetComponentInChildren<CharacterTachieController>();
            if (tachie != null)
            {
                tachie.SetGrey(float.Parse(posValue, CultureInfo.InvariantCulture), tweenColor);
            }
        }
    }

    /// <summary>
    /// 設定動畫
    /// </summary>
    /// <param name="animSpeaking"></param>
    /// <param name="animStayFace"></param>
    /// <param name="pos"></param>
    private void SetAnim(string value0, string value1, string value2)
    {
        // value0 is matched in pos_0..pos_4 only, not pos_sprite. The first slot holding it
        // receives both comma lists in value1 and value2.
        if (pos_0.transform.Find(value0) != null)
        {
            SetAnim(value1, pos_0);
            SetAnim(value2, pos_0);
        }
        else if (pos_1.transform.Find(value0) != null)
        {
            SetAnim(value1, pos_1);
            SetAnim(value2, pos_1);
        }
        else if (pos_2.transform.Find(value0) != null)
        {
            SetAnim(value1, pos_2);
            SetAnim(value2, pos_2);
        }
        else if (pos_3.transform.Find(value0) != null)
        {
            SetAnim(value1, pos_3);
            SetAnim(value2, pos_3);
        }
        else if (pos_4.transform.Find(value0) != null)
        {
            SetAnim(value1, pos_4);
            SetAnim(value2, pos_4);
        }
    }

    /// <summary>
    /// 設定動畫
    /// </summary>
    /// <param name="posValue"></param>
    private void SetAnim(string posValue, GameObject pos)
    {
        // Splits on commas and passes each state in turn: "a,b" sets a, then b. "0" is ignored,
        // and a slot without a CharacterTachieController is skipped.
        if (posValue != FIELD_NONE)
        {
            CharacterTachieController tachie = pos.GetComponentInChildren<CharacterTachieController>();
            if (tachie != null)
            {
                //角色動畫.
                string[] actions = posValue.Split(',');
                for (int i = 0; i < actions.Length; i++)
                {
                    tachie.SetAnimatorState(actions[i], false);
                }
            }
        }
    }

    /// <summary>
    /// 設定動畫
    /// </summary>
    /// <param name="posValue"></param>
    private void SetAnim(string animState0, string animState1, GameObject pos)
    {
        // Sets two states in order, without a "0" check; used by FadeIn's three-part form.
        CharacterTachieController tachie = pos.GetComponentInChildren<CharacterTachieController>();
        if (tachie != null)
        {
            tachie.SetAnimatorState(animState0, false);
            tachie.SetAnimatorState(animState1, false);
        }
    }

    /// <summary>
    /// 等待x秒鐘並轉成下一個狀態
    /// </summary>
    private IEnumerator<float> WaitSecAndGotoNextState(float waitTime)
    {
        // Every timed command advances through this coroutine after its wait.
        yield return Timing.WaitForSeconds(waitTime);
        State_Next();
    }

    /// <summary>
    /// 影像動畫
    /// </summary>
    /// <param name="animSpeaking"></param>
    /// <param name="animStayFace"></param>
    /// <param name="pos"></param>
    private void ShowTextAnim(string animState, string spriteName)
    {
        // Applies the state to the first of pos_0..pos_4 holding the named child; nothing happens
        // if none does.
        if (pos_0.transform.Find(spriteName) != null)
        {
            SetAnim(animState, pos_0);
        }
        else if (pos_1.transform.Find(spriteName) != null)
        {
            SetAnim(animState, pos_1);
        }
        else if (pos_2.transform.Find(spriteName) != null)
        {
            SetAnim(animState, pos_2);
        }
        else if (pos_3.transform.Find(spriteName) != null)
        {
            SetAnim(animState, pos_3);
        }
        else if (pos_4.transform.Find(spriteName) != null)
        {
            SetAnim(animState, pos_4);
        }
    }

    /// <summary>
    /// 設定說話者的順序
    /// </summary>
    /// <param name="spriteName"></param>
    private void SetSpeakingOrder(string spriteName)
    {
        //角色性別：設定說話者的順序
        if (pos_0.transform.Find(spriteName) == null)
        {
            // Each non-speaking slot moves to the front of its sibling list and the speaking slot
            // to the end. With the speaker in pos_2 and only these five siblings, the result is
            // pos_4, pos_3, pos_1, pos_0, pos_2.
            pos_0.transform.SetAsFirstSibling();
        }
        else
        {
            pos_0.transform.SetAsLastSibling();
        }
        if (pos_1.transform.Find(spriteName) == null)
        {
            pos_1.transform.SetAsFirstSibling();
        }
        else
        {
            pos_1.transform.SetAsLastSibling();
        }
        if (pos_2.transform.Find(spriteName) == null)
        {
            pos_2.transform.SetAsFirstSibling();
        }
        else
        {
            pos_2.transform.SetAsLastSibling();
        }
        if (pos_3.transform.Find(spriteName) == null)
        {
            pos_3.transform.SetAsFirstSibling();
        }
        else
        {
            pos_3.transform.SetAsLastSibling();
        }
        if (pos_4.transform.Find(spriteName) == null)
        {
            pos_4.transform.SetAsFirstSibling();
        }
        else
        {
            pos_4.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 顯示文字的灰色化
    /// </summary>
    /// <param name="spriteName"></param>
    private void ShowTextSetGrey(string posValue, bool tweenColor = true)
    {
        // "0" means no speaker is named, so the current greying is kept.
        if (posValue == FIELD_NONE)
        {
            return;
        }

        // 角色性別：設定說話者的顯示灰色化
        if (pos_0.transform.Find(posValue) == null)
        {
            // Non-speaking slots are set to 0.75 and the speaking slot to 1; slots without a
            // portrait are skipped by SetGrey.
            SetGrey("0.75", pos_0, tweenColor);
        }
        else
        {
            SetGrey("1", pos_0, tweenColor);
        }
        if (pos_1.transform.Find(posValue) == null)
        {
            SetGrey("0.75", pos_1, tweenColor);
        }
        else
        {
            SetGrey("1", pos_1, tweenColor);
        }
        if (pos_2.transform.Find(posValue) == null)
        {
            SetGrey("0.75", pos_2, tweenColor);
        }
        else
        {
            SetGrey("1", pos_2, tweenColor);
        }
        if (pos_3.transform.Find(posValue) == null)
        {
            SetGrey("0.75", pos_3, tweenColor);
        }
        else
        {
            SetGrey("1", pos_3, tweenColor);
        }
        if (pos_4.transform.Find(posValue) == null)
        {
            SetGrey("0.75", pos_4, tweenColor);
        }
        else
        {
            SetGrey("1", pos_4, tweenColor);
        }
    }

    /// <summary>
    /// 取得語系的數值
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private string GetLocalizationValue0(DialogData data)
    {
        // Returns null when the chosen column is "0", which callers treat as empty. Chinese_TW and
        // unlisted languages both read value0.
        string returnStr = null;
        switch (currentLanguage)
        {
            case Language.Chinese_TW:
                {
                    if (data.value0 != FIELD_NONE)
                    {
                        returnStr = data.value0;
                    }
                }
                break;
            case Language.English:
                {
                    if (data.english_value0 != FIELD_NONE)
                    {
                        returnStr = data.english_value0;
                    }
                }
                break;
            case Language.Chinese_CN:
                {
                    if (data.chinese_cn_value0 != FIELD_NONE)
                    {
                        returnStr = data.chinese_cn_value0;
                    }
                }
                break;
            case Language.Japanese:
                {
                    if (data.japanese_value0 != FIELD_NONE)
                    {
                        returnStr = data.japanese_value0;
                    }
                }
                break;
            case Language.Korean:
                {
                    if (data.korean_value0 != FIELD_NONE)
                    {
                        returnStr = data.korean_value0;
                    }
                }
                break;
            default:
                {
                    if (data.value0 != FIELD_NONE)
                    {
                        returnStr = data.value0;
                    }
                }
                break;
        }
        return returnStr;
    }

    /// <summary>
    /// 取得語系的數值. 把 “\\n” 改成 “\n”
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private string GetLocalizationValue1(DialogData data)
    {
        // Turns a literal backslash-n into a line break, so "A\\nB" shows on two lines. Unlike
        // GetLocalizationValue0, unlisted languages read the English column.
        string returnStr = null;
        switch (currentLanguage)
        {
            case Language.Chinese_TW:
                {
                    if (data.value1 != FIELD_NONE)
                    {
                        returnStr = data.value1.Replace("\\n", "\n");
                    }
                }
                break;
            case Language.English:
                {
                    if (data.english_value1 != FIELD_NONE)
                    {
                        returnStr = data.english_value1.Replace("\\n", "\n");
                    }
                }
                break;
            case Language.Chinese_CN:
                {
                    if (data.chinese_cn_value1 != FIELD_NONE)
                    {
                        returnStr = data.chinese_cn_value1.Replace("\\n", "\n");
                    }
                }
                break;
            case Language.Japanese:
                {
                    if (data.japanese_value1 != FIELD_NONE)
                    {
                        returnStr = data.japanese_value1.Replace("\\n", "\n");
                    }
                }
                break;
            case Language.Korean:
                {
                    if (data.korean_value1 != FIELD_NONE)
                    {
                        returnStr = data.korean_value1.Replace("\\n", "\n");
                    }
                }
                break;
            default:
                {
                    if (data.english_value1 != FIELD_NONE)
                    {
                        returnStr = data.english_value1.Replace("\\n", "\n");
                    }
                }
                break;
        }
        return returnStr;
    }

    /// <summary>
    /// 等待顯示文字狀態，準備下一個對白狀態
    /// </summary>
    /// <returns></returns>
    private IEnumerator<float> WaitShowText()
    {
        // Marks typing as running before the first click can be seen, so that click finishes the
        // text rather than advancing.
        isTypewriterEffect = true;
        // Clears any click left from before this line, so a single earlier click cannot skip the
        // new text.
        isMouseClick = false;

        // Checked once per frame; State_Next runs in the frame after the click is recorded.
        while (!isMouseClick)
        {
            yield return Timing.WaitForOneFrame;
        }

        State_Next();
    }

    #region On Click Dialog Button
    /// <summary>
    /// 按下對白的下一個畫面
    /// </summary>
    public void OnClickDialogButton()
    {
        Debug.Log("OnClickDialogButton");
        // While typing, the click only completes the text; the next click sets the flag that
        // WaitShowText is polling.
        if (isTypewriterEffect)
        {
            zalvanoTypewriterEffect.FinishEffect();
        }
        else
        {
            isMouseClick = true;
        }
    }
    #endregion

    #region OnClickMenuBtn
    public void OnClickMenuBtn()
    {
        // Each button's active state is flipped on its own; if one was already shown and the other
        // hidden, they swap.
        btnLog.SetActive(!btnLog.activeSelf);
        btnSkip.SetActive(!btnSkip.activeSelf);
    }
    #endregion

    #region OnClickLogBtn
    /// <summary>
    /// 開啟對話浏覽
    /// </summary>
    public void OnClickLogBtn()
    {
        // Building happens only while the step is -1; here the call just marks the entry for the
        // current row.
        imageLogBg.SetActive(!imageLogBg.activeSelf);
        if (imageLogBg.activeSelf)
        {
            SetupLog();
        }
    }
    #endregion

    #region OnClickSkipBtn
    /// <summary>
    /// 跳過對白
    /// </summary>
    public void OnClickSkipBtn()
    {
        // Moves the step to the end so the next State_Next call ends the scene. During typing, the
        // first press only completes the text and a further click is needed. During a timed
        // command, the scene ends when its wait finishes.
        currentDialogCategoryStep = currentDialogCategory.Count;
        OnClickDialogButton();
    }
    #endregion

    #region OnTypewriterEffectEnd
    /// <summary>
    /// Runs when the typing of SHOW_TEXT or SHOW_TEXT_2 finishes: plays value4 on the speaker named
    /// in value2 and clears the typing flag.
    /// </summary>
    private void OnTypewriterEffectEnd()
    {
        //文字訊息打完字之後的動畫
        ShowTextAnim(currentDialogData.value4, currentDialogData.value2);
        isTypewriterEffect = false;
    }
    #endregion
    #endregion  

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // A second manager created while one exists destroys itself, so only the first plays
        // scenes.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("DialogManager2 has been instantiated.");
            Destroy(gameObject);
            return;
        }
        // Survives scene loads until EndDialog destroys it.
        DontDestroyOnLoad(gameObject);
        m_instance = this;
        // Renamed so the scene object has the same name for every instance.
        gameObject.name = "DialogManager2";
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        Debug.Log("!! DialogManager2 Start ===========");

        //文字設定
        btnSkip.GetComponentInChildren<Text>().text = "跳过";
        // Sets both button labels in code on every start.
        btnLog.GetComponentInChildren<Text>().text = "显示";
    }
    #endregion
}
