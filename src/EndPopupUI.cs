/*
 * Two-page end popup. The first page shows messages 1 and 2 and a producer line. The first close
 * switches to a second page with messages 3 and 4, and the next close closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class EndPopupUI : ZalvanoUIBase
{
    public enum Type
    {
        CLEAR_STAGE = 0,
        AFTER_CLEAR,
        COUNT,
    }

    const string L10N_END_POPUP_UI_MSG1 = "END_POPUP_UI_MSG1";
    const string L10N_END_POPUP_UI_MSG2 = "END_POPUP_UI_MSG2";
    const string L10N_END_POPUP_UI_MSG3 = "END_POPUP_UI_MSG3";
    const string L10N_END_POPUP_UI_MSG4 = "END_POPUP_UI_MSG4";
    const string L10N_END_POPUP_UI_PRODUCER = "END_POPUP_UI_PRODUCER";


    Type type;

    public Image imgBanner;
    public Text txtMsgUp;
    public Text txtMsgDown;
    public Text txtMsgProducer;

    /// <summary>
    /// Indexed by Type, so the inspector needs one banner sprite per page, in enum order.
    /// </summary>
    public Sprite[] spriteBanner = new Sprite[(int)Type.COUNT];



    public void Setup(Type p_type)
    {
        type = p_type;

        imgBanner.sprite = spriteBanner[(int)type];

        switch (type)
        {
            case Type.CLEAR_STAGE:
                txtMsgUp.text = LocalizationManager.instance.GetString(L10N_END_POPUP_UI_MSG1, true);
                txtMsgDown.text = LocalizationManager.instance.GetString(L10N_END_POPUP_UI_MSG2, true);
                txtMsgProducer.text = LocalizationManager.instance.GetString(L10N_END_POPUP_UI_PRODUCER, true);
                break;

            case Type.AFTER_CLEAR:
                txtMsgUp.text = LocalizationManager.instance.GetString(L10N_END_POPUP_UI_MSG3, true);
                txtMsgDown.text = LocalizationManager.instance.GetString(L10N_END_POPUP_UI_MSG4, true);
                // Cleared so the producer line from the first page does not stay on the second.
                txtMsgProducer.text = string.Empty;
                break;
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        // type holds the page being shown, so closing the first page runs Setup again instead of
        // closing the popup.
        switch (type)
        {
            case Type.CLEAR_STAGE:
                Setup(Type.AFTER_CLEAR);
                break;

            case Type.AFTER_CLEAR:
            // Any other value also closes the popup.
            default:
                UIManager.instance.CloseUI(gameObject, null, UIManager.TransferEffect.FADE);
                break;
        }
    }
}
