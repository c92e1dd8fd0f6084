using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The three arrays are parallel, with slot i describing one reward, as in PlatinumTrialRewardData.
/// </summary>
public class RankRewardData
{
    public int id;
    public string icon;
    public int rankMin;
    public int rankMax;
    public DropgroupType[] types;   //아이템 타입 [0]-타입1 [1]-타입2 [2]-타입3
    public int[] itemids;           //보상아이템 id [0]-타입1 [1]-타입2 [2]-타입3
    public int[] counts;            //아이템 개수   [0]-타입1 [1]-타입2 [2]-타입3
}
