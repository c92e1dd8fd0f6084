/*
 * Edits the player's ranking name: Setup prefills the input field, and confirm opens a dialog
 * whose yes button stores the text as RankId, calls back with true and closes. A player with no
 * name yet gets a hidden close button and a free confirmation; renaming costs rankChangeNameCost
 * Violet.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RankingInputUI : ZalvanoUIBase
{
	private RankingTopUI.OnCloseRankingUICallback m_cb;

	public Transform closeBtn;

	public InputField inputField;

	private readonly string UI_RANKING_NAME_CONFIRM = "UI_RANKING_NAME_CONFIRM";

	private readonly string UI_RANKING_NAME_COST_CONFIRM = "UI_RANKING_NAME_COST_CONFIRM";

	private readonly string UI_RANKING_DEFAULT_NAME = "UI_RANKING_DEFAULT_NAME";

	private bool isFirstCreate;

	public void Setup(RankingTopUI.OnCloseRankingUICallback p_cb)
	{
		m_cb = p_cb;
		isFirstCreate = SeniaPlayerData.instance.RankId == string.Empty;
		if (isFirstCreate)
		{
			closeBtn.transform.localPosition = new Vector3(10000f, 10000f);
			// Random.Range with int bounds excludes 10000, and the "0000" format pads to four
			// digits, so a roll of 42 appends 0042.
			inputField.text = LocalizationManager.instance.GetString(UI_RANKING_DEFAULT_NAME, false) + UnityEngine.Random.Range(0, 10000).ToString("0000");
		}
		else
		{
			inputField.text = SeniaPlayerData.instance.RankId;
		}
	}

	public void OnClickConfirmBtn()
	{
		// An empty field opens no dialog.
		if (inputField.text.Length < 1)
		{
			return;
		}
		if (isFirstCreate)
		{
			OpenFirstCreatUI();
		}
		else
		{
			OpenCostCreatUI();
		}
	}

	private void OpenFirstCreatUI()
	{
		UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate(CommonInfoUI ui)
		{
			// The chosen name leads the message on a colored line above the localized confirmation
			// text.
			StringBuilder message = new StringBuilder().Append("<color=#FFE27C>").Append(inputField.text).Append("</color>\n").Append(LocalizationManager.instance.GetString(UI_RANKING_NAME_CONFIRM, false));
			ui.Setup(message.ToString(), null, delegate
			{
				SeniaPlayerData.instance.RankId = inputField.text;
				m_cb(true);
				OnClickCloseBtn();
			}, delegate
			{
			});
		}, UIManager.TransferEffect.FADE, false);
	}

	private void OpenCostCreatUI()
	{
		UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", delegate(CommonCostInfoUI ui)
		{
			// Short on Violet, the dialog opens with yes disabled, so no name change or charge can
			// happen.
			if ((long)SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.rankChangeNameCost)
			{
				ui.YesBtn.interactable = false;
			}
			StringBuilder message = new StringBuilder().Append("<color=#FFE27C>").Append(inputField.text).Append("</color>\n").AppendFormat(LocalizationManager.instance.GetString(UI_RANKING_NAME_COST_CONFIRM, false), SeniaDefineScriptableObject.instance.rankChangeNameCost);
			ui.Setup(message.ToString(), null, delegate
			{
				SeniaPlayerData.instance.RankId = inputField.text;
				SeniaPlayerData playerData = SeniaPlayerData.instance;
				// Violet drops by the cost only when yes is pressed, after the new name is stored.
				playerData.Violet = (long)playerData.Violet - SeniaDefineScriptableObject.instance.rankChangeNameCost;
				m_cb(true);
				OnClickCloseBtn();
			}, delegate
			{
			});
		}, UIManager.TransferEffect.FADE, false);
	}
}
