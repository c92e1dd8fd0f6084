/*
 * Builds one main-story map banner. setup stores the map, its prerequisite map, the player's
 * current map and a click callback, then starts a coroutine. The coroutine works out lock and
 * clear state from the player's cleared-map bit mask and fills the texts, banner art, reward icons
 * and state markers. OnClickBanner later reads the stored progress and the player's area IDs to
 * pick which area ID goes to the callback. It asks for confirmation first when the map is not the
 * one in progress.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class MainStoryUiUnit : MonoBehaviour
{
	/// <summary>
	/// Receives the chosen area ID; every click path in OnClickBanner ends by calling it, directly
	/// or through the confirm dialog.
	/// </summary>
	private MainStoryUiUnit.OnClickBannerCallback m_cb;

	private const string UI_ITEMICON = "ItemIcon/ui_itemicon";

	private const string BANNER_PATH = "MainStoryBanner/";

	private const string L10N_UI_MAIN_STORY_TEXT_LEVEL = "UI_MAIN_STORY_TEXT_LEVEL";

	private const string L10N_UI_MAIN_STORY_TEXT_UNLOCK = "UI_MAIN_STORY_TEXT_UNLOCK";

	private const string L10N_UI_MAIN_STORY_GO_TO_BATTLE = "UI_MAIN_STORY_GO_TO_BATTLE";

	private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

	/// <summary>
	/// Stays NEW unless the coroutine finds the map current (ING) or cleared (CLEAR); its integer
	/// value picks which objProgress marker is shown.
	/// </summary>
	private MainStoryUiUnit.ClearProgress progress;

	public Transform bannerPos;

	public Transform itemCardPos;

	public Text textMapName;

	public Text textLevel;

	public Text textLocker;

	public GameObject[] objLock;

	public GameObject[] objunLock;

	public GameObject[] objProgress = new GameObject[3];

	public Image imgTop;

	public Image imgTag;

	public Material greyMaterial;

	private MapData mapData;

	private MapData reqMapData;

	private int currentMap;

	private bool inRealm;

	/// <summary>
	/// Once true, OnClickBanner ignores clicks; locked banners set it during setup, and only the
	/// confirm dialog's cancel or a null callback sets it back to false.
	/// </summary>
	private bool isClick;

	private Color fontColor_grey = new Color(0.09803922f, 0.09803922f, 0.09803922f);

	public void setup(MapData p_mapData, MapData p_reqMapData, int p_currentMap, MainStoryUiUnit.OnClickBannerCallback p_cb, bool p_inRealm)
	{
		mapData = p_mapData;
		reqMapData = p_reqMapData;
		currentMap = p_currentMap;
		m_cb = p_cb;
		inRealm = p_inRealm;
		// The state work runs as a coroutine, so the fields below are filled after setup returns.
		Timing.RunCoroutine(StartSetUnit());
	}

	private IEnumerator<float> StartSetUnit()
	{
		bool isLock = true;
		long clearMap = SeniaPlayerData.instance.ClearMap;
		// A reqMapId of -1 means no prerequisite, so the map starts unlocked; otherwise bit
		// reqMapId of ClearMap must be set: reqMapId 3 gives reqBit 8, and ClearMap 10 (binary
		// 1010) & 8 equals 8, so the map unlocks.
		if (mapData.reqMapId != -1)
		{
			long reqBit = 1L << mapData.reqMapId;
			if ((clearMap & reqBit) == reqBit)
			{
				isLock = false;
			}
		}
		else
		{
			isLock = false;
		}
		// Being the current map wins over cleared state; a map that is neither stays at NEW.
		if (currentMap == mapData.mapid)
		{
			progress = MainStoryUiUnit.ClearProgress.ING;
		}
		else
		{
			long mapBit = 1L << mapData.mapid;
			if ((clearMap & mapBit) == mapBit)
			{
				progress = MainStoryUiUnit.ClearProgress.CLEAR;
			}
		}
		textMapName.text = mapData.name;
		textLevel.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_LEVEL, false), mapData.levelMin, mapData.levelMax);
		// The banner loads asynchronously, so the greying below uses the captured isLock once the
		// asset arrives.
		ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + mapData.banner, delegate(Transform banner)
		{
			if (banner != null)
			{
				banner.SetParent(bannerPos, false);
				if (isLock)
				{
					imgTop.enabled = false;
					imgTag.material = greyMaterial;
					banner.GetComponent<Image>().material = greyMaterial;
					textMapName.GetComponent<Outline>().effectColor = fontColor_grey;
				}
			}
		}, null);
		if (!isLock)
		{
			Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
			for (int i = 0; i < mapData.itemids.Length; i++)
			{
				int itemIdx = mapData.itemids[i];
				// An item ID of -1 marks an empty reward slot and gets no icon.
				if (itemIdx != -1)
				{
					ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, delegate(ItemIconUI icon)
					{
						icon.transform.SetParent(itemCardPos, false);
						// The item is looked up only when the icon finishes loading, using the
						// table fetched above.
						ItemData itemData = itemTable[itemIdx];
						icon.Setup(itemData, -1, false, true);
					}, null);
				}
			}
			// The marker whose index equals progress is shown and the rest hidden: slots follow
			// the enum order NEW 0, ING 1, CLEAR 2, so CLEAR activates index 2.
			for (int i = 0; i < objProgress.Length; i++)
			{
				objProgress[i].SetActive((int)progress == i);
			}
		}
		else
		{
			// Blocks clicks on a locked banner and shows the prerequisite map's name in the unlock
			// hint.
			isClick = true;
			textLocker.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_UNLOCK, false), reqMapData.name);
			for (int i = 0; i < objLock.Length; i++)
			{
				objLock[i].SetActive(isLock);
			}
			for (int i = 0; i < objunLock.Length; i++)
			{
				objunLock[i].SetActive(!isLock);
			}
		}
		yield return Timing.WaitForOneFrame;
	}

	public void OnClickBanner()
	{
		if (isClick)
		{
			return;
		}
		isClick = true;
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		// With no current area (-1) the callback gets this map's own area at once, with no dialog.
		if (SeniaPlayerData.instance.CurrentAreaID == -1)
		{
			m_cb(mapData.areaid);
			return;
		}
		// Any map other than the one in progress asks for confirmation before calling back with
		// its area; cancelling re-enables clicks.
		if (progress != MainStoryUiUnit.ClearProgress.ING)
		{
			UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate(CommonInfoUI ui)
			{
				ui.Setup(string.Empty, LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_GO_TO_BATTLE, true), delegate
				{
					if (m_cb != null)
					{
						m_cb(mapData.areaid);
					}
					else
					{
						Debug.LogError("callback is null!");
						isClick = false;
					}
				}, delegate
				{
					Debug.Log("OnClickBtnCancel: cancel");
					isClick = false;
				});
			}, UIManager.TransferEffect.FADE, false);
		}
		else if (inRealm)
		{
			// For the map in progress, the last area is sent while in realm, otherwise the current
			// area.
			m_cb(SeniaPlayerData.instance.LastAreaID);
		}
		else
		{
			m_cb(SeniaPlayerData.instance.CurrentAreaID);
		}
	}

	public delegate void OnClickBannerCallback(int areaId);

	/// <summary>
	/// Enum order matters, because the values double as objProgress indexes.
	/// </summary>
	public enum ClearProgress
	{
		NEW,
		ING,
		CLEAR,
		COUNT
	}
}
