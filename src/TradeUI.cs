/*
 * Lists the exchange entries for one tab. A coroutine destroys the previous entries, then clones
 * the entry template under the content transform once per exchange row for that tab key, pausing
 * 0.05 seconds between entries. Tab buttons highlight the chosen tab, enlarge its label and
 * restart the coroutine with that tab's key. Entries call back after a trade so that all counts
 * refresh.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class TradeUI : ZalvanoUIBase
{
    private const int fontSize_big = 32;
    private const int fontSize_small = 30;

    private List<TradeItemUI> tmpListTradeItemUI = new List<TradeItemUI>();

	public Transform content;

	public TradeItemUI tradeItemUI;

	public GameObject[] tags_active;

	public LocalizationText[] tags_name;

	private CoroutineHandle coroutineSetupItemUI;

	public void Setup()
	{
		// Stops any build still running so that two builds never interleave entries. Setup always
		// loads the first tab's key.
		Timing.KillCoroutines(this.coroutineSetupItemUI);
		this.coroutineSetupItemUI = Timing.RunCoroutine(this.StartSetupItemUI("platTrial"));
	}

	private IEnumerator<float> StartSetupItemUI(string tab)
	{
		ExchangeTable exchangeTable = TableManager.instance.GetLoadedTable<ExchangeTable>("exchange");
		List<ExchangeData> exchangeDataList = exchangeTable.GetListDataByKey(tab);
        // Old entries, including any from an interrupted build, are destroyed at the start of each
        // build.
        foreach (TradeItemUI oldTradeItem in this.tmpListTradeItemUI)
        {
            Destroy(oldTradeItem.gameObject);
        }
        this.tmpListTradeItemUI.Clear();

        foreach (ExchangeData exchangeData in exchangeDataList)
		{
			TradeItemUI tradeItem = Instantiate(this.tradeItemUI);
			tradeItem.transform.parent = this.content;
			tradeItem.transform.localScale = new Vector3(1f, 1f, 1f);

			tradeItem.Setup(exchangeData, UpdateListTradeItemCount);
            tmpListTradeItemUI.Add(tradeItem);

            yield return Timing.WaitForSeconds(0.05f);
		}
	}

    public void UpdateListTradeItemCount()
    {
        foreach(TradeItemUI tradeItemUI in tmpListTradeItemUI)
        {
            tradeItemUI.UpdateCount();
        }
    }

	public void OnClickTagBtn(int index)
	{
		for (int i = 0; i < this.tags_active.Length; i++)
		{
			// For example, index 1 activates tag 1 at size 32 and deactivates the others at size
			// 30, and tags_name must be at least as long as tags_active.
			bool active = (index == i);
			this.tags_active[i].SetActive(active);
			this.tags_name[i].fontSize = (active ? fontSize_big : fontSize_small);
		}

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        Timing.KillCoroutines(this.coroutineSetupItemUI);
		// An index outside 0 to 2 stops the current build and starts none.
		switch (index)
		{
		case 0:
			this.coroutineSetupItemUI = Timing.RunCoroutine(this.StartSetupItemUI("platTrial"));
			break;
		case 1:
			this.coroutineSetupItemUI = Timing.RunCoroutine(this.StartSetupItemUI("fairy"));
			break;
		case 2:
			this.coroutineSetupItemUI = Timing.RunCoroutine(this.StartSetupItemUI("chest"));
			break;
		}
	}

    public override void OnClickCloseBtn()
	{
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }

    /// <summary>
    /// Signature of the callback each entry invokes after a trade.
    /// </summary>
    public delegate void UpdateTrandeItemCount();
}
