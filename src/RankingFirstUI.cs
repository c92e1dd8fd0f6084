/*
 * Popup whose close button first invokes the callback stored by Setup, then runs the base close.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingFirstUI : ZalvanoUIBase
{
	private RankingFirstUI.CloseCB m_cb;

	public void Setup(RankingFirstUI.CloseCB p_cb)
	{
		m_cb = p_cb;
	}

	public override void OnClickCloseBtn()
	{
		m_cb();
		base.OnClickCloseBtn();
	}

	public delegate void CloseCB();
}
