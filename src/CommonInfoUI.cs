/*
 * Yes/No dialog. Setup fills the localized button labels and texts and stores the callbacks. A
 * click plays a sound, closes the UI with a fade and hands the matching callback to the close.
 * isClick blocks any further click until the next Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CommonInfoUI : ZalvanoUIBase
{
    public delegate void CommonUICallback();

    public const string PATH_ASSET = "UI/ui_commonInfo";

    [SerializeField] protected Text textTitle;
    [SerializeField] protected Text textDesc;

    public Button YesBtn;
    public Button NoBtn;
    protected CommonUICallback YesBtnCb;
    protected CommonUICallback NoBtnCb;

    /// <summary>
    /// Guards both buttons, so only the first click after Setup closes the dialog and passes on a
    /// callback.
    /// </summary>
    bool isClick;
    public bool playSound = true;

    public virtual void Setup(string p_title,
            string p_desc = null,
            CommonUICallback p_YesBtnCb = null,
            CommonUICallback p_NoBtnCb = null)
    {
        YesBtn.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetString("COMMON_MSG_YES", false);
        // With no No callback the No button is hidden, so the dialog offers only Yes.
        if (p_NoBtnCb != null)
        {
            NoBtn.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetString("COMMON_MSG_CANCEL", false);
        }
        else
            NoBtn.gameObject.SetActive(false);

        textTitle.text = p_title;

        textDesc.text = p_desc;


        YesBtnCb = p_YesBtnCb;
        NoBtnCb = p_NoBtnCb;

        isClick = false;

        // During a tutorial the No button stays visible but cannot be clicked, which leaves Yes as
        // the only way out.
        if(TutorialManager.instance.IsDoingTutorial())
        {
            NoBtn.interactable = false;
        }
    }

    public void OnClickYesBtn()
    {
        Debug.Log("!$! CommonInfoUI OnClickYesBtn ========================");
        if (isClick == true)
        {
            return;
        }

        isClick = true;
        if (playSound == true)
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        }
        // The callback is wrapped in CloseUI's completion action instead of being called at click
        // time.
        UIManager.instance.CloseUI(gameObject, () =>
        {
            if (YesBtnCb != null)
            {
                YesBtnCb();
            }
        }, UIManager.TransferEffect.FADE);
    }

    public void OnClickNoBtn()
    {
        if (isClick == true)
        {
            return;
        }
        isClick = true;
        if (playSound == true)
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        }
        UIManager.instance.CloseUI(gameObject, () =>
        {
            if (NoBtnCb != null)
            {
                NoBtnCb();
            }
        }, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Calls the Yes callback directly, without sound, closing or the click guard.
    /// </summary>
    void InvokeYesBtnCb()
    {
        if (YesBtnCb != null)
            YesBtnCb();

    }
	
}
