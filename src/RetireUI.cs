/*
 * Retire dialog for a boss fight with two choices. Retire closes the dialog and signals
 * RetireUiBossBtn once the close animation ends. Continue opens a cost confirmation and, when
 * accepted, spends Violet and signals ContinueUiBossBtn. The price is read from
 * SeniaDefineScriptableObject each time it is used.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class RetireUI : ZalvanoUIBase
{
    [SerializeField] public Button costBtn;
    [SerializeField] public Text textCost;

    /// <summary>
    /// Set by the first confirmed continue so later callbacks return early and Violet is deducted
    /// only once.
    /// </summary>
    bool isClick = false;

    public int violetCost
    {
        get { return SeniaDefineScriptableObject.instance.continueCost; }
    }

    public void OnClickRetireBtn()
    {
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        UIManager.instance.CloseCurrentUI((() =>
        {
            EventManager.instance.SendEvent(EventManager.EventID.RetireUiBossBtn);
        }), UIManager.TransferEffect.ANIMATION);
    }

    public void OnClickContinueBtn()
    {
        UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", comp =>
        {
           
            // Yes stays disabled when the player holds fewer Violet than the cost, e.g. 4 held
            // against a cost of 5.
            comp.YesBtn.interactable = SeniaPlayerData.instance.Violet < violetCost ? false : true;

			string info = string.Format(LocalizationManager.instance.GetString("UI_RETIRE_COST_CONFIRM"), violetCost);
            comp.Setup(info, null, ContinueBtnCB, () =>
            {
                Debug.Log("OnClickBtnCancel: cancel");
            });
        }, UIManager.TransferEffect.FADE);
    }

    void ContinueBtnCB()
    {
        if (isClick)
            return;

        isClick = true;

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        OnClickCloseBtn();
        SeniaPlayerData.instance.Violet -= violetCost;

        EventManager.instance.SendEvent(EventManager.EventID.ContinueUiBossBtn);
    }
}
