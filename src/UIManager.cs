/*
 * Keeps a stack of open UI panels on a persistent singleton. It loads each panel prefab through
 * ResourceManager, parents it under UIParent and plays an enter or exit transition on it. Opening
 * appends the panel's ZalvanoUIBase to m_uiDataList, and closing removes it by GameObject and
 * destroys it after the transition. The last list entry is the top panel for CloseCurrentUI and
 * the Escape key. After every open or close, UpdateBlockerState turns the shared goBlocker on if
 * any listed panel asks for it. The blocker event registered in Awake can also toggle goBlocker
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI管理器
/// 用法: UIManager.instance.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Hashed once here so that Animator.Play in the open and close transitions reuses the ints
    /// instead of hashing the state names on each call.
    /// </summary>
    private static readonly int HASH_UI_OPEN = Animator.StringToHash("open");
    private static readonly int HASH_UI_CLOSE = Animator.StringToHash("close");

    /// <summary>
    /// A single mask shared by every panel, so each EnableBlocker call overwrites whatever state an
    /// earlier call left.
    /// </summary>
    public GameObject goBlocker;
    public Transform UIParent;

    private class UiData
    {
        public RectTransform rectUI;    // UI實體
        public bool isEnableBlocker;    // 開啟 Blocker

        // 建構子
        public UiData(RectTransform rectUI, bool isEnableBlocker)
        {
            this.rectUI = rectUI;
            this.isEnableBlocker = isEnableBlocker;
        }
    }

    /// <summary>
    /// Ordered by open time, so the last entry is the top panel. Entries are added in OpenUI and
    /// removed only through CloseUI(GameObject).
    /// </summary>
    private List<ZalvanoUIBase> m_uiDataList = new List<ZalvanoUIBase>();
    private int blockerCount;   // Blocker數量
    public List<SkillUnlockUI> unlockUiList = new List<SkillUnlockUI>(); // 可解鎖技能的UI

    /// <summary>
    ///  UI過場效果
    /// </summary>
    public enum TransferEffect
    {
        NONE,       // 沒有效果
        POPUP,      // 彈出
        FADE,       // 淡入
        ANIMATION,  // 動畫
    }

    private static UIManager m_instance = null;
    public static UIManager instance
    {
        get
        {
            // When no instance exists yet, this creates one on a new GameObject. AddComponent runs
            // that component's Awake at once, so it is marked DontDestroyOnLoad and registered for
            // the blocker event.
            if (m_instance == null)
            {
                m_instance = new GameObject("UIManager").AddComponent<UIManager>();
            }

            return m_instance;
        }
    }

    // 取得 UiDataList
    public List<ZalvanoUIBase> UiDataList
    {
        // Returns the live list, not a copy, so a caller that edits it edits the manager's stack.
        get { return m_uiDataList; }
    }

    void Awake()
    {
        // A second manager, for example one placed in a later scene, destroys its own GameObject
        // and returns before registering. Only the first instance handles the blocker event.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("UIManager has been instantiated.");
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "UIManager";

        //相關事件
        EventManager.instance.RegisterEvent(EventManager.EventID.UIManagerEnableBlocker, OnUIManagerEnableBlocker);
    }

    void OnDestroy()
    {
        //解除註冊事件
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UIManagerEnableBlocker, OnUIManagerEnableBlocker);
    }

    /// <summary>
    /// 事件 啟用Blocker
    /// </summary>
    /// <param name="args"></param>
    void OnUIManagerEnableBlocker(params object[] args)
    {
        // The first argument must be a bool. Any other type makes the cast throw, and an empty
        // array throws on the index.
        bool enable = (bool)args[0];
        EnableBlocker(enable);
    }

    /// <summary>
    /// 啟用背景遮罩
    /// </summary>
    /// <param name="enable"></param>
    public void EnableBlocker(bool enable)
    {
        goBlocker.SetActive(enable);
    }

    /// <summary>
    /// 背景遮罩狀態更新
    /// </summary>
    private void UpdateBlockerState()
    {
        // One flagged panel anywhere in the stack keeps the mask on, whatever its position. An
        // empty list turns the mask off.
        ZalvanoUIBase ui = m_uiDataList.Find(x => x.isEnableBlocker == true);
        if (ui == null)
        {
            EnableBlocker(false);
        }
        else
        {
            EnableBlocker(true);
        }
    }

    /// <summary>
    /// UI開啟時，回呼事件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ui"></param>
    public delegate void OpenComplete<T>(T ui) where T : UnityEngine.Component;

    /// <summary>
    /// 開啟 UI
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="uiPrefabName"></param>
    /// <param name="onComplete"></param>
    /// <param name="effect"></param>
    /// <param name="isEnableBlocker"></param>
    public void OpenUI<T>(string uiPrefabName, OpenComplete<T> onComplete = null, TransferEffect effect = TransferEffect.FADE, bool isEnableBlocker = false) where T : UnityEngine.Component
    {
        // Shows the mask while the prefab loads. The load callback hides it again, and
        // UpdateBlockerState then sets the final state.
        EnableBlocker(true);

        // Everything in this delegate runs only after loading ends, so the panel is registered and
        // onComplete is called at that point, not when OpenUI returns.
        ResourceManager.instance.LoadGameObject<RectTransform>(uiPrefabName, delegate (RectTransform uiTransform)
        {
            EnableBlocker(false);
            // Stays null when loading fails, so onComplete then receives null.
            T type = null;

            if (uiTransform != null)
            {
                // 記錄
                ZalvanoUIBase ui = uiTransform.GetComponent<ZalvanoUIBase>();
                // Stored on the panel so that Update can close it later with the same effect it
                // opened with.
                ui.transferEffect = effect;
                ui.isEnableBlocker = isEnableBlocker;
                // Added before the transition plays, so the panel already counts as the top entry
                // while it is still animating in.
                m_uiDataList.Add(ui);

                // 設定UI父物件
                uiTransform.SetParent(UIParent, false);

                CanvasGroup canvasGroup = null;
                // T is looked up only on the root object, so this is null if T sits on a child.
                type = uiTransform.GetComponent<T>();

                // 依照效果設定
                switch (effect)
                {
                    case TransferEffect.NONE:
                        break;
                    case TransferEffect.POPUP:
                        // POPUP scales the panel from 0.8 to 1 and fades its alpha from 0 to 1,
                        // both over 0.15 seconds. It needs a CanvasGroup on the root.
                        uiTransform.localScale = new Vector3(0.8f, 0.8f, 1);
                        LeanTween.scale(uiTransform, Vector3.one, 0.15f).tweenType = LeanTweenType.easeInOutSine;
                        canvasGroup = ui.GetComponent<CanvasGroup>();
                        canvasGroup.alpha = 0;
                        LeanTween.alphaCanvas(canvasGroup, 1, 0.15f);
                        break;
                    case TransferEffect.FADE:
                        // FADE also needs a CanvasGroup on the root.
                        canvasGroup = ui.GetComponent<CanvasGroup>();
                        canvasGroup.alpha = 0;
                        LeanTween.alphaCanvas(canvasGroup, 1, 0.15f);
                        break;
                    case TransferEffect.ANIMATION:
                        Animator animator = ui.GetComponent<Animator>();
                        // ANIMATION needs an Animator with a state whose name hashes to the "open"
                        // value.
                        animator.Play(HASH_UI_OPEN);
                        break;
                    default:
                        Debug.LogError("OpenUI<T>: TransferEffect not implemented");
                        break;
                }
            }
            else
            {
                Debug.LogError("OpenUI<T>: ResourceManager load UI fail, uiPrefabName=" + uiPrefabName);
            }

            // 檢查遮罩
            UpdateBlockerState();

            // 有指定回呼
            if (onComplete != null) onComplete(type);
        });
    }

    public delegate void CloseComplete();

    /// <summary>
    /// 關閉最上層UI
    /// </summary>
    /// <param name="onComplete"></param>
    /// <param name="effect"></param>
    public void CloseCurrentUI(CloseComplete onComplete = null, TransferEffect effect = TransferEffect.FADE)
    {
        // A count of 3 gives index 2, the newest panel. An empty list gives -1, so only the
        // callback runs.
        int index = m_uiDataList.Count - 1;
        if (index >= 0)
        {
            CloseUI(m_uiDataList[index].gameObject, onComplete, effect);
        }
        else if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// 關閉指定層UI
    /// </summary>
    /// <param name="uiIndex"></param>
    /// <param name="onComplete"></param>
    /// <param name="effect"></param>
    public void CloseUI(int uiIndex, CloseComplete onComplete = null, TransferEffect effect = TransferEffect.FADE)
    {
        // uiIndex counts from the oldest panel at 0. An index out of range throws from the list
        // indexer.
        CloseUI(m_uiDataList[uiIndex].gameObject, onComplete, effect);
    }

    /// <summary>
    /// 關閉指定GameObject
    /// </summary>
    /// <param name="ui"></param>
    /// <param name="onComplete"></param>
    /// <param name="effect"></param>
    public void CloseUI(GameObject ui, CloseComplete onComplete = null, TransferEffect effect = TransferEffect.FADE)
    {
        // A null object skips the blocker update, but the callback still runs.
        if (ui == null)
        {
            if (onComplete != null) onComplete();
            return;
        }

        // 找出索引
        int index = m_uiDataList.FindIndex(x => x.gameObject == ui);
        // An object that is not in the list is neither removed nor destroyed, yet the blocker is
        // recomputed and the callback still runs.
        if (index >= 0)
        {
            // 找出UI
            GameObject goUI = m_uiDataList[index].gameObject;

            // 移除紀錄
            m_uiDataList.RemoveAt(index);

            // The entry is already gone from the list at this point. A panel that is still fading
            // out is therefore ignored by UpdateBlockerState, CloseCurrentUI and Escape handling.
            CanvasGroup canvasGroup = null;

            // 依照效果移除 GameObject
            switch (effect)
            {
                case TransferEffect.NONE:
                    Destroy(goUI);
                    break;
                case TransferEffect.POPUP:
                    RectTransform rect = goUI.GetComponent<RectTransform>();
                    LeanTween.scale(rect, new Vector3(0.8f, 0.8f, 1), 0.15f).tweenType = LeanTweenType.easeInOutSine;
                    canvasGroup = goUI.GetComponent<CanvasGroup>();
                    LeanTween.alphaCanvas(canvasGroup, 0, 0.15f);
                    // Destruction waits 0.20 s, which is longer than the 0.15 s tweens, so the
                    // shrink and fade finish first.
                    Destroy(goUI, 0.20f);
                    break;
                case TransferEffect.FADE:
                    canvasGroup = goUI.GetComponent<CanvasGroup>();
                    LeanTween.alphaCanvas(canvasGroup, 0, 0.15f);
                    Destroy(goUI, 0.20f);
                    break;
                case TransferEffect.ANIMATION:
                    Animator animator = goUI.GetComponent<Animator>();
                    animator.Play(HASH_UI_CLOSE);
                    // The delay is the length that layer 0's current state reports right after
                    // Play is called.
                    Destroy(goUI, animator.GetCurrentAnimatorStateInfo(0).length);
                    break;
                default:
                    Debug.LogError("CloseUI: TransferEffect not implemented");
                    Destroy(goUI);
                    break;
            }
        }

        // 檢查遮罩
        UpdateBlockerState();

        // 有指定回呼
        if (onComplete != null) onComplete();
    }

    /// <summary>
    /// 關閉全部UI
    /// </summary>
    public void CloseUI()
    {
        // Each pass closes the top entry with the default FADE and removes it from the list, so
        // the loop ends once the list is empty. The objects themselves are destroyed later.
        while (m_uiDataList.Count > 0)
        {
            CloseCurrentUI();
        }
    }

    /// <summary>
    /// A write-only flag. While it is true, Update ignores the Escape key entirely.
    /// </summary>
    private bool stopUseBackBtn;
    public bool StopUseBackBtn
    {
        set { stopUseBackBtn = value; }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        if (stopUseBackBtn)
            return;

        // 返回鍵
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // 教學中不可點選返回鍵
            if (TutorialManager.instance.IsDoingTutorial())
                return;

            // 沒有任何UI
            if (m_uiDataList.Count == 0)
            {
                // With no panel open, Escape is forwarded as an event instead of closing anything.
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiClickEscape);
            }
            else
            {
                // Only the top panel is checked. If it refuses to close, the panels below it stay
                // open too.
                ZalvanoUIBase ui = m_uiDataList[m_uiDataList.Count - 1];
                if (ui.CanReturnBtnClose)
                    CloseCurrentUI(null, ui.transferEffect);
                else
                    Debug.LogWarning("不能使用返回鍵關閉: uiBase=" + ui);
            }
        }
    }
}
