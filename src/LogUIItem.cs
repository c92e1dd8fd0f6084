/*
 * Displays one pooled log line: localized text with an icon placed just after it, auto-fading
 * after 5 s and then returning itself to the pool. LogUI calls Setup with a type in args[0] plus
 * type-specific arguments, and may force an early fade with DisableItem. Both fade paths share
 * StartDisableItem, guarded by isProcessDisable, and clearing goData tells LogUI the item is gone.
 */
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogUIItem : MonoBehaviour
{
    public Text itemText;
    public CanvasGroup canvasGroup;
    public GameObjectPoolData goData;
    private CoroutineHandle coroutineStartDelayDisableItem;
    private CoroutineHandle coroutineStartDisableItem;

    private const string LOGUI_MSG_EXP_SP = "LOGUI_MSG_EXP_SP";

    private const string LOGUI_MSG_ITEM = "LOGUI_MSG_ITEM";

    private const string LOGUI_MSG_WEAPON = "LOGUI_MSG_WEAPON";

    private GameObject tmpIcon;

    private bool isProcessDisable;

    /// <summary>
    /// Local x where the icon position count starts before the text width is added.
    /// </summary>
    private float zeroPoint = -216f;

    public void Setup(GameObjectPoolData goData, params object[] args)
    {
        // Pooled items are reused, so the icon from the previous message is destroyed first.
        UnityEngine.Object.Destroy(this.tmpIcon);
        this.goData = goData;
        LogUIItemType logUIItemType = (LogUIItemType)args[0];
        switch (logUIItemType)
        {
            case LogUIItemType.SP:
                {
                    // SP: args[1] fills the message. ITEM: args[1] and args[2] fill it and args[3]
                    // names the icon. WEAPON: args[1] fills it and args[2] names the icon.
                    string arg = args[1].ToString();
                    this.itemText.text = String.Format(LocalizationManager.instance.GetString("LOGUI_MSG_EXP_SP", false), arg);
                    ResourceManager.instance.LoadGameObject<Transform>("ItemIcon/crystal", delegate (Transform transIcon)
                    {
                        this.tmpIcon = transIcon.gameObject;
                        transIcon.SetParent(this.itemText.transform, false);
                        // The icon is placed horizontally after the rendered text, measured by
                        // GetTextWith with a 32-unit offset.
                        transIcon.localPosition = new Vector3(this.GetTextWith(32f, this.itemText), 0f, 0f);
                    }, base.gameObject);
                    break;
                }
            case LogUIItemType.ITEM:
                {
                    string arg2 = args[1].ToString();
                    string arg3 = args[2].ToString();
                    string arg4 = args[3].ToString();
                    this.itemText.text = String.Format(LocalizationManager.instance.GetString("LOGUI_MSG_ITEM", false), arg2, arg3);
                    ResourceManager.instance.LoadGameObject<Transform>("ItemIcon/" + arg4, delegate (Transform transIcon)
                    {
                        this.tmpIcon = transIcon.gameObject;
                        transIcon.SetParent(this.itemText.transform, false);
                        transIcon.localPosition = new Vector3(this.GetTextWith(32f, this.itemText), 0f, 0f);
                        transIcon.localScale = new Vector3(0.5f, 0.5f, 1f);
                    }, base.gameObject);
                    break;
                }
            case LogUIItemType.WEAPON:
                {
                    string arg5 = args[1].ToString();
                    string arg6 = args[2].ToString();
                    this.itemText.text = String.Format(LocalizationManager.instance.GetString("LOGUI_MSG_WEAPON", false), arg5);
                    ResourceManager.instance.LoadGameObject<Transform>("WeaponIcon/" + arg6, delegate (Transform transIcon)
                    {
                        this.tmpIcon = transIcon.gameObject;
                        transIcon.SetParent(this.itemText.transform, false);
                        transIcon.localPosition = new Vector3(this.GetTextWith(32f, this.itemText), 0f, 0f);
                        transIcon.localScale = new Vector3(0.3f, 0.3f, 1f);
                    }, base.gameObject);
                    break;
                }
            default:
                Debug.LogError("AddLog: error type, args[0]=" + args[0]);
                break;
        }
    }

    private void OnEnable()
    {
        // Resets state left by the last fade, since pooled objects are re-enabled, and starts the
        // 5 s auto-fade timer.
        this.canvasGroup.alpha = 1f;
        this.isProcessDisable = false;
        coroutineStartDelayDisableItem = Timing.RunCoroutine(StartDelayDisableItem());
    }

    private void OnDisable()
    {
        // Both timers are stopped so a disabled item can't fade or return itself to the pool
        // later; it is then returned right away.
        Timing.KillCoroutines(coroutineStartDelayDisableItem);
        Timing.KillCoroutines(coroutineStartDisableItem);
        DisableGameObject();
    }

    private void DisableGameObject()
    {
        // The null check and clear make the return to the pool happen at most once per Setup, even
        // if both the fade and OnDisable reach here.
        if (this.goData != null)
        {
            GameObjectPoolManager.instance.DisableGameObject(this.goData);
            this.goData = null;
        }
    }

    public void DisableItem()
    {
        coroutineStartDisableItem = Timing.RunCoroutine(StartDisableItem());
    }

    private IEnumerator<float> StartDelayDisableItem()
    {
        yield return Timing.WaitForSeconds(5f);
        coroutineStartDisableItem = Timing.RunCoroutine(StartDisableItem());
    }

    private IEnumerator<float> StartDisableItem()
    {
        // Whichever path starts first wins; the other exits, so the fade and the pool return run
        // once.
        if (isProcessDisable)
        {
            yield break;
        }
        isProcessDisable = true;
        LeanTween.alphaCanvas(this.canvasGroup, 0f, 0.3f);
        // Waits slightly longer than the 0.3 s fade before returning to the pool.
        yield return Timing.WaitForSeconds(0.35f);
        DisableGameObject();
    }

    /// <summary>
    /// Estimates the icon x as zeroPoint + itemSize + the sum of glyph advances at size 30,
    /// stopping at the first full-width space. For example, with itemSize 32 it starts from -184.
    /// </summary>
    private float GetTextWith(float itemSize, Text p_text)
    {
        Text text = p_text;
        Font font = text.font;
        // Glyphs must be requested into the font texture before GetCharacterInfo can report their
        // advances.
        font.RequestCharactersInTexture(text.text, 30, FontStyle.Normal);
        float num = zeroPoint + itemSize;
        foreach (char c in text.text)
        {
            if (c == '　')
            {
                break;
            }
            CharacterInfo characterInfo;
            font.GetCharacterInfo(c, out characterInfo, 30);
            num += (float)characterInfo.advance;
        }
        return num;
    }
}
