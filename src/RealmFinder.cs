/*
 * Rolls and tracks realms for the battle flow. When an area activates and no interval is pending,
 * three weighted draws pick an interval, a star tier and a realm. The interval and a kill target
 * are stored in CurrentIntervalInfo, and the realm id is appended to ListRealmId. Kill events
 * raise the counter. Once it reaches the target, the newest realm gets an expiry time, the
 * interval is cleared, a new roll is attempted, and the touch UI and then the realm UI are opened.
 * ListRealmId and ListRealmRemainTime are used index by index, and expired entries are removed
 * from both.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class RealmFinder : MonoBehaviour 
{
	private IntervalTable intervalTable;
	private RealmTable realmTable;

	/// <summary>
	/// 最大擁有秘境數量
	/// </summary>
	const int REALM_FOUND_MAX = 3;
	/// <summary>
	/// 是否為挑戰秘境
	/// </summary>
	public bool isChallenge;
	/// <summary>
	/// 選擇的秘境在SeniaPlayerData的第幾個index Default from RealmUI
	/// </summary>
	public int selectIdx = -1;
	/// <summary>
	/// 秘境挑戰選擇到的區域
	/// </summary>
	public int selectRealmAreaId = -1;

	/// <summary>
	/// 目前所在的Areaid
	/// </summary>
	int nowAreaId = -1;

	/// <summary>
	/// No roll happens while an interval is pending (slot 0 is not -1), while three realms are
	/// held, or while the ranking manager is active.
	/// </summary>
	bool isNeedFindRealm
	{
		get
		{
			if ( SeniaPlayerData.instance.CurrentIntervalInfo[0] != -1 || SeniaPlayerData.instance.ListRealmId.Count >= REALM_FOUND_MAX || RankingManager.instance.isActive)
				return false;
			return true;
		}
	}

	public void Setup()
	{
		intervalTable = TableManager.instance.GetLoadedTable<IntervalTable>("interval");
		realmTable = TableManager.instance.GetLoadedTable<RealmTable>("realm");

		//listen event
		EventManager.instance.RegisterEvent (EventManager.EventID.RealmCounter, OnRealmCounter);
		EventManager.instance.RegisterEvent(EventManager.EventID.RealmUIOpen, OnRealmUIOpen);
		EventManager.instance.RegisterEvent(EventManager.EventID.RealmUIClose, OnRealmUIClose);
		EventManager.instance.RegisterEvent(EventManager.EventID.RealmClearTimeOver, OnClearRealmTimeOver);

		// Reports an interval restored from saved data.
		if ( SeniaPlayerData.instance.CurrentIntervalInfo[0] != -1 )
		{
			Debug.Log(string.Format("loading CurrentIntervalInfo... , IntervalId: {0} , KillAmount:{1}/{2} " , 
				SeniaPlayerData.instance.CurrentIntervalInfo[0] ,
				SeniaPlayerData.instance.CurrentIntervalInfo[1] ,
				SeniaPlayerData.instance.CurrentIntervalInfo[2] ));
		}
	}

    private void OnDestroy()
    {
		EventManager.instance.UnRegisterEvent(EventManager.EventID.RealmCounter, OnRealmCounter);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.RealmUIOpen, OnRealmUIOpen);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.RealmUIClose, OnRealmUIClose);
		EventManager.instance.UnRegisterEvent(EventManager.EventID.RealmClearTimeOver, OnClearRealmTimeOver);
	}

	/// <summary>
	/// 產生秘境
	/// </summary>
	/// <param name="p_areaId"></param>
	public void OnRealmAcitve( int p_areaId)
	{

		// Removing expired realms first can free a slot below the limit before isNeedFindRealm is
		// checked.
		if ( SeniaPlayerData.instance.SelectRealmIdx == -1 ) // 發現篩檢場景進入卻沒有顯示 點選區域無法進入戰鬥
			OnClearRealmTimeOver();

		if ( !isNeedFindRealm )
			return;

		nowAreaId = p_areaId;

		List<IntervalData> intervalList = intervalTable.GetIntervalList(nowAreaId);
		if ( intervalList.Count == 0 )
		{
			return;
		}

		int i = 0;
		int totalValue = 0;
		int weightAmount = 0;
		int scope = 0;
		IntervalData selectInterval = null;

		for (i=0;i<intervalList.Count ; i++ )
		{
			weightAmount += intervalList[i].intervalWeight;
		}

		// The seed runs from 1 to the total inclusive, since Range's int max is exclusive. The
		// first entry whose running total reaches the seed wins. For example, weights 2, 5 and 3
		// with seed 7 give running totals 2 and 7, so the second entry is picked.
		int intervalSeed= UnityEngine.Random.Range ( 1 , weightAmount + 1 );

		for (i=0;i<intervalList.Count ; i++ )
		{
			totalValue += intervalList[i].intervalWeight;
			if ( totalValue >= intervalSeed )
			{
				selectInterval = intervalList[i];
				break;
			}
		}

		//find star from interval ID 	
		int starId = 0;
		totalValue = 0;
		weightAmount = 0 ;
		for (i=0;i<selectInterval.star.Length;i++)
		{
			weightAmount += selectInterval.star[i];
		}
		int starSeed= UnityEngine.Random.Range( 1 , weightAmount + 1 );

		for (i=0;i<selectInterval.star.Length;i++)
		{
			//find star id
			totalValue += selectInterval.star[i];
			if ( totalValue >= starSeed )
			{
				// A weight at array index i stands for star i + 1, so index 0 is star 1.
				starId = i + 1;
				break;
			}
		}				

		List<RealmData> realmList = realmTable.GetRealmDataList(starId);

		// If no realm exists for the drawn star, the error is logged and nothing is stored.
		if ( realmList.Count == 0 )
		{
			Debug.LogError(string.Format("Star: {0} Realm Not exist!" , starId ));
			return;
		}
		int selectedRealmId = 0; // Target RealmId
		totalValue = 0;
		scope = 0;

		for (i=0;i<realmList.Count;i++)
		{
			scope += realmList[i].starWeight;
		}

		int realmSeed = UnityEngine.Random.Range(1, scope + 1);

		for (i=0;i < realmList.Count ; i++)
		{
			totalValue += realmList[i].starWeight ;
			if ( totalValue >= realmSeed )
			{
				selectedRealmId = realmList[i].id;
				break;
			}
		}
		// The interval is stored before the realm id, so SetRealmId can clear it again if the id
		// cannot be added.
		SetCurrentInterval(selectInterval);
		SetRealmId(selectedRealmId);
	}

	/// <summary>
	/// 保存目前區域和秘境
	/// </summary>
	
	void SetCurrentInterval( IntervalData p_intervalData = null)
	{
		if (p_intervalData == null)
		{
			SetPlayerIntervalInfo(new int[] {-1 , -1 , -1});
			return;
		}
		// Slot 0 holds the interval id (-1 for none), slot 1 the kill counter starting at 0, and
		// slot 2 the kill target drawn from the table.
		SetPlayerIntervalInfo(new int[] { p_intervalData.id , 0 , intervalTable.GetRandomCount ( p_intervalData.id )} );

	}

	void SetPlayerIntervalInfo( int[] p_info )
	{

		// Copies exactly as many values as CurrentIntervalInfo holds, so p_info must be at least
		// that long.
		for ( int i = 0 ; i < SeniaPlayerData.instance.CurrentIntervalInfo.Length ; i ++)
		{
			SeniaPlayerData.instance.CurrentIntervalInfo[i] = p_info[i];
		}

		Debug.Log(string.Format("Saveing CurrentIntervalInfo... IntervalId = {0} , KillAmount:{1}/{2} " , 
			p_info[0] , 
			p_info[1] ,
			p_info[2] ));
	}

	void SetRealmId(int p_id )
	{
		// At the limit, the interval just stored is cleared so kills are not counted without a
		// realm.
		if ( SeniaPlayerData.instance.ListRealmId.Count >= REALM_FOUND_MAX)
		{
			Debug.LogError( string.Format("Realm Reaches the Maximum value( {0} )" , REALM_FOUND_MAX ));
			SetCurrentInterval(null);
			return;
		}

		if ( realmTable.dicTableData.ContainsKey(p_id))
		{
			SeniaPlayerData.instance.ListRealmId.Add (p_id);
			Debug.Log ( string.Format("Saving Realm... , ID = {0} " ,  p_id ));
		}else
		{
			Debug.LogError( string.Format("Can't find Realm ID: {0} " , p_id ));
			SetCurrentInterval(null);
		}
	}

	/// <summary>
	/// 增加關卡條件
	/// </summary>
	/// <param name="args">Arguments.</param>
	void OnRealmCounter( params object[] args)
	{
		if ( SeniaPlayerData.instance.CurrentIntervalInfo [0] == -1 ) // 目前沒吃到秘境包 略過計數
			return;

		SeniaPlayerData.instance.CurrentIntervalInfo [1]++; // 計算關卡目前數量
	}

	/// <summary>
	/// 檢查關卡增加條件
	/// </summary>
	/// <returns><c>true</c>, if reach kill amount was checked, <c>false</c> otherwise.</returns>
	public bool CheckReachKillAmount()
	{
		if ( SeniaPlayerData.instance.CurrentIntervalInfo [0] == -1 ) // 目前沒吃到秘境包 略過計數 跳出條件
			return false;

		// The target is met, or the debug flag forces completion.
		if (SeniaPlayerData.instance.CurrentIntervalInfo [1] >= SeniaPlayerData.instance.CurrentIntervalInfo [2]
			|| SeniaDefineScriptableObject.instance.RealmDebugReachAmount) 
		{
			//Reserve new time.
			double time = realmTable.dicTableData [SeniaPlayerData.instance.ListRealmId [SeniaPlayerData.instance.ListRealmId.Count - 1]].time;
			long targetUnixTime = SeniaPlayerData.ToUnixTime(System.DateTime.UtcNow.AddMinutes(time));
			//末尾為最新完成秘境
			SeniaPlayerData.instance.ListRealmRemainTime.Add(targetUnixTime);

			//關卡條件到 清除暫存秘境
			SetCurrentInterval (null);
			// Clearing the interval first lets isNeedFindRealm allow a new roll in the same area
			// right away.
			OnRealmAcitve(nowAreaId);
			UIManager.instance.OpenUI<RealmTouchUI>("UI/ui_realmTouch", (RealmTouchUI ui) =>
				{
					ZalvanoAnalyticsManager.LogRealm("trigger"
					                               , SeniaPlayerData.instance.ListRealmId [SeniaPlayerData.instance.ListRealmId.Count -1].ToString ()
					);

                    Timing.RunCoroutine(OnOpenRealmTouchUI(ui));
                });
			return true;
		}
		return false;
	}

    IEnumerator<float> OnOpenRealmTouchUI(RealmTouchUI ui)
    {
        // Polls every 0.1 s until the touch UI's animation ends, then asks for the realm UI in its
        // ENTRY state through the event that OnRealmUIOpen handles.
        while (ui.m_AnimEnd == false)
            yield return Timing.WaitForSeconds(0.1f);

        EventManager.instance.SendEvent(EventManager.EventID.RealmUIOpen, (int)RealmUI.AnimatorState.ENTRY);
        yield return Timing.WaitForOneFrame;
    }

    void OnRealmUIOpen ( params object [] args)
	{
        UIManager.instance.OpenUI<RealmUI>("UI/ui_realm", (RealmUI ui) =>
            {
                List<RealmData> list = new List<RealmData>();
                // Only realms that already have an expiry time are listed. The last index, which
                // is preselected, is the newest completed one.
                for (int i = 0; i < SeniaPlayerData.instance.ListRealmRemainTime.Count; i++)
                {
                    list.Add(realmTable.dicTableData[SeniaPlayerData.instance.ListRealmId[i]]);
                }

                ui.Setup(list, (SeniaPlayerData.instance.ListRealmRemainTime.Count - 1), (RealmUI.AnimatorState)(int)args[0]);
            });   
    }

    public void OnRealmUIClose(params object[] args)
    {
        // args[0] is the challenge flag, and args[1] is an index into ListRealmId when
        // challenging. The battle jump event is sent in both cases.
        isChallenge = (bool)args[0];
        if (isChallenge)
        {
            selectIdx = (int)args[1];
            int realmID = SeniaPlayerData.instance.ListRealmId[selectIdx];
            selectRealmAreaId = realmTable.dicTableData[realmID].areaId;
        }
        else
        {
            EventManager.instance.SendEvent(EventManager.EventID.OnEnableRealmBtn, true);
        }
        EventManager.instance.SendEvent(EventManager.EventID.BattleJumpToRealmArea);
    }

    public void OnClearRealmTimeOver ( params object[] args)
	{
		int i = 0;
		int removeIndex = -1;
		// Each call finds the last expired index and removes it from both lists, then recurses
		// until nothing has expired.
		for ( i = 0 ; i <  SeniaPlayerData.instance.ListRealmRemainTime.Count ; i++ )
		{
            if (SeniaPlayerData.instance.ListRealmRemainTime[i] <= SeniaPlayerData.GetUnixTimeNow )
			{
				removeIndex = i;
			}
		}

		if ( removeIndex != -1 )
		{
			SeniaPlayerData.instance.ListRealmId.RemoveAt (removeIndex);
			SeniaPlayerData.instance.ListRealmRemainTime.RemoveAt (removeIndex);

			OnClearRealmTimeOver ();
		}
	}
}
