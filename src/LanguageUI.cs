/*
 * Shows a language picker in which the current language's button is disabled. Clicking another
 * button sets that language and refreshes the buttons. Closing reloads, through the loading UI,
 * into a scene named "Switch", but only when the language differs from the one captured at Start.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class LanguageUI : ZalvanoUIBase
{
    public Button[] btnList = null;

    /// <summary>
    /// Language captured at Start, compared on close to decide whether a scene reload is needed.
    /// </summary>
    private Language nowLanguage;

    private void Start()
    {
        this.nowLanguage = LocalizationManager.instance.CurrentLanguage;
        this.Setup();
    }

    private void Setup()
    {
        // Re-enables every button first, so only the current language's button ends up disabled
        // after each refresh.
        foreach (Button btn in btnList)
        {
            btn.interactable = true;
        }

        Language language = LocalizationManager.instance.CurrentLanguage;
        // Default has no button of its own, so it disables the button at index 3, which
        // OnClickLanguageBtn maps to English.
        if (language == Language.Default)
        {
            btnList[3].interactable = false;
        }
        else
        {
            // Indexes the button array by the enum's integer value, so the button order must
            // follow the enum order.
            btnList[(int)language].interactable = false;
        }
    }

    public void OnClickLanguageBtn(int index)
    {
        switch (index)
        {
            case 0:
                LocalizationManager.instance.SetLanguage(Language.Chinese_TW);
                break;
            case 1:
                LocalizationManager.instance.SetLanguage(Language.Chinese_CN);
                break;
            case 2:
                LocalizationManager.instance.SetLanguage(Language.Japanese);
                break;
            case 3:
                LocalizationManager.instance.SetLanguage(Language.English);
                break;
            case 4:
                LocalizationManager.instance.SetLanguage(Language.Korean);
                break;
            default:
                Debug.LogError("OnClickLanguageBtn: error index=" + index);
                break;
        }

        this.Setup();
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();

        if(nowLanguage != LocalizationManager.instance.CurrentLanguage)
        {
            UIManager.instance.CloseUI();
            Timing.RunCoroutine(this.OnStartChangeScene("Switch"));
        }
    }

    IEnumerator<float> OnStartChangeScene(string sceneName)
    {
        // Waits for the loading UI coroutine to finish before changing the scene.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI()));

        SceneManager.instance.ChangeScene(sceneName);
    }
}
