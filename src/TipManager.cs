/*
 * Works out which menu tips to show and broadcasts them through EventManager for MenuUITip
 * listeners. Each event carries a location, a TipType and an active flag. It is a
 * DontDestroyOnLoad singleton that is created on first access. Init caches the loaded tables once,
 * then runs every check in order. The character and partner checks run as MEC coroutines, and Init
 * waits for each one. The public Check* and Force* methods re-run single checks after game state
 * changes. The rune and home-setting checks read PlayerPrefs flags, where a stored 0 means the tip
 * is still pending.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class TipManager : MonoBehaviour {
    private static TipManager m_instance;

	public enum TipType
	{
		none,
		green,
		red,
	}

	public enum TipLocation
	{
		BTN_CHARACTER,
		CHARACTER_UI_RUNE,
		BTN_PARTNER,
		BTN_WEAPON,
		BTN_SETTING,
		BTN_REALM,
		BTN_INDEX,
	}
	
	private CharacterTable characterTable;
	private SeniaCharacterData seniaCharacterData;
	
	private SkillTable skillTable;
	
	private PartnerTable partnerTable;
	private PartnerRankupTable partnerRankupTable;
	private List<PartnerData> partnerlist;
	
	private Dictionary<int, WeaponData> weaponTable;
	private Dictionary<int, WeaponStatData> weaponStatTable;

    private IndexSetTable indexSetTable;
	
	private bool isInit = false;
	/// <summary>
	/// A format string filled with a skill table index. Its PlayerPrefs value 0 marks that rune as
	/// new.
	/// </summary>
	public string KEY_TIP_RUNE_NEW="senia_tips_rune_new_{0}";

    /// <summary>
    /// A format string filled with a chara reqId from the index-set table. Its PlayerPrefs value 0
    /// marks that entry as pending.
    /// </summary>
    public string KEY_TIP_HOME_TOP_SETTTING = "senia_tips_home_top_setting{0}";

	/// <summary>
	/// If no instance exists yet, this adds a TipManager to a new GameObject. Awake runs during
	/// AddComponent and registers the instance as the singleton.
	/// </summary>
	public static TipManager instance
	{
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("TipManager").AddComponent<TipManager>();
            }
            return m_instance;
        }
    }

	private void Awake()
	{
	    Debug.Log("!! TipManager Awake ====================");
	
		// A second TipManager destroys its own GameObject, so only the first one stays alive
		// across scene loads.
		if (m_instance != null && m_instance != this)
		{
            Debug.LogWarning("TipManager has been instantiated.");
			GameObject.Destroy(gameObject);
        }
		else
		{
	        DontDestroyOnLoad(gameObject);
	        m_instance = this;
			gameObject.name = "TipManager";
		}

		OnShowChild(transform);
    }

	/// <summary>
	/// Every table must already be loaded in TableManager before this runs, because each check
	/// reads the cached fields. Later calls skip the caching, so the cached seniaCharacterData does
	/// not change even if the current character changes. The rune check runs after the
	/// character-level check so that its red result can replace the green one.
	/// </summary>
	public IEnumerator<float> Init()
	{
		if (!isInit)
		{
			characterTable = TableManager.instance.GetLoadedTable<CharacterTable>("character");
			seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
			
			skillTable = TableManager.instance.GetLoadedTable<SkillTable>("skill");
			
			partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner");
			partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");
			partnerlist = partnerTable.GetVisablePartnerData();
			
			weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
			weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;

            indexSetTable = TableManager.instance.GetLoadedTable<IndexSetTable>("indexSet");
			isInit = true;
		}
		
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartCheckCharacterTip()));
		
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartCheckAllPartnerCardState()));
		
		CheckAllRuneTip(true);
		
		CheckPartnerReward();

        CheckWeaponTipState();

        CheckAdsRewardTime();
        
        CheckHomeTopSetting();
		
		yield return Timing.WaitForOneFrame;
	}
	
	public void CheckCharacterLvTip()
	{
		Timing.RunCoroutine(StartCheckCharacterTip());
	}

	/// <summary>
	/// Works out how much SP is still needed as lvupsp minus current Exp. For example, lvupsp 100
	/// with Exp 30 needs 70, so SP 80 shows the green badge and SP 60 clears it. When lvupsp is 0,
	/// no event is sent.
	/// </summary>
	private IEnumerator<float> StartCheckCharacterTip()
	{
		CharacterData currentCharacterData = characterTable.GetCharacterData(SeniaPlayerData.instance.CurrentCharacterID, seniaCharacterData.Level);
		if (currentCharacterData != null)
		{
			if (currentCharacterData.lvupsp != 0)
			{
				int needSP = currentCharacterData.lvupsp-seniaCharacterData.Exp;
				if (SeniaPlayerData.instance.SP >= needSP)
				{
					EventManager.instance.SendEvent(EventManager.EventID.TipCharacter, new object[]{TipLocation.BTN_CHARACTER, TipType.green, true});
				}
				else
				{
					EventManager.instance.SendEvent(EventManager.EventID.TipCharacter, new object[]{TipLocation.BTN_CHARACTER, TipType.green, false});
				}
				yield return Timing.WaitForOneFrame;
			}
		}
	}
	
	/// <summary>
	/// Turns on the red character badge without reading any stored flags.
	/// </summary>
	public void ForceOpenRuneTip()
	{
		EventManager.instance.SendEvent(EventManager.EventID.TipCharacter, new object[]{TipLocation.BTN_CHARACTER, TipType.red, true});
	}

	/// <summary>
	/// Returns true only when the key exists and holds 0. A key that was never written counts as
	/// not new.
	/// </summary>
	public bool CheckSingleRuneTip(int p_id)
	{
		string key = string.Format(KEY_TIP_RUNE_NEW, p_id);
        if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Scans indexes 0 to Count-1 of the skill table and stops at the first new rune. When
	/// SendEvent is true, it sends red to both the character button and the rune panel. If no rune
	/// is new, it then re-runs the level check. MenuUITip does not restore green when red turns
	/// off, so that green state has to be sent again.
	/// </summary>
	public bool CheckAllRuneTip(bool SendEvent=false)
	{
		int ts = skillTable.listTableData.Count;
		int n = 0;
		bool isNew = false;
		for (n = 0; n < ts; ++n)
		{
			if (CheckSingleRuneTip(n))
			{
				isNew = true;
				break;
			}
		}
		if(SendEvent)
		{
			EventManager.instance.SendEvent(EventManager.EventID.TipCharacter, new object[]{TipLocation.BTN_CHARACTER, TipType.red, isNew});
			EventManager.instance.SendEvent(EventManager.EventID.TipCharacter, new object[]{TipLocation.CHARACTER_UI_RUNE, TipType.red, isNew});
		}
		if (isNew == false)
		{
			if(SendEvent)
			{
				CheckCharacterLvTip();
			}
		}
		return isNew;
	}
	
	public void CheckPartnerCardState()
	{
		Timing.RunCoroutine(StartCheckAllPartnerCardState());
	}
	
	public void ForceUpdatePartnerReward(bool active)
	{
		EventManager.instance.SendEvent(EventManager.EventID.TipPartner, new object[]{TipLocation.BTN_PARTNER, TipType.red, active});
	}

	/// <summary>
	/// Shows red on the partner button when at least value owned partners have reached the
	/// collection entry's rank. For example, rank 3 and value 5 need five partners at rank 3 or
	/// above. This method never clears the badge.
	/// </summary>
	private void CheckPartnerReward()
	{
		PartnerCollectTable partnerCollectTable = TableManager.instance.GetLoadedTable<PartnerCollectTable>("partner_collect");

		PartnerCollectData partnerCollectData = partnerCollectTable.GetPartnerCollectData(SeniaPlayerData.instance.CurrentPartnerCollectID);

		if (partnerCollectData != null)
		{
			List<SeniaPartnerData> list = SeniaPlayerData.instance.ListPartnerData.FindAll(x=>x.rank>= partnerCollectData.rank);
			
			if (list.Count >= partnerCollectData.value)
			{
				EventManager.instance.SendEvent(EventManager.EventID.TipPartner, new object[]{TipLocation.BTN_PARTNER, TipType.red, true});
			}
		}
	}

	/// <summary>
	/// A locked partner whose card count covers the rank-0 requirement sends red at once and ends
	/// the scan. An unlocked partner with enough cards to rank up marks green. After the first
	/// green, later unlocked partners are skipped, but locked partners are still checked for red.
	/// GetRankupCardCount returning -1 means no requirement applies. If nothing matches, both
	/// badges are cleared and the collection reward check runs.
	/// </summary>
	private IEnumerator<float> StartCheckAllPartnerCardState()
	{
		int i=0;
		bool isInGreen=false;
		
		for (; i < partnerlist.Count; ++i)
		{
			PartnerData ptData = partnerlist[i];

			int cardCount = SeniaPlayerData.instance.GetItemCount(ptData.cardid);

			SeniaPartnerData seniaPtData = SeniaPlayerData.instance.ListPartnerData.Find(x=>x.id==ptData.cardid);
			
			bool unlock=seniaPtData!=null;

			if (!unlock)
			{
				int needCount = partnerRankupTable.GetRankupCardCount(0, ptData.star);
				if (needCount != -1)
				{
					if (cardCount >= needCount)
					{
						EventManager.instance.SendEvent(EventManager.EventID.TipPartner, new object[]{TipLocation.BTN_PARTNER, TipType.red, true});
						yield break;
					}
				}
			}
			else
			{
				if (isInGreen)
				{
					continue;
				}

				int needCount = partnerRankupTable.GetRankupCardCount(seniaPtData.rank, ptData.star);
				
				if (needCount != -1)
				{
					if (cardCount >= needCount)
					{
						isInGreen=true;
					}
				}
			}
		}
		
		if (isInGreen)
		{
			EventManager.instance.SendEvent(EventManager.EventID.TipPartner, new object[]{TipLocation.BTN_PARTNER, TipType.green, true});
		}
		else
		{
			EventManager.instance.SendEvent(EventManager.EventID.TipPartner, new object[]{TipLocation.BTN_PARTNER, TipType.none, false});
			CheckPartnerReward();
		}
		yield return Timing.WaitForOneFrame;
	}

    /// <summary>
    /// Each of the MAX_CHARACTER_EQUIP_SOLT slots must exist in the equip list. An id of 0 means
    /// the slot is empty. Every equipped id must be a key in weaponTable, and every level below
    /// maxlevel must be a key in weaponStatTable.
    /// </summary>
    public void CheckWeaponTipState()
	{
        TipType tiptype=TipType.none;

		List<SeniaEquipData> list = seniaCharacterData.GetEquipDataList();

		bool isExitSlot = false;
        int count = 0;

		for (int i = 0; i < WeaponTable.MAX_CHARACTER_EQUIP_SOLT; ++i)
		{
            SeniaEquipData seniaEquipData = list[i];
            if (seniaEquipData.id == 0)
            {
                isExitSlot = true;
            }
            else
            {
                count++;
                WeaponData weaponData = weaponTable[seniaEquipData.id];

                if (seniaEquipData.level < weaponData.maxlevel)
				{
                    WeaponStatData weaponStatData = weaponStatTable[seniaEquipData.level];
                    // The weapon's stored exp counts toward the SP cost. For example, SP 40 plus
                    // exp 20 meets a cost of 60.
                    if (SeniaPlayerData.instance.SP + seniaEquipData.exp >= weaponStatData.sp)
					{
                        tiptype = TipType.green;
					}
                }
            }
        }

        // Red replaces green when a slot is empty and the player owns more equipment than is
        // equipped. For example, with 3 equipped and 4 owned, 4 - 3 = 1, which is greater than 0,
        // so red is shown.
        if (tiptype != TipType.red && isExitSlot)
		{
            if (SeniaPlayerData.instance.ListEquipData.Count - count > 0)
			{
                tiptype = TipType.red;
            }
        }

        // This first sends none to clear both badges. That way a green result is not blocked by a
        // red badge left from an earlier check.
        EventManager.instance.SendEvent(EventManager.EventID.TipWeapon, new object[] { TipLocation.BTN_WEAPON, TipType.none, false });
        EventManager.instance.SendEvent(EventManager.EventID.TipWeapon, new object[] { TipLocation.BTN_WEAPON, tiptype, true });
    }

    /// <summary>
    /// Below level 10, no event is sent and the result is false. Otherwise diff is six hours minus
    /// the time elapsed since LastAdsRewardTime, measured in UTC ticks. For example, 7 hours
    /// elapsed gives -1 hour, so the reward is available and the red badge is shown.
    /// </summary>
    public bool CheckAdsRewardTime()
	{
        bool hasReward = false;

        if (SeniaPlayerData.instance.GetCurrentCharacterData().Level >= 10)
		{
    		System.TimeSpan diff = new System.TimeSpan(6,0,0) - new System.TimeSpan(System.DateTime.UtcNow.Ticks - SeniaPlayerData.instance.LastAdsRewardTime);
    		if (diff.Ticks <= 0)
			{
				hasReward = true;
				EventManager.instance.SendEvent(EventManager.EventID.TipAds, new object[]{TipLocation.BTN_SETTING, TipType.red, true});
            }
			else
			{
				hasReward = false;
				EventManager.instance.SendEvent(EventManager.EventID.TipAds, new object[] { TipLocation.BTN_SETTING, TipType.red, false });
            }
        }

        return hasReward;
    }

    public void CheckHomeTopSetting()
	{
        Timing.RunCoroutine(OnStartCheckHomeTopSetting());
    }

    /// <summary>
    /// The index button turns red if any chara entry's reqId still has a pending flag. Otherwise it
    /// is cleared.
    /// </summary>
    private IEnumerator<float> OnStartCheckHomeTopSetting()
	{
        List<IndexSetData> charaData = indexSetTable.GetDataList(IndexSetTable.IndexSetType.chara);
        int i;
        bool have =false;
        for(i =0;i<charaData.Count;i++)
        {
            if(CheckSingleHomeTopSettingTip(charaData[i].reqId) )
            {
                have =true;
                break;
            }
                
        }
        EventManager.instance.SendEvent(EventManager.EventID.TipHomeSetting, new object[] { TipLocation.BTN_INDEX, TipType.red,have });
        yield return Timing.WaitForOneFrame;
	}
    public bool CheckSingleHomeTopSettingTip(int p_id)
    {
        string key = string.Format(KEY_TIP_HOME_TOP_SETTTING, p_id);
        if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Storing 0 marks this reqId as pending and turns the red index badge on. Ids that are not in
    /// the chara list are ignored.
    /// </summary>
    public void SaveHomeSettingTarget(int p_id)
    {
        List<IndexSetData> charaData = indexSetTable.GetDataList(IndexSetTable.IndexSetType.chara);
        IndexSetData target = charaData.Find(x=>x.reqId ==p_id);
        if(target != null)
        {
            string key = string.Format(KEY_TIP_HOME_TOP_SETTTING, p_id);
            PlayerPrefs.SetInt(key,0);
            EventManager.instance.SendEvent(EventManager.EventID.TipHomeSetting, new object[] { TipLocation.BTN_INDEX, TipType.red,true });
        }

    }

    /// <summary>
    /// Walks the manager's own hierarchy depth-first and logs each parent and child name pair.
    /// </summary>
    private void OnShowChild(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Debug.Log("!!父对象的名字是" + parent.name + "----子对象的名字是" + parent.GetChild(i).name);

			OnShowChild(parent.GetChild(i));
		}
	}
}
