/*
 * Lets the player pick a ranking flag from the flag table, shown twelve per page on a fixed set of
 * reused units. Setup starts a coroutine that builds the units and fills the first page. Paging
 * reruns the fill coroutine, which loads the flag images one at a time through the shared
 * tempSprite and goNext fields. Clicking a unit moves the highlight and stores the selection.
 * Confirming opens a free or Violet-costed dialog that writes the flag to player data, calls back
 * and closes.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class RankingFlagUI : ZalvanoUIBase
{
	private RankingTopUI.OnCloseRankingUICallback m_cb;

	private readonly string UI_RANKING_FLAG_CONFIRM = "UI_RANKING_FLAG_CONFIRM";

	private readonly string UI_RANKING_FLAG_COST_CONFIRM = "UI_RANKING_FLAG_COST_CONFIRM";

	private readonly int UNIT_COUNT_MAX = 12;

	private readonly string PAGE_STR = "页面 {0}/{1}";

	private readonly string FLAG_TITLE = "Flag/";

	/// <summary>
	/// Off-screen position used to hide both the close button and the selection highlight.
	/// </summary>
	private Vector3 outSidePos = new Vector3(10000f, 10000f, 0f);

	public Text textPage;

	public Button btnBefore;

	public Button btnNext;

	public Transform btnClose;

	public Transform selectImg;

	public RankingFlagUnit unit;

	public Transform unitParent;

	private List<RankingFlagUnit> units = new List<RankingFlagUnit>();

	private List<FlagData> flagTable;

	private int maxPage;

	private int nowPage = -1;

	private MovementEffects.CoroutineHandle coroutineOnStartSetUI;

	private MovementEffects.CoroutineHandle coroutineUpdateFlagUnitData;

	/// <summary>
	/// Null until a unit is clicked, and cleared on every page change, so confirm does nothing
	/// without a pick on the current page.
	/// </summary>
	private FlagData selectFlagData;

	private bool isFirstCreate;

	/// <summary>
	/// True while a page fill runs; the paging buttons return early until it clears.
	/// </summary>
	private bool isSetUnitRunning;

	/// <summary>
	/// Handshake with LoadFlagImg: the fill loop sets it false, starts a load, and waits each frame
	/// until the load callback sets it true and leaves the sprite in tempSprite.
	/// </summary>
	private bool goNext;

	private Sprite tempSprite;

	/// <summary>
	/// Stops both coroutines so no fill keeps touching units after the UI is disabled.
	/// </summary>
	private void OnDisable()
	{
		Timing.KillCoroutines(coroutineOnStartSetUI);
		Timing.KillCoroutines(coroutineUpdateFlagUnitData);
	}

	public void Setup(RankingTopUI.OnCloseRankingUICallback p_cb)
	{
		m_cb = p_cb;
		// A player with no flag yet must choose one: the close button is moved off-screen and
		// confirm takes the free path.
		isFirstCreate = SeniaPlayerData.instance.RankFlag == string.Empty;
		if (isFirstCreate)
		{
			btnClose.transform.localPosition = outSidePos;
		}
		coroutineOnStartSetUI = Timing.RunCoroutine(OnStartSetUI());
	}

	private IEnumerator<float> OnStartSetUI()
	{
		flagTable = TableManager.instance.GetLoadedTable<FlagTable>("flag").listTableData;
		// Ceiling of Count / 12: 25 flags give 25 % 12 = 1, so 2 + 1 = 3 pages.
		maxPage = flagTable.Count % UNIT_COUNT_MAX != 0 ? flagTable.Count / UNIT_COUNT_MAX + 1 : flagTable.Count / UNIT_COUNT_MAX;
		// Twelve units are created here and reused by every later page fill.
		for (int i = 0; i < UNIT_COUNT_MAX; i++)
		{
			RankingFlagUnit flagUnit = UnityEngine.Object.Instantiate<RankingFlagUnit>(unit, unitParent);
			flagUnit.gameObject.SetActive(true);
			units.Add(flagUnit);
		}
		coroutineUpdateFlagUnitData = Timing.RunCoroutine(UpdateFlagUnitData(0));
		yield return Timing.WaitForOneFrame;
	}

	private void OnClickFlagCB(FlagData flagData, Vector3 glow_pos)
	{
		selectImg.SetPositionAndRotation(glow_pos, Quaternion.identity);
		selectFlagData = flagData;
	}

	private void ClearSelectFlag()
	{
		selectImg.SetPositionAndRotation(outSidePos, Quaternion.identity);
		selectFlagData = null;
	}

	private IEnumerator<float> UpdateFlagUnitData(int p_page)
	{
		isSetUnitRunning = true;
		ClearSelectFlag();
		// Page indexes wrap: with 25 flags on page 2 of 3, next asks for page 3, 36 >= 25, so page
		// 0 shows; before from page 0 asks for -1 and shows page 2.
		if (p_page * UNIT_COUNT_MAX >= flagTable.Count)
		{
			nowPage = 0;
		}
		else if (p_page < 0)
		{
			nowPage = maxPage - 1;
		}
		else
		{
			nowPage = p_page;
		}
		// Shows the 1-based page number and the page total.
		textPage.text = string.Format(PAGE_STR, nowPage + 1, maxPage);
		int index = nowPage * UNIT_COUNT_MAX;
		int end = index + UNIT_COUNT_MAX;
		int unitIdx = 0;
		while (index < end)
		{
			// Slots past the table's end keep flagData null and start no load; goNext is still
			// true from the previous load, so the loop moves on and the unit blanks itself.
			FlagData flagData = null;
			if (index < flagTable.Count)
			{
				flagData = flagTable[index];
				goNext = false;
				ResourceManager.instance.Load(FLAG_TITLE + flagData.icon, new ResourceManager.LoadComplete<UnityEngine.Object>(LoadFlagImg));
			}
			while (!goNext)
			{
				yield return Timing.WaitForOneFrame;
			}
			// Each unit gets the flag's index in the whole table, not its slot on the page.
			units[unitIdx].Setup(index, tempSprite, flagData, new RankingFlagUI.ClickFlagCallback(OnClickFlagCB));
			unitIdx++;
			index++;
		}
		// The 0.2 s pause keeps paging blocked for the same span as each unit's fade-in.
		yield return Timing.WaitForSeconds(0.2f);
		isSetUnitRunning = false;
	}

	private void LoadFlagImg(UnityEngine.Object obj)
	{
		Texture2D texture = obj as Texture2D;
		// Wraps the whole texture in a sprite with a bottom-left pivot, then releases the waiting
		// fill loop.
		tempSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
		goNext = true;
	}

	public void OnClickBeforeBtn()
	{
		if (isSetUnitRunning)
		{
			return;
		}
		coroutineUpdateFlagUnitData = Timing.RunCoroutine(UpdateFlagUnitData(nowPage - 1));
	}

	public void OnClickNextBtn()
	{
		if (isSetUnitRunning)
		{
			return;
		}
		coroutineUpdateFlagUnitData = Timing.RunCoroutine(UpdateFlagUnitData(nowPage + 1));
	}

	public void OnClickConfirmBtn()
	{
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
		if (selectFlagData == null)
		{
			return;
		}
		UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate(CommonInfoUI ui)
		{
			ui.Setup(LocalizationManager.instance.GetString(UI_RANKING_FLAG_CONFIRM, false), null, delegate
			{
				SeniaPlayerData.instance.RankFlag = selectFlagData.id;
				m_cb(true);
				OnClickCloseBtn();
			}, delegate
			{
			});
		}, UIManager.TransferEffect.FADE, false);
	}

	private void OpenCostCreatUI()
	{
		if (selectFlagData == null)
		{
			return;
		}
		// A stored flag of "0" changes for free through the same dialog as a first pick; any other
		// stored flag costs rankChangeFlagCost Violet.
		if (SeniaPlayerData.instance.RankFlag != "0")
		{
			UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", delegate(CommonCostInfoUI ui)
			{
				// With too little Violet the dialog still opens, but its yes button is disabled.
				if ((long)SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.rankChangeFlagCost)
				{
					ui.YesBtn.interactable = false;
				}
				ui.Setup(string.Format(LocalizationManager.instance.GetString(UI_RANKING_FLAG_COST_CONFIRM, false), SeniaDefineScriptableObject.instance.rankChangeFlagCost), null, delegate
				{
					SeniaPlayerData.instance.RankFlag = selectFlagData.id;
					SeniaPlayerData playerData = SeniaPlayerData.instance;
					// The cost is taken only on yes, after the new flag is stored.
					playerData.Violet = (long)playerData.Violet - SeniaDefineScriptableObject.instance.rankChangeFlagCost;
					m_cb(true);
					OnClickCloseBtn();
				}, delegate
				{
				});
			}, UIManager.TransferEffect.FADE, false);
		}
		else
		{
			UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate(CommonInfoUI ui)
			{
				ui.Setup(LocalizationManager.instance.GetString(UI_RANKING_FLAG_CONFIRM, false), null, delegate
				{
					SeniaPlayerData.instance.RankFlag = selectFlagData.id;
					m_cb(true);
					OnClickCloseBtn();
				}, delegate
				{
				});
			}, UIManager.TransferEffect.FADE, false);
		}
	}

	public delegate void ClickFlagCallback(FlagData flagData, Vector3 glow_pos);
}
