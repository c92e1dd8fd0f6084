/*
 * One entry in the partner list: it shows the partner icon, card progress toward summon or the
 * next rank, tip badges and a current-partner marker, and it opens PartnerInfoUI when clicked.
 * Setup with a PartnerData handles unsummoned partners and hands summoned ones to the
 * SeniaPartnerData overload. Both overloads load the icon asynchronously into pt_parent and track
 * it in tmpPartnerIcon. The SetCurrentPartner event refreshes the marker, and SetHighlightFrame
 * moves a highlight object owned by PartnerUI onto or off this entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartnerItemUI : MonoBehaviour
{
	private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
	private const string PARTNERICON_UI = "PartnerIcon/pt_icon_ui";

	public Button button;

	public Slider slider;
	public Text textCardCount;
	public bool isCurrentPartner;
	public GameObject imageCurrentPartner;
	public GameObject imageTip_red;
	public GameObject imageTip_green;

	public Transform pt_parent;

	private PartnerData tmpPartnerData;
	private SeniaPartnerData tmpSeniaPartnerData;

	private GameObject tmpPartnerIcon;

	private Dictionary< int, PartnerData > partnerTable;
	private PartnerRankupTable partnerRankupTable;


    /// <summary>
    /// Caches both tables; the SeniaPartnerData Setup calls this itself if partnerTable is still
    /// null.
    /// </summary>
    void Awake()
	{
        partnerTable = TableManager.instance.GetLoadedTable< PartnerTable >( "partner" ).dicTableData;
		partnerRankupTable = TableManager.instance.GetLoadedTable< PartnerRankupTable >( "partner_rankup" );
	}


	private void Start()
	{
		Debug.Log("!! PartnerItemUI Start =======================");

		GGManager.Log("伙伴页面");
		GGManager.showAD(6);

		// OnDestroy unregisters this handler.
		EventManager.instance.RegisterEvent( EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner );

		//檢索gameobj名称
		OnShowChild(transform);
		//检索文本
		OnShowText(transform);

		Debug.Log("!! end PartnerItemUI Start =======================");
	}


	private void OnDestroy()
	{
		EventManager.instance.UnRegisterEvent( EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner );
	}


	// 升Rank使用
	public void Setup( PartnerData data, bool needReloadObj )
	{
		tmpPartnerData = data;
		// A local lookup; only the other overload sets the tmpSeniaPartnerData field.
		SeniaPartnerData tmpSeniaPartnerData = SeniaPlayerData.instance.GetUnlockPartnerData( data.cardid );

		if ( tmpSeniaPartnerData == null )
		{
			// Not summoned: progress uses the rank-0 cost, and the red tip shows when there are
			// enough cards to summon.
			PartnerData partnerData = partnerTable[ data.cardid ];
			SetHighlightFrame( false );
			imageTip_green.SetActive( false );

			if ( needReloadObj )
			{
				Destroy( tmpPartnerIcon );
				// The icon is set up with true for an unsummoned partner and is given this entry's
				// button.
				ResourceManager.instance.LoadGameObject< PartnerIconUI >( PARTNERICON_UI, (PartnerIconUI icon)=>{
					icon.transform.SetParent( pt_parent, false );
					icon.Setup( partnerData, button, true );
					tmpPartnerIcon = icon.gameObject;
				}, null );
			}

			int needCardCount = partnerRankupTable.GetRankupCardCount( 0, partnerData.star );
			int currentCardCount = SeniaPlayerData.instance.GetItemCount( data.cardid );
			textCardCount.text = string.Format( "{0}/{1}", currentCardCount, needCardCount );
			// For example, 2 of 5 cards gives 0.4.
			slider.value = (float)currentCardCount / (float)needCardCount;

			if ( currentCardCount >= needCardCount )
			{
				imageTip_red.SetActive( true );
			}
			else
			{
				imageTip_red.SetActive( false );
			}
		}
		else
		{
			// Summoned partners are drawn by the SeniaPartnerData overload.
			Setup( tmpSeniaPartnerData, needReloadObj );
		}

	}


	public void Setup( SeniaPartnerData data, bool needReloadObj )
	{
		// Null clears the entry and both data fields, so OnSetCurrentPartner hides the marker and
		// OnPartnerRankup does nothing.
		if ( data == null )
		{
			Debug.Log( "current partner is empty" );
			Destroy( tmpPartnerIcon );
			tmpPartnerIcon = null;

            slider.value = 0;
            textCardCount.text = string.Empty;

			tmpSeniaPartnerData = null;
			tmpPartnerData = null;
			imageTip_red.SetActive( false );
			imageTip_green.SetActive( false );
			imageCurrentPartner.SetActive( false );
			return;
		}
		tmpSeniaPartnerData = data;

		if ( partnerTable == null )
		{
			Debug.LogWarning( "table unset" );
			Awake();
		}

		int cardid = tmpSeniaPartnerData.id;
		tmpPartnerData = partnerTable[ cardid ];
		SetHighlightFrame( false );
		imageTip_red.SetActive( false );

		if ( needReloadObj == true )
		{
			Destroy( tmpPartnerIcon );
			ResourceManager.instance.LoadGameObject< PartnerIconUI >( PARTNERICON_UI, (PartnerIconUI icon)=>{
				icon.transform.SetParent( pt_parent, false );
				icon.Setup( tmpPartnerData, button, false );	// 是否可按
				tmpPartnerIcon = icon.gameObject;

				// The marker is refreshed once the icon is in place.
				OnSetCurrentPartner( null );
			}, null );
		}

		int needCardCount = partnerRankupTable.GetRankupCardCount( tmpSeniaPartnerData.rank, tmpPartnerData.star );
		// -1 is max rank: full slider and no green tip.
		if ( needCardCount == -1 )
		{
			textCardCount.text = "Max Rank";
			slider.value = 1;
			imageTip_green.SetActive( false );
		}
		else
		{
			int currentCardCount = SeniaPlayerData.instance.GetItemCount( cardid );
			textCardCount.text = string.Format( "{0}/{1}", currentCardCount, needCardCount );
			slider.value = (float)currentCardCount / (float)needCardCount;

			// The green tip means a rank-up is affordable.
			if (currentCardCount >= needCardCount)
			{
				imageTip_green.SetActive( true );
			}
			else
			{
				imageTip_green.SetActive( false );
			}
		}
	}


	// 隨便寫
	public void SetHighlightFrame( bool enable )
	{
		// Enabling puts the highlight under this entry's icon at sibling index 2, so
		// tmpPartnerIcon must already be loaded; disabling returns it under PartnerUI.
		if ( enable == true )
		{
			PartnerUI.instance.imageHighlight.SetActive( true );
			PartnerUI.instance.imageHighlight.transform.SetParent( tmpPartnerIcon.transform, false );
			PartnerUI.instance.imageHighlight.transform.SetSiblingIndex( 2 );
		}
		else
		{
			PartnerUI.instance.imageHighlight.SetActive( false );
			PartnerUI.instance.imageHighlight.transform.SetParent( PartnerUI.instance.transform, false );
		}
	}


	private void OnPartnerRankup( params object[] args )
	{
		if ( tmpPartnerData == null )
		{
			return;
		}
		// args[0] is the card id sent with PartnerRankup; only the matching entry redraws and
		// reloads its icon.
		if ( tmpPartnerData.cardid == (int)args[0] )
		{
			Setup( tmpPartnerData, true );
		}
	}


	private void OnSetCurrentPartner( params object[] args )
	{
		// An entry without partner data shows no marker.
		if ( tmpPartnerData != null && tmpPartnerData.cardid == SeniaPlayerData.instance.CurrentPartnerID )
		{
			imageCurrentPartner.SetActive( true );
			// Moved to the last sibling so it draws above its siblings.
			imageCurrentPartner.transform.SetAsLastSibling();
		}
		else
		{
			imageCurrentPartner.SetActive( false );
		}
	}


	// 開啟詳細資訊視窗
	public void OnClickIcon()
	{
		// Sound, highlight and panel setup run once the panel opens; this entry is passed in so
		// the panel can clear the highlight when it closes.
		UIManager.instance.OpenUI< PartnerInfoUI >("UI/ui_partner_info", (ui)=>{

		    SoundManager.instance.PlaySound( SOUNDFX_BTN_SOUND_CLICK );
			SetHighlightFrame( true );
			ui.Setup( tmpPartnerData, this );
		}, UIManager.TransferEffect.FADE );
	}
	//    添加 gaameObject的名称输出
    private void OnShowChild (Transform parent) //不知道是父对象还是子对象的
    {
        // Logs each descendant with its parent's name, going depth-first.
        for (int i = 0; i < parent.childCount; i++)
        {
            Debug.Log("!!父对象的名字是"+parent.name+"子对象的名字是"+parent.GetChild(i).name);
            OnShowChild(parent.GetChild(i));//继续遍历子对象的子对象
        }
    }

    private void OnShowText(Transform tr)
    {
		var trt = tr.GetComponentsInChildren<Text>();
        for (int n = 0; n < trt.Length; n++)
        {
			Debug.Log("!!字体父对象的名字是："+ trt[n].transform.parent.name+ "字体的名字是：" + trt[n].transform.name + "字体是" + trt[n].text);
		}
    }


}
