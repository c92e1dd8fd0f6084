/*
 * Shows a detail panel for one partner and runs its summon, rank-up, equip or unequip, and
 * full-art viewing. Setup reads the partner's static row, the player's unlock record and card
 * count, and the rankup table. It then fills either the rank-0 summon view or the ranked view with
 * attack, card progress and skill locks. Models and icons load asynchronously into tmp fields, so
 * the next Setup can destroy them. Summon and rank-up spend cards through SeniaPlayerData, call
 * Setup again to redraw, and send events; closing clears the owning PartnerItemUI's highlight and
 * unloads cached assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartnerInfoUI : ZalvanoUIBase
{
	//
	//	const
	//

	private const int DESC_MAX_LENGTH = 13;

	private const string SOUNDFX_PARTNER_RANK_UP = "lvup_general";
	private const string PARTNER_RANK_UP_EFFECT = "partner_rankup";
	private const string PARTNERSKILLICON = "PartnerSkillIcon/";

	private const string L10N_UI_PARTNER_INFO_RANK_UNLOCK = "UI_PARTNER_INFO_RANK_UNLOCK";
	
	
	//
	//	ref
	//

	public GameObject imageRank0Bg;
	public Text textSource;		// rank=0的夥伴的介紹文字

	public Text textName;
	public Transform iconPos;
	public Image iamgeStar;
	public Sprite[] listSpriteStar;
	public Text textRank;
	public Slider sliderCard;
	public Text textCardCount;
	public GameObject imageBg;

	public Transform transElement;
	public Text textAtkCurrent;

	public Text textSkillName_0;
	public Text textSkillDes_0;
	public Transform skillIcon_0;
	public GameObject imageSkillLock_0;	// 遮罩圖片
	public Text textSkillLock_0;	// 遮罩文字

	public Text textSkillName_1;
	public Text textSkillDes_1;
	public Transform skillIcon_1;
	public GameObject imageSkillLock_1;
	public Text textSkillLock_1;

	public Text textRemoveBtn;
	public GameObject buttonSummon;
	public GameObject buttonRankup;
	public GameObject buttonRemove;

	public Button buttonTachie;
	public Button buttonTachieBg;

	public static readonly Vector3 ELEMENT_POS = new Vector3(-65.0f, -50.0f, 0.0f);

	private const string UI_PARTNER_INFO_REMOVE = "UI_PARTNER_INFO_REMOVE";
	private const string PARTNERUI_BATTLE = "PARTNERUI_BATTLE";
	//
	//	var
	//
	private readonly int HASH_ANIM_PT_IDLE = Animator.StringToHash("anim_pt_idle");

	/// <summary>
	/// Maps card id to the static partner row; it is fetched again on each Setup.
	/// </summary>
	private Dictionary< int, PartnerData > partnerTable;
	private PartnerRankupTable partnerRankupTable;

	/// <summary>
	/// The player's unlock record for the shown partner; it stays null until the partner is
	/// summoned, and OnClickRankupBtn refuses to run without it.
	/// </summary>
	private SeniaPartnerData currentSeniaPartnerData;
	private PartnerItemUI partnerItemUI;
	/// <summary>
	/// Static row of the shown partner; every click handler reads it after Setup has set it.
	/// </summary>
	private PartnerData currentPartnerData;

	private GameObject tmpPartnerIcon;	// 臨時讓Animator關閉的夥伴GameObject
	/// <summary>
	/// Skill icons from the last Setup; each is destroyed before the next load, so a redraw after
	/// summon or rank-up replaces icons instead of stacking them.
	/// </summary>
	private GameObject tmpSkillIcon_0;
	private GameObject tmpSkillIcon_1;

	public GameObject fullInfoWindow;
	public RectTransform fullInfoBg;
	public Text fullInfoName;
	public Text fullInfoDesc;

	//
	//
	//


	public void Setup( PartnerData data, PartnerItemUI partnerItemUI )
	{
		Debug.Log("!! PartnerInfoUI Setup =========");
		// A null partner is logged and returns at once; every later handler depends on
		// currentPartnerData being set here.
		if ( data == null )
		{
			Debug.LogError( "PartnerInfoUI" );
			return;
		}

		// OnCloseUI removes this handler when the menu closes all sub panels.
		EventManager.instance.RegisterEvent( EventManager.EventID.MenuUiCloseAllSub, OnCloseUI );
		partnerTable = TableManager.instance.GetLoadedTable< PartnerTable >( "partner" ).dicTableData;
		partnerRankupTable = TableManager.instance.GetLoadedTable< PartnerRankupTable >( PARTNER_RANK_UP_EFFECT );
		this.partnerItemUI = partnerItemUI;

		// Rank 0 means not summoned: with no unlock record the rank stays 0, and needCardCount
		// below becomes the summon cost.
		int rank = 0;
		currentSeniaPartnerData = SeniaPlayerData.instance.GetUnlockPartnerData( data.cardid );
		if ( currentSeniaPartnerData != null )
		{
			rank = currentSeniaPartnerData.rank;
		}

		currentPartnerData = partnerTable[ data.cardid ];
		textName.text = currentPartnerData.name;
		// star is 1-based, so a 3-star partner uses listSpriteStar[2].
		iamgeStar.sprite = listSpriteStar[ currentPartnerData.star - 1 ];
		// Removes the model from a previous Setup before loading the new one.
		Destroy( tmpPartnerIcon );
		// The load finishes in a callback, so tmpPartnerIcon is only updated once the model has
		// arrived.
		LoadGameObject< Transform >("BattlePartner/" +currentPartnerData.model, (Transform icon)=>{
			SpriteRenderer iconSprite = icon.GetComponent<SpriteRenderer>();
			// All sprites under the model get sorting order 1, then the root sprite is raised to 2
			// so it draws above its children.
			SeniaUtility.SetAllSpriteSortingOrder(iconSprite, 1);
			iconSprite.sortingOrder = 2;

			icon.GetComponent<Animator>().Play( HASH_ANIM_PT_IDLE );	// 播放跳動

			icon.SetParent( iconPos, false );
            // Puts the model and its children on the same layer as their UI anchor.
            SeniaUtility.SetAllGameObjectLayer(icon.gameObject, iconPos.gameObject.layer);

			PartnerAnimController partnerAnimController = icon.GetComponent<PartnerAnimController>();
			// A zero offset keeps iconPos where it is; a non-zero one moves iconPos itself, not
			// the model.
			if ( partnerAnimController.partnerUiOffset != Vector3.zero )
			{
				iconPos.localPosition = partnerAnimController.partnerUiOffset;
			}

			tmpPartnerIcon = icon.gameObject;
		});

		// Cards needed to go from this rank to the next at this star level; -1 is treated as max
		// rank.
		int needCardCount = partnerRankupTable.GetRankupCardCount( rank, currentPartnerData.star );
		int currentCardCount = SeniaPlayerData.instance.GetItemCount( currentPartnerData.cardid );

		if ( rank == 0 )
		{
			imageRank0Bg.SetActive( true );
			buttonSummon.SetActive( true );
			// The table stores line breaks as a backslash followed by n; this turns them into real
			// newlines.
			textSource.text = currentPartnerData.sourceDes.Replace( @"\n", "\n" );

			if ( currentSeniaPartnerData == null )	//條件修正為還沒有召喚過
			{
				buttonSummon.GetComponent<Button>().interactable = ( currentCardCount >= needCardCount );	// 判斷是否可以升Rank
			}
		}
		else
		{
			// Ranked view: turns on the rank label, card slider and the equip and rank-up buttons,
			// and turns off the summon view.
			imageBg.SetActive( true );
			textRank.transform.parent.gameObject.SetActive( true );
			sliderCard.gameObject.SetActive( true );
			imageRank0Bg.SetActive( false );
			buttonSummon.SetActive( false );
			buttonRemove.SetActive( true );
			buttonRankup.SetActive( true );
			textRank.text = rank.ToString();

			// A null load result is ignored.
			LoadGameObject< Transform >("ElementIcon/" +currentPartnerData.element.ToString(), (Transform icon)=>{
				if( null != icon )
				{
					icon.SetParent( transElement, false );
				}	
			});

			// Attack is the table base times atkmod, rounded half up by adding 0.5 before the int
			// cast; for example, base 101 with atkmod 1.5 gives 151.5 + 0.5 = 152.
			textAtkCurrent.text = ( (int)( partnerRankupTable.GetPartnerAtk( rank, currentPartnerData.star ) * currentPartnerData.atkmod + 0.5f ) ).ToString();

			// One button both equips and unequips, so its label follows whether this partner is
			// the current one.
			if ( SeniaPlayerData.instance.CurrentPartnerID == data.cardid )	// 當前夥伴
			{
				textRemoveBtn.text = LocalizationManager.instance.GetString( UI_PARTNER_INFO_REMOVE );
			}
			else
			{
				textRemoveBtn.text = LocalizationManager.instance.GetString( PARTNERUI_BATTLE );
			}

			// -1 from the rankup table marks max rank: full slider and no rank-up.
			if ( needCardCount == -1 )
			{
				textCardCount.text = "Max Rank";
				sliderCard.value = 1;
				buttonRankup.GetComponent<Button>().interactable = false;
			}
			else
			{
				textCardCount.text = string.Format( "{0}/{1}", currentCardCount, needCardCount );
				// For example, 3 of 5 cards gives 0.6; holding more cards than needed gives a
				// ratio above 1, which the slider clamps to its range.
				sliderCard.value = (float)currentCardCount / (float)needCardCount;
				buttonRankup.GetComponent<Button>().interactable = ( currentCardCount >= needCardCount );	// 判斷是否可以升Rank
			}

			// A skill stays masked while the rank is below its unlock rank; for example, rank 2
			// with skill1getrank 3 shows the lock, with 3 filled into the localized format.
			if ( rank < currentPartnerData.skill1getrank )
			{
				imageSkillLock_0.SetActive( true );
				textSkillLock_0.text = string.Format( LocalizationManager.instance.GetString( L10N_UI_PARTNER_INFO_RANK_UNLOCK ), 
					currentPartnerData.skill1getrank );
			}
			else
			{
				imageSkillLock_0.SetActive( false );
				textSkillLock_0.text = string.Empty;
			}

			if ( rank < currentPartnerData.skill2getrank )
			{
				imageSkillLock_1.SetActive( true );
				textSkillLock_1.text = string.Format( LocalizationManager.instance.GetString( L10N_UI_PARTNER_INFO_RANK_UNLOCK ), 
					currentPartnerData.skill2getrank );
			}
			else
			{
				imageSkillLock_1.SetActive( false );
				textSkillLock_1.text = string.Empty;
			}
		}

		// Skill names, descriptions and icons are filled for both views; descriptions are cut to
		// DESC_MAX_LENGTH and have backslashes removed.
		textSkillName_0.text = currentPartnerData.skill1name;
		textSkillDes_0.text = GetCutString( currentPartnerData.skill1des ).Replace("\\", string.Empty);
		Destroy( tmpSkillIcon_0 );

		LoadGameObject< RectTransform >( PARTNERSKILLICON + currentPartnerData.skill1icon, (RectTransform icon)=>{
			icon.SetParent( skillIcon_0, false );
			tmpSkillIcon_0 = icon.gameObject;
		});

		textSkillName_1.text = currentPartnerData.skill2name;
		textSkillDes_1.text = GetCutString( currentPartnerData.skill2des ).Replace("\\", string.Empty);
		Destroy( tmpSkillIcon_1 );
		LoadGameObject< RectTransform >( PARTNERSKILLICON + currentPartnerData.skill2icon, (RectTransform icon)=>{
			icon.SetParent( skillIcon_1, false );
			tmpSkillIcon_1 = icon.gameObject;
		});

		// A tachie value of "0" means the partner has no full art, so the show button is hidden.
		if ( currentPartnerData.tachie == "0" )
		{
			buttonTachie.gameObject.SetActive( false );
		}

		// Tells the tutorial this panel has been filled; the icon loads above may still be
		// pending.
		TutorialManager.instance.TargetUIloadingComplete = true;

	    //   添加 gameobject的名称输出
		OnShowChild(base.transform);
		//   文本输出
		OnShowText(base.transform);
		// Runs after the lock texts are filled, so it rewrites the localized second-skill lock
		// text by replacing Rank with the Chinese word for level, then sets the first Text found
		// under this panel to that word.
		transform.Find("Image_skill_bg_1/iamge_lock_1").GetComponentInChildren<Text>().text = transform.Find("Image_skill_bg_1/iamge_lock_1").GetComponentInChildren<Text>().text.Replace("Rank", "等级");
		base.transform.GetComponentInChildren<Text>().text = "等级";
	}


	public void OnClickRemoveBtn()
	{
		// 主動夥伴為0，原來沒有夥伴，直接穿上
		// 主動夥伴!=0 但與此夥伴不同，就切換夥伴
		// 不然代表此夥伴就是目前夥伴，卸下

		if ( SeniaPlayerData.instance.CurrentPartnerID == 0 )
		{
			SeniaPlayerData.instance.CurrentPartnerID = currentPartnerData.cardid;
		}
		else if ( SeniaPlayerData.instance.CurrentPartnerID != currentPartnerData.cardid )
		{
			SeniaPlayerData.instance.CurrentPartnerID = currentPartnerData.cardid;
		}
		else
		{
			SeniaPlayerData.instance.CurrentPartnerID = 0;
		}

		// Analytics record only equips, not unequips.
		if ( SeniaPlayerData.instance.CurrentPartnerID != 0 )
		{
	ZalvanoAnalyticsManager.LogSetPartner( SeniaPlayerData.instance.CurrentPartnerID.ToString() );
		}

		// PartnerItemUI entries listen for SetCurrentPartner to refresh their current-partner
		// marker; the event is sent before this panel closes.
		EventManager.instance.SendEvent( EventManager.EventID.SetCurrentPartner );

		OnClickCloseBtn();
	}


	/// <summary>
	/// Releases the model asset, stops the model's animation and fades it out over 0.13 s, then
	/// clears the list entry's highlight before the base close.
	/// </summary>
	public override void OnClickCloseBtn()
	{
	    SoundManager.instance.PlaySound( SOUNDFX_BTN_SOUND_CLICK );
		ResourceManager.instance.UnloadCache( "BattlePartner/" +currentPartnerData.model );
		if ( tmpPartnerIcon != null)
		{
			tmpPartnerIcon.GetComponent<Animator>().enabled = false;
			LeanTween.alpha(tmpPartnerIcon, 0, 0.13f );	// 避免閃爍現象
		}
		// partnerItemUI is the list entry that opened this panel, stored by Setup.
		partnerItemUI.SetHighlightFrame( false );

		base.OnClickCloseBtn();
	}


	// 召喚夥伴
	public void OnClickSummonBtn()
	{
	    // Summoning always costs the rank-0 amount for this star level.
	    int currentCardCount = SeniaPlayerData.instance.GetItemCount( currentPartnerData.cardid );
		int needCardCount = partnerRankupTable.GetRankupCardCount( 0, currentPartnerData.star );

		if ( currentCardCount >= needCardCount )
		{
			// Cards are spent before unlocking, by adding a negative count; for example, 10 held
			// and 5 needed leaves 5.
			SeniaPlayerData.instance.AddItemCount( currentPartnerData.cardid, -needCardCount );
			// A fresh lookup that shadows the field, so the branch below sees the current record
			// instead of the one cached by Setup.
			SeniaPartnerData currentSeniaPartnerData = SeniaPlayerData.instance.GetUnlockPartnerData( currentPartnerData.cardid );

			if ( currentSeniaPartnerData == null )
			{
				// First summon: unlock the partner, refresh skill buffs, open the skill popup with
				// true, save the tutorial step and set the home tip target.
				SeniaPlayerData.instance.UnlockPartner( currentPartnerData.cardid );
			    //***** PARTNER SKILL
			    EventManager.instance.SendEvent( EventManager.EventID.UpdatePartnerSkillBuff );

				UIManager.instance.OpenUI< SkillUnlockUI >( "UI/ui_skillunlock", (ui)=>{
					ui.Setup( currentPartnerData, true );
				});
				TutorialManager.instance.SaveTutorial( TutorialManager.TUTORIAL_STATE.SUMMON_PARTNER );

				TipManager.instance.SaveHomeSettingTarget( currentPartnerData.cardid );
			}
			else	// 表格有問題才會進來，召喚夥伴能進來代表之前不曾解鎖過
			{
				Debug.Log("有rank=0的夥伴在已解鎖資料裡, 直接用原本的資料升rnak");
				currentSeniaPartnerData.rank += 1;
			    //***** PARTNER SKILL
			    EventManager.instance.SendEvent( EventManager.EventID.UpdatePartnerSkillBuff );
			}

			SoundManager.instance.PlaySound( SOUNDFX_BTN_SOUND_CLICK );
			// Redraws with the new state; Setup looks up the unlock record again, so the panel
			// switches to the ranked view.
			Setup( currentPartnerData, partnerItemUI );

		    EventManager.instance.SendEvent( EventManager.EventID.PartnerRankup, currentPartnerData.cardid );

            // 換顯示
			TipManager.instance.CheckPartnerCardState();
		}
		else
		{
			Debug.Log( "卡片不足" );
		}
	}


	// 升Rank
	public void OnClickRankupBtn()
	{
		if ( currentSeniaPartnerData == null )
		{
			Debug.LogError( "OnClickRankupBtn: 未召喚的夥伴不能升rank" );
			return;
		}

		int cardid = currentSeniaPartnerData.id;
		int currentRank = currentSeniaPartnerData.rank;
		int currentCardCount = SeniaPlayerData.instance.GetItemCount( currentPartnerData.cardid );
		int needCardCount = partnerRankupTable.GetRankupCardCount( currentRank, currentPartnerData.star );

		// -1 is max rank; Setup also disables the rank-up button in that case.
		if ( needCardCount == -1 )
		{
			Debug.Log( "Max Rank" );
		}
		else if ( currentCardCount >= needCardCount )
		{
			SoundManager.instance.PlaySound( SOUNDFX_PARTNER_RANK_UP );
			EventManager.instance.SendEvent( EventManager.EventID.PlayParticle, PARTNER_RANK_UP_EFFECT );

			// Cards are spent and the rank raised before Setup, so the redraw shows the new rank
			// and the next cost.
			SeniaPlayerData.instance.AddItemCount( cardid, -needCardCount );
			currentSeniaPartnerData.rank++;
			Setup( currentPartnerData, partnerItemUI );

			EventManager.instance.SendEvent( EventManager.EventID.UpdatePartnerSkillBuff );

			EventManager.instance.SendEvent( EventManager.EventID.PartnerRankup, currentPartnerData.cardid );
		    
		    // Rank rises by one per click, so this equality is met once, when the second skill
		    // unlocks.
		    if ( currentSeniaPartnerData.rank == currentPartnerData.skill2getrank )
		    {
				UIManager.instance.OpenUI< SkillUnlockUI >( "UI/ui_skillunlock", (ui)=>{
					ui.Setup( currentPartnerData, false );
				});
		    }
		}
		else
		{
			Debug.Log( "卡片不足" );
		}
	}

	public void OnClickShowTachieBtn()
	{
		if ( currentPartnerData.tachie != "0" )
		{
			// The background shows with its button disabled while the art loads, so it cannot be
			// closed mid-load; the callback enables it again.
			buttonTachieBg.gameObject.SetActive( true );
			buttonTachieBg.enabled = false;

			LoadGameObject< CharacterTachieController >("Tachie/" + currentPartnerData.tachie, (CharacterTachieController tachie)=>{
				if ( tachie == null )
				{
					buttonTachieBg.gameObject.SetActive( false );
					Debug.LogError( "table有設立繪,asset無立繪" );
					return;
				}
				tachie.EnableAnimator( false );
				tachie.transform.SetParent( buttonTachieBg.transform, false );	// true導致scale也變
				// The art is shown at a fixed 0.7 scale inside the panel.
				tachie.transform.localScale = new Vector3( 0.7f, 0.7f, 1 );
				buttonTachieBg.enabled = true;
			});
		}

	}

	public void OnClickCloseTachieBtn()
	{
		// Destroys the art instance loaded under the background, hides the background and drops
		// the cached asset.
		Destroy( buttonTachieBg.GetComponentInChildren<CharacterTachieController>().gameObject );
		buttonTachieBg.gameObject.SetActive( false );
		ResourceManager.instance.UnloadCache( "Tachie/" + currentPartnerData.tachie );
	}


	/// <summary>
	/// For example, a 20-character description returns its first 13 characters plus "...", 16 in
	/// all; 13 characters or fewer come back unchanged.
	/// </summary>
	private string GetCutString( string p_skillDesc )
	{
		if ( p_skillDesc.Length > DESC_MAX_LENGTH )
		{
			return string.Format( "{0}{1}", p_skillDesc.Substring( 0, DESC_MAX_LENGTH ), "...");
		}
		return p_skillDesc;
	}


	//active skill windows
	private float defaultBgWidth = 446;
	private float defaultBgHeight = 100;
	/// <summary>
	/// Fills the skill popup with the full, uncut text and grows the background past its 100 base
	/// height by the description's preferred height; for example, a preferredHeight of 60 gives 446
	/// by 160.
	/// </summary>
	private void OnActiveSkillInfoWindow(string p_name = "", string p_desc = "")
	{
		Vector2 newBagePos = new Vector2(-290, 80);
		fullInfoDesc.supportRichText = true;
		fullInfoName.text = p_name;

		string desStr = p_desc;
		fullInfoDesc.text = desStr.Replace(@"\n", "\n");
		fullInfoBg.sizeDelta = new Vector2(defaultBgWidth, defaultBgHeight + fullInfoDesc.preferredHeight);

		fullInfoWindow.SetActive(true);
	}

	/// <summary>
	/// Stops a second press from opening the window again until OnSkillBtnPressUp clears the flag.
	/// </summary>
	bool isDown = false;
	public void OnSkillBtnPressDown(int skillIdx)
	{
		if (isDown)
		{
			return;
		}
		isDown = true;
		// Index 0 is the first skill; any other index shows the second.
		if (skillIdx == 0)
		{
			OnActiveSkillInfoWindow(currentPartnerData.skill1name, currentPartnerData.skill1des);
		}
		else {
			OnActiveSkillInfoWindow(currentPartnerData.skill2name, currentPartnerData.skill2des);
		}

	}

	public void OnSkillBtnPressUp()
	{
		isDown = false;
		fullInfoWindow.SetActive(false);
	}

	/// <summary>
	/// Handles MenuUiCloseAllSub by unregistering itself, releasing the full-art cache and closing
	/// through the base, without the sound, fade and highlight reset done in OnClickCloseBtn.
	/// </summary>
	public void OnCloseUI( params object[] args )
	{
		EventManager.instance.UnRegisterEvent( EventManager.EventID.MenuUiCloseAllSub, OnCloseUI );
		ResourceManager.instance.UnloadCache( "Tachie/" + currentPartnerData.tachie );
		base.OnClickCloseBtn();
	}

    /// <summary>
    /// Logs each descendant's name with its parent's name, going depth-first.
    /// </summary>
    private void OnShowChild (Transform parent) //不知道是父对象还是子对象的
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Debug.Log("!!父对象的名字是"+parent.name+"子对象的名字是"+parent.GetChild(i).name);
            OnShowChild(parent.GetChild(i));//继续遍历子对象的子对象
        }
    }

    /// <summary>
    /// Logs the parent name, object name and text of every Text under tr.
    /// </summary>
    private void OnShowText(Transform tr)
    {
		var trt = tr.GetComponentsInChildren<Text>();
        for (int n = 0; n < trt.Length; n++)
        {
			Debug.Log("!!字体父对象的名字是：" + trt[n].transform.parent.name + "字体的名字是：" + trt[n].transform.name + "字体是" + trt[n].text);
		}
    }
}
