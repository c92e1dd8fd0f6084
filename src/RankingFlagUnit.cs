/*
 * Shows one flag slot on a ranking flag page. Setup either blanks and disables the slot for a null
 * flag, or sets its sprite and fades it in. Clicking reports the flag and the slot's world
 * position so the page can move its highlight there.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class RankingFlagUnit : MonoBehaviour
{
	public Button btn;

	public Image imgFlag;

	public Image imgFrame;

	private int idx;

	private FlagData flagData;

	private RankingFlagUI.ClickFlagCallback m_cb;

	public void Setup(int p_idx, Sprite p_sprite, FlagData p_flagData, RankingFlagUI.ClickFlagCallback clickFlagCallback)
	{
		LeanTween.cancel(base.gameObject);
		if (p_flagData == null)
		{
			btn.interactable = false;
			imgFlag.sprite = null;
			imgFlag.color = Color.clear;
			imgFrame.color = Color.clear;
			return;
		}
		idx = p_idx;
		flagData = p_flagData;
		imgFlag.sprite = p_sprite;
		// Alpha rises from 0 to 1 over 0.2 s, and the frame copies the flag's color on each step.
		LeanTween.value(0f, 1f, 0.2f).setOnUpdate(delegate(float val)
		{
			imgFlag.color = new Color(1f, 1f, 1f, val);
			imgFrame.color = imgFlag.color;
		});
		btn.interactable = true;
		m_cb = clickFlagCallback;
	}

	public void OnClickFlagBtn()
	{
		if (m_cb != null)
		{
			m_cb(flagData, base.transform.position);
		}
	}
}
