/*
 * Shows one tutorial step as an overlay panel. Setup stores the step data and the click callback,
 * then starts StartSetUI as a MEC coroutine. StartSetUI picks the target button and hooks the
 * callback onto it. When disableBtn is set it also turns off every other button, saving each one's
 * interactable state. It then fills the text, sizes the background, places and animates the arrow,
 * and fades the canvas in. UnactiveTutorialStep and OnCloseTutorialUI undo this; both restore the
 * saved button states, except that UnactiveTutorialStep skips the restore when onlyChangeCanvas is
 * true.
 */
using MovementEffects;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUI : ZalvanoUIBase
{
    public Image imgBlock;
    public Text tutoText;
    public RectTransform rectBg;
    public RectTransform rectArrow;
    SpriteRenderer spriteArrow;

    public CanvasGroup canvasGroup;

    public Button tutoBtn;
    UnityEngine.Events.UnityAction m_cb;
    /// <summary>
    /// Holds each button's interactable value from before StartSetUI turned it off; a button
    /// already recorded is skipped, so its first saved value is the one restored.
    /// </summary>
    Dictionary<Button, bool> DictInteractableBtn = new Dictionary<Button, bool>();

    float fadeTime = 0.2f;
    /// <summary>
    /// A one-shot offset: UpdateArrow adds it to both the window and arrow positions, then resets
    /// it to zero, so it must be set again before each step that needs it.
    /// </summary>
    public Vector3 uiPosAdd = Vector3.zero;

    TutorialData tutoData;
    Button targetBtn;
    bool disableBtn;

    /// <summary>
    /// Padding added to the text's preferred size; for a text 300 wide, the background becomes 140
    /// + 300 = 440 wide.
    /// </summary>
    float defaultBgHeight = 89f;
    float defaultBgWidth = 140f;

    CoroutineHandle coroutineStartSetUI;

    Vector3 rotateZ = new Vector3(0, 0, 90);
    float tweenAdd = 20f;
    float tweenTime = 0.8f;

    public RectTransform bgSize;

    public void Setup(TutorialData p_tutoData, bool p_disableBtn, UnityEngine.Events.UnityAction p_cb = null)
    {
        // Cached here because UpdateArrow, run later by the coroutine, flips this sprite.
        spriteArrow = rectArrow.GetComponent<SpriteRenderer>();
        rectArrow.gameObject.SetActive(false);
        // worldPositionStays is false so the panel keeps its local layout; SetAsLastSibling draws
        // it above the other UI children.
        transform.SetParent(UIManager.instance.transform, false);
        transform.SetAsLastSibling();

        tutoData = p_tutoData;
        disableBtn = p_disableBtn;

        // Drops any listener left on tutoBtn before StartSetUI may add the new callback.
        tutoBtn.onClick.RemoveAllListeners();
        m_cb = p_cb;

        // The handle is kept so OnCloseTutorialUI can kill this coroutine if it is still running.
        coroutineStartSetUI = Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        //activeTargetBtn
        if (tutoData.targetname != string.Empty)
        {
            if (tutoData.targetname == tutoBtn.name)
            {
                targetBtn = tutoBtn;
                tutoBtn.gameObject.SetActive(true);
            }
            else
            {
                // Looks the object up by GameObject name and takes the first Button found in it or
                // its children.
                targetBtn = GameObject.Find(tutoData.targetname).GetComponentInChildren<Button>();
                tutoBtn.gameObject.SetActive(false);
            }

        }
        else
        {
            tutoBtn.gameObject.SetActive(false);
        }

        if (targetBtn != null)
        {
            if (m_cb != null)
            {
                targetBtn.onClick.AddListener(m_cb);
            }

            yield return Timing.WaitForOneFrame;

            //delay
            if (Time.timeScale != 0)
            {
                yield return Timing.WaitForSeconds(fadeTime);
            }

            SetTargetBtnActive(true);
        }

        imgBlock.raycastTarget = false;
       
        yield return Timing.WaitForOneFrame;

        //Btnを取得し、現在のInteractableを保存
        if (disableBtn)
        {
            // Only the target is skipped, so it stays the one clickable button.
            Button[] btns = FindObjectsOfType(typeof(Button)) as Button[];

            for (int i = 0; i < btns.Length; i++)
            {
                Button btn = btns[i];
                if (btn == targetBtn)
                {
                    continue;
                }

                //キーがすでに存在してないかを確認
                if (DictInteractableBtn.ContainsKey(btn))
                {
                    continue;
                }

                DictInteractableBtn.Add(btn, btn.interactable);

                btns[i].interactable = false;
            }
        }

        //テキスト反映
        tutoText.text = tutoData.text.Replace("\\n", "\n");
        bgSize.sizeDelta = new Vector2(defaultBgWidth + tutoText.preferredWidth, defaultBgHeight + tutoText.preferredHeight);
        //矢印の方向変更
        UpdateArrow();

        LeanTween.alphaCanvas(canvasGroup, 1, fadeTime);

        yield return Timing.WaitForSeconds(fadeTime);
    }

    /// <summary>
    /// Places the window and arrow from the step data plus uiPosAdd, then sets rotation and flips
    /// per arrow type and starts a looping ping-pong tween of tweenAdd over tweenTime. For example,
    /// an up arrow at y 100 bounces between 100 and 120 every 0.8 s. Any other type hides the
    /// arrow.
    /// </summary>
    void UpdateArrow()
    {
        Quaternion rotationQ = Quaternion.identity;

        Vector3 bgPos = tutoData.windowsPosition;
        Vector3 arrowPos = tutoData.arrowPosition;

        arrowPos += uiPosAdd;
        bgPos += uiPosAdd;
        uiPosAdd = Vector3.zero;

        rectBg.localPosition = bgPos;
        rectArrow.localPosition = arrowPos;

        switch (tutoData.arrow)
        {
            case TutorialTable.ArrowType.up:
                {
                    rotationQ.eulerAngles = Vector3.zero;
                    spriteArrow.flipX = false;
                    spriteArrow.flipY = true;

                    rectArrow.gameObject.SetActive(true);

                    LeanTween.moveLocalY(rectArrow.gameObject, arrowPos.y + tweenAdd, tweenTime).setLoopPingPong().tweenType = LeanTweenType.easeInOutCubic;
                }
                break;
            case TutorialTable.ArrowType.down:
                {
                    rotationQ.eulerAngles = Vector3.zero;
                    spriteArrow.flipX = false;
                    spriteArrow.flipY = false;

                    rectArrow.gameObject.SetActive(true);
                    LeanTween.moveLocalY(rectArrow.gameObject, arrowPos.y - tweenAdd, tweenTime).setLoopPingPong().tweenType = LeanTweenType.easeInOutCubic;
                }
                break;
            case TutorialTable.ArrowType.left:
                {
                    // Left and right turn the arrow 90 degrees around Z; the flips then choose
                    // which way it points.
                    rotationQ.eulerAngles = rotateZ;
                    spriteArrow.flipX = true;
                    spriteArrow.flipY = true;

                    rectArrow.gameObject.SetActive(true);
                    LeanTween.moveLocalX(rectArrow.gameObject, arrowPos.x + tweenAdd, tweenTime).setLoopPingPong().tweenType = LeanTweenType.easeInOutCubic;
                }
                break;
            case TutorialTable.ArrowType.right:
                {
                    rotationQ.eulerAngles = rotateZ;
                    spriteArrow.flipX = true;
                    spriteArrow.flipY = false;

                    rectArrow.gameObject.SetActive(true);
                    LeanTween.moveLocalX(rectArrow.gameObject, arrowPos.x + tweenAdd, tweenTime).setLoopPingPong().tweenType = LeanTweenType.easeInOutCubic;
                }
                break;
            default:
                {
                    rectArrow.gameObject.SetActive(false);
                }
                break;
        }

        rectArrow.rotation = rotationQ;
    }

    /// <summary>
    /// Fades out, unhooks the callback, clears the text and stops the arrow. With onlyChangeCanvas,
    /// it stops there, leaving other buttons disabled and their saved states kept for a later
    /// restore.
    /// </summary>
    public IEnumerator<float> UnactiveTutorialStep(bool onlyChangeCanvas)
    {
        if (canvasGroup != null)
        {
            LeanTween.alphaCanvas(canvasGroup, 0, fadeTime);
        }

        if (targetBtn != null)
        {
            if (m_cb != null)
            {
                targetBtn.onClick.RemoveListener(m_cb);
            }
            targetBtn = null;
        }

        if (tutoText != null)
        {
            tutoText.text = string.Empty;
        }

        if (rectArrow != null)
        {
            // Cancels the looping tween, which would otherwise keep running on the hidden arrow.
            LeanTween.cancel(rectArrow.gameObject);
            rectArrow.gameObject.SetActive(false);
        }

        if (onlyChangeCanvas)
        {
            yield break;
        }

        if (DictInteractableBtn != null)
        {
            foreach (Button btn in DictInteractableBtn.Keys)
            {
                // Skips buttons destroyed since they were saved; Unity's equality treats destroyed
                // objects as null.
                if (null != btn)
                {
                    btn.interactable = DictInteractableBtn[btn];
                }
            }

            DictInteractableBtn.Clear();
        }
        yield return Timing.WaitForSeconds(0.3f);
    }

    public void OnCloseTutorialUI()
    {
        if (DictInteractableBtn != null)
        {
            foreach (Button btn in DictInteractableBtn.Keys)
            {
                if (null != btn)
                {
                    btn.interactable = DictInteractableBtn[btn];
                }
            }

            DictInteractableBtn.Clear();

        }

        // Stops an unfinished setup, so it cannot disable buttons after the panel closes.
        Timing.KillCoroutines(coroutineStartSetUI);
        base.OnClickCloseBtn();

    }

    void SetTargetBtnActive(bool active)
    {
        if (null == targetBtn)
        {
            return;
        }

        targetBtn.interactable = active;
    }
}
