/*
 * Holds the whole saved player state as one lazily loaded singleton and stores it as an encrypted
 * JSON file. The first read of `instance` calls LoadFromPlayerPrefs, which decrypts the save file
 * (or a PlayerPrefs backup), deserializes it with Json.NET and moves five plain prefs* mirror
 * fields into their Obscured counterparts. SaveToPlayerPrefs does the reverse: it fills the
 * mirrors, serializes, encrypts and writes, then zeroes the mirrors again. SeniaCharacterData
 * keeps equipment presets as arrays of uids that are resolved against the player's ListEquipData,
 * so the equipment itself lives in one list. The rest covers partners, items, chests, cleared maps
 * as bit flags, offline SP rewards with local notifications, and a power estimate read from loaded
 * tables.
 */
using Assets.SimpleAndroidNotifications;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;

/// <summary>
/// Pairs a partner id with its rank; GetParnerTotalAtk looks the id up in the partner table and
/// passes the rank to the rankup table.
/// </summary>
public class SeniaPartnerData
{
    public int id;
    public int rank;
    /// <summary>
    /// The parameterless constructor lets Json.NET create the object before filling its public
    /// fields from the save.
    /// </summary>
    public SeniaPartnerData()
    {
    }
    public SeniaPartnerData(int id, int rank)
    {
        this.id = id;
        this.rank = rank;
    }
}

public class SeniaCharacterData
{
    public const int MAX_EQUIP_SET = 5;
    /// <summary>
    /// Five presets of MAX_EQUIP_SOLT equipment uids each. A uid of 0 marks an empty slot: SetEquip
    /// writes 0L to clear a slot, and the lookups turn unmatched uids into a blank SeniaEquipData.
    /// </summary>
    public long[][] equipListSet = new long[][]{
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT],
        new long[MAX_EQUIP_SOLT]
    };
    /// <summary>
    /// Selects the row of equipListSet that CurrentEquipList returns; it must stay within 0..4 or
    /// that getter throws IndexOutOfRangeException.
    /// </summary>
    public int CurrentEquipListIndex;
    public const int MAX_EQUIP_SOLT = 5;
    /// <summary>
    /// Returns the preset array itself, so SetEquip and SwitchEquip write straight into
    /// equipListSet.
    /// </summary>
    public long[] CurrentEquipList
    {
        get
        {
            return equipListSet[CurrentEquipListIndex];
        }
    }

    public const int MAX_SKILL_SOLT = 4;

    public int Level = 1;
    public int Exp = 0;
    public int[] CurrentSkillRuneList = new int[MAX_SKILL_SOLT];
    public int[] CurrentSkillRuneUnlockList = new int[MAX_SKILL_SOLT];
    public SeniaCharacterData()
    {
    }
    //對應slot
    public List<SeniaEquipData> GetEquipDataList()
    {
        // Builds a list in slot order. Each uid in the active preset is searched for in the
        // player's ListEquipData, and a blank SeniaEquipData (uid 0) fills empty or unmatched
        // slots, so there is one entry per slot and entry i is slot i.
        var list = new List<SeniaEquipData>();
        for (var i = 0; i < CurrentEquipList.Length; i++)
        {
            var uid = CurrentEquipList[i];
            var data = SeniaPlayerData.instance.ListEquipData.Find(equipData =>
            {
                return equipData.uid == uid;
            });
            if (data != null)
            {
                list.Add(data);
            }
            else
            {
                list.Add(new SeniaEquipData());
            }
        }
        return list;
    }
    public List<SeniaEquipData> GetAllSetEquipDataList()
    {
        // Flattens every preset in order, using the same blank-filling rule. With 5 presets of 5
        // slots the result has 25 entries, and an item equipped in several presets appears once
        // for each of them.
        var list = new List<SeniaEquipData>();
        for (var i = 0; i < equipListSet.Length; i++)
        {
            for (var j = 0; j < equipListSet[i].Length; j++)
            {
                var uid = equipListSet[i][j];
                var data = SeniaPlayerData.instance.ListEquipData.Find(equipData =>
                {
                    return equipData.uid == uid;
                });
                if (data != null)
                {
                    list.Add(data);
                }
                else
                {
                    list.Add(new SeniaEquipData());
                }
            }
        }
        return list;
    }
    public SeniaEquipData GetEquipData(int index)
    {
        // An index outside 0..MAX_EQUIP_SOLT-1 yields null instead of throwing; each call rebuilds
        // the whole slot list.
        if (index >= 0 && index < SeniaCharacterData.MAX_EQUIP_SOLT)
        {
            return GetEquipDataList()[index];
        }
        return null;
    }
    public void SetEquip(int slot, long uid)
    {
        // If the uid already sits in another slot of the active preset, that slot is cleared
        // first, so one item is not in two slots of one preset. Example: uid 42 in slot 0, then
        // SetEquip(3, 42) leaves slot 0 = 0 and slot 3 = 42.
        var n = Array.FindIndex(CurrentEquipList, x => x == uid);
        if (n != -1)
        {
            CurrentEquipList[n] = 0L; //去 slot 把已經裝的東西忘掉
        }
        CurrentEquipList[slot] = uid;
    }

    public void SwitchEquip(int oldslot, int slot, long uid)
    {
        // The uid goes into oldslot and oldslot's previous occupant moves to slot, overwriting
        // what slot held. It acts as a true swap when uid is the value that slot held.
        var olduid = CurrentEquipList[oldslot];

        CurrentEquipList[oldslot] = uid;
        CurrentEquipList[slot] = olduid;
    }
}

[Serializable]
public class SeniaEquipData
{
    public long uid;
    public int id;
    public int level;
    public int exp;
    public SeniaEquipData()
    {
    }

    public SeniaEquipData(int id, int level)
    {
        // The uid comes from the current UTC tick count, so it is nonzero and never equals the 0
        // used for empty slots.
        uid = DateTime.UtcNow.Ticks;
        this.id = id;
        this.level = level;
    }
}

public class SeniaPlayerData
{
    const string SENIA_PLAYERDATA_KEY = "SeniaPlayerDataKey";
    /// <summary>
    /// The path is built under Application.persistentDataPath once, when the class is first used.
    /// </summary>
    public static readonly string PATH_SAVEFILE = Application.persistentDataPath + "/game.sav";
    /// <summary>
    /// LoadFromPlayerPrefs compares the stored version with this; on a mismatch the data is wiped
    /// through ResetPlayerPrefs.
    /// </summary>
    public const int SAVEDATA_VERSION = 1;
    public int version;

    //對應 C# 本身型態 ================================================
    public long prefsSP;
    /// <summary>
    /// Unix time in seconds at which BP recovers, compared with GetUnixTimeNow; 0 means nothing is
    /// pending.
    /// </summary>
    public long BpRecoverTime;
    /// <summary>
    /// Plain mirror used only during save and load, like the other prefs* fields; between those
    /// calls it holds 0.
    /// </summary>
    public long prefsViolet;
    /// <summary>
    /// Set by CalculateOfflineReward when the clock appears to have gone back more than two hours;
    /// while set, offline SP is zeroed.
    /// </summary>
    public bool IsCheater;
    public bool isClearPrologue;

    public CharacterID CurrentCharacterID;

    public int LastAreaProgress;
    public bool CanJumpToBossArea;

    /// <summary>
    /// Bit mask of cleared maps, with bit mapId set by SaveClearMap.
    /// </summary>
    public long ClearMap;

    /// <summary>
    /// Bit mask of cleared god realms, with bit SelectGodRealmIdx set by SaveClearGodRealm.
    /// </summary>
    public long ClearGodRealm;

    public int ClearAreaMaxId;

    /// <summary>
    /// DateTime ticks in UTC, not Unix seconds, stamped by SetLastOfflineRewardTime; 0 means there
    /// is no offline period to reward.
    /// </summary>
    public long LastOfflineRewardTime;
    /// <summary>
    /// SP collected while offline, capped at the table's getSpCap and handed out and cleared by
    /// GetOfflineRewardSp.
    /// </summary>
    public int TotalOfflineRewardSP;

    public long prefsLastAdsRewardTime;
    public bool prefsIsRewardFBLike;
    public bool prefsIsRewardFBLogin;



    public bool CanSkipAd = false;
    public bool IsFirstPurchase;
    public bool MoonMoon;
    public bool FairyMajicat;
    public bool DogePack;
    public bool Modea;
    public int CurrentPartnerID;
    public int characterAutoRevertTp;
    public int chestCount;

    public string PlayerID = string.Empty;
    /// <summary>
    /// Save and load move this value through prefsSP; Violet, LastAdsRewardTime and the two
    /// IsReward flags are handled the same way.
    /// </summary>
    public ObscuredLong SP = 0;
    public int BP = 5;
    public int BP_MAX = 5;
    public ObscuredLong Violet = 0;

    /// <summary>
    /// Keyed by CharacterID; the constructor adds entries for ids 0 to 5.
    /// </summary>
    public Dictionary<CharacterID, SeniaCharacterData> DicCharacterData = new Dictionary<CharacterID, SeniaCharacterData>();

    public List<string> ListReadedStoryID = new List<string>();

    public int CurrentAreaID = 1;

    public int LastAreaID = 1;

    /// <summary>
    /// -1 means no realm is selected.
    /// </summary>
    public int SelectRealmIdx = -1;

    /// <summary>
    /// The only owner of equipment objects; character presets refer to them by uid.
    /// </summary>
    public List<SeniaEquipData> ListEquipData = new List<SeniaEquipData>();
    /// <summary>
    /// Maps an item id to its count; AddItemCount keeps only positive counts.
    /// </summary>
    public Dictionary<int, int> DicItemData = new Dictionary<int, int>();

    /// <summary>
    /// -1 means no god realm is selected; SaveClearGodRealm uses this value and then resets it.
    /// </summary>
    public int SelectGodRealmIdx = -1;

    public long tutorialMoonMoonEndingTime;

    public long leaveUnixTime;
    /// <summary>
    /// Stored as UTC DateTime ticks; SetLastOfflineRewardTime measures the six-hour ad cooldown
    /// from it.
    /// </summary>
    public ObscuredLong LastAdsRewardTime = 0;
    public ObscuredBool IsRewardFBLike = false;
    public ObscuredBool IsRewardFBLogin = false;
    public List<SeniaPartnerData> ListPartnerData = new List<SeniaPartnerData>();
    public List<int> ListNoFirstDropMobID = new List<int>();
    public List<int> ListRealmId = new List<int>();
    public List<long> ListRealmRemainTime = new List<long>();

    public int CurrentPartnerCollectID = 1;

    public List<string> ListRestoration = new List<string>();

    public int[] CurrentIntervalInfo = new int[3] { -1, -1, -1 };

    public float fairyHideTimeFactor = 1;
    public float fairySkillCriMultiplier = 1;

    public long LastLoadTime;

    public bool AlreadyOpenTodayTreasure;
    public bool CompensationReward_20181122;
    public int score;

    /// <summary>
    /// Casting the ints 0 to 5 creates character entries even for values the enum may not name.
    /// </summary>
    public SeniaPlayerData()
    {
        for (int i = 0; i < 6; i++)
        {
            DicCharacterData.Add((CharacterID)i, new SeniaCharacterData());
        }

        // When a save is deserialized, the stored version overwrites this value after the
        // constructor runs, so LoadFromPlayerPrefs sees the saved version.
        version = SAVEDATA_VERSION;
    }

    public void UpdateScore()
    {
        // The score is the sum of the five RankingScores entries; for example {10, 0, 5, 0, 0}
        // gives 15.
        score = 0;
        for (int i = 0; i < RankingScores.Length; i++)
        {
            score += RankingScores[i];
        }
    }

    /// <summary>
    /// 快捷（讀取全域變數用）
    /// </summary>
    public static SeniaPlayerData instance
    {
        get
        {
            // The first read loads the save from disk, so that read does file I/O and decryption.
            if (m_instance == null)
            {
                LoadFromPlayerPrefs();
            }

            return m_instance;
        }
    }

    #region 重要屬性相關cs請放這邊

    public List<string> FirstPurchasedViolet = new List<string>();

    public List<ChestCountData> chestCountList = new List<ChestCountData>();

    /// <summary>
    /// 教學完成旗標(0左方，1右方，3塔矩，4fairy，5章節
    /// </summary>
    public List<int> ListTutorialFlag = new List<int>();

    /// <summary>
    /// Compared against bagSpaceMAX and the unequipped item count in IsNeedAddBagSpace.
    /// </summary>
    public int bagSpace = 20;

    public string RankId = string.Empty;
    public string RankFlag = string.Empty;
    /// <summary>
    /// Five ranking values that UpdateScore adds into score.
    /// </summary>
    public int[] RankingScores = new int[5] { 0, 0, 0, 0, 0 };

    public string RankUid = string.Empty;
    #endregion

    /// <summary>
    /// 上次記錄下来的登入時間
    /// </summary>
    /// <returns></returns>
    public DateTime GetLastLoadTime()
    {
        // LastLoadTime is read as UTC ticks; a value of 0 gives DateTime.MinValue.
        return new DateTime(LastLoadTime, DateTimeKind.Utc);
    }

    #region unlock and charactor data
    /// <summary>
    /// 解鎖夥伴
    /// </summary>
    /// <param name="cardid"></param>
    public void UnlockPartner(int cardid)
    {
        // A duplicate id is refused with an error log, so ListPartnerData holds at most one entry
        // per id; new partners start at rank 1.
        var unlockCheck = ListPartnerData.Exists(x => x.id == cardid);

        if (unlockCheck)
        {
            Debug.LogError("不可重複召喚相同夥伴");
        }
        else
        {
            Debug.Log("UnlockPartner: cardid=" + cardid);
            ListPartnerData.Add(new SeniaPartnerData(cardid, rank: 1));
        }

    }

    public SeniaPartnerData GetUnlockPartnerData(int cardid)
    {
        // Returns null when the partner has not been unlocked.
        return ListPartnerData.Find(x => x.id == cardid);
    }

    public bool IsNoFirstDrop(int mobid)
    {
        // This check has a side effect: the first call for a mob records it and returns false, and
        // every later call for that mob returns true. Nothing is saved here.
        bool checker = ListNoFirstDropMobID.Exists(x => x == mobid);

        if (!checker)
        {
            ListNoFirstDropMobID.Add(mobid);
        }

        return checker;
    }

    public SeniaCharacterData GetCharacterData(CharacterID id)
    {
        SeniaCharacterData data = null;
        // On a missing key TryGetValue leaves data null, so callers get null.
        DicCharacterData.TryGetValue(id, out data);

        return data;
    }

    public SeniaCharacterData GetCurrentCharacterData()
    {
        SeniaCharacterData data = null;
        // Returns null if CurrentCharacterID has no entry; GetPlayerPower and IsNeedAddBagSpace
        // dereference the result directly.
        DicCharacterData.TryGetValue(CurrentCharacterID, out data);
        return data;
    }
    #endregion



    //MainReadType  "main_XXX"
    public List<string> GetReadedMainStoryID()
    {
        // Ids starting with "main" count as main story and all other ids as sub story, so every id
        // falls into exactly one of the two lists.
        var ret = ListReadedStoryID.FindAll(x => x.StartsWith("main"));
        return ret;
    }

    public List<string> GetReadedSubStoryID()
    {
        var ret = ListReadedStoryID.FindAll(x => !x.StartsWith("main"));
        return ret;
    }

    public bool AddListReadedStoryID(string storyID)
    {
        // A new id is added and saved at once without the PlayerPrefs backup; true means it was
        // newly added, false means it was already read.
        var notReaded = ListReadedStoryID.Find(x => x == storyID) == null;

        if (notReaded)
        {
            ListReadedStoryID.Add(storyID);
            SaveToPlayerPrefs(false);

            return true;
        }
        else
        {
            return false;
        }
    }

    public void AddWeapon(int weaponID)
    {
        // A new weapon starts at level 1 with a tick-based uid.
        ListEquipData.Add(new SeniaEquipData(weaponID, 1));
    }

    public void SaveClearMap(int mapId)
    {
        // Sets bit mapId; for example mapId 3 gives 1 << 3 = 8, which is ORed in. Valid ids are 0
        // to 63, because C# uses only the low six bits of a long shift count.
        long n = 1;
        n = n << (mapId);
        ClearMap |= n;
    }


    public void SaveClearGodRealm()
    {
        // Needs a selected god realm (index 0 or more) before the call; clearing the selection
        // afterwards stops a second call from setting the bit again.
        var n = SelectGodRealmIdx;

        long l = 1;
        l = l << (n);
        ClearGodRealm |= l;

        SelectGodRealmIdx = -1;
    }

    #region 戰力試算



    public int GetPlayerPower()
    {
        int power = 0;

        // Power is level squared, plus the strongest weapons' attack, plus partner attack divided
        // by 30 in integer division. Example: level 10, weapons 250, partners 95 gives 100 + 250 +
        // 3 = 353.
        power = (int)Mathf.Pow(GetCurrentCharacterData().Level, 2) + GetWeaponHighAtkValue() + GetParnerTotalAtk() / 30;

        return power;
    }

    public int GetWeaponHighAtkValue(int p_searchAmount = 5)
    {
        int AtkTotalNum = 0;
        Dictionary<int, WeaponStatData> weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;
        Dictionary<int, WeaponData> weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        // Sorting a copy leaves the player's list order untouched. Weapon stats are keyed by
        // equipment level and weapons by id, and a missing key throws KeyNotFoundException.
        List<SeniaEquipData> dataList = new List<SeniaEquipData>(SeniaPlayerData.instance.ListEquipData);
        int searchAmount = ((dataList.Count < p_searchAmount) ? dataList.Count : p_searchAmount);

        // Sorts in descending order of attack = (stat atk for the level + bonusAtk) × atkMod,
        // truncated to int. Example: 40 + 10 with mod 1.5 gives 75.
        dataList.Sort(
            delegate (SeniaEquipData x, SeniaEquipData y)
            {
                int _y = (int)((weaponStatTable[y.level].atk + weaponTable[y.id].bonusAtk) * weaponTable[y.id].atkMod);
                int _x = (int)((weaponStatTable[x.level].atk + weaponTable[x.id].bonusAtk) * weaponTable[x.id].atkMod);
                return _y.CompareTo(_x);
            });

        // Adds up the searchAmount strongest items in the bag whether or not they are equipped;
        // fewer items than requested means all of them are counted.
        for (int j = 0; j < searchAmount; ++j)
        {
            AtkTotalNum += (int)((weaponStatTable[dataList[j].level].atk + weaponTable[dataList[j].id].bonusAtk) * weaponTable[dataList[j].id].atkMod);
        }

        return AtkTotalNum;
    }

    public int GetParnerTotalAtk()
    {
        var atk = 0;

        var partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        var partnerRankupTable = TableManager.instance.GetLoadedTable<PartnerRankupTable>("partner_rankup");

        atk = 0;

        float rankAtk = 0;
        // Reads the singleton's partner list rather than this object's. Attack builds up as a
        // float and is truncated only once, when the method returns.
        for (int i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            var pCardData = SeniaPlayerData.instance.ListPartnerData[i];
            var pData = partnerTable[pCardData.id];
            rankAtk += partnerRankupTable.GetPartnerAtk(pCardData.rank, pData.star) * pData.atkmod;
        }
        return atk = (int)rankAtk;
    }

    #endregion

    #region 寶箱相關

    /// <summary>
    /// With isReset the group's count becomes 0, whether the group is new or existing. Otherwise
    /// count is added to an existing group, or a new group starts at count.
    /// </summary>
    public void UpdateChestConutByGroup(int groupId, int count, bool isReset)
    {
        int cData = -1;
        cData = chestCountList.FindIndex(delegate (ChestCountData x)
        {
            return x.group == groupId;
        });

        if (cData == -1)
        {
            //沒有找到目前group，直接加到list
            if (isReset)
            {
                chestCountList.Add(new ChestCountData(groupId, 0));
            }
            else
            {
                chestCountList.Add(new ChestCountData(groupId, count));
            }
        }
        else
        {
            //找到目前group，取代數值
            if (isReset)
            {
                chestCountList[cData].count = 0;
            }
            else
            {
                chestCountList[cData].count += count;
            }
        }
    }

    public void UpdateToNewChestCount()
    {
        // Moves the old single chestCount into group 1 and zeroes it, so repeated calls move it
        // only once.
        var cData = instance.chestCount;
        if (cData != 0)
        {
            instance.UpdateChestConutByGroup(1, cData, false);
            instance.chestCount = 0;
        }
    }

    /// <summary>
    /// 依群組id獲得目前所擁有寶箱數
    /// </summary>
    /// <param name="groupId"></param>
    /// <returns></returns>
    public int GetChestConutByGroup(int groupId)
    {
        // A group that is not found is added with count 0 as a side effect of this getter.
        var cData = chestCountList.Find(delegate (ChestCountData x)
        {
            return x.group == groupId;
        });

        if (cData != null)
        {
            return cData.count;
        }
        else
        {
            chestCountList.Add(new ChestCountData(groupId, 0));
            return 0;
        }
    }

    public ItemData GetRandomItemData(int dropGroupId)
    {
        var dropGroupTable = TableManager.instance.GetLoadedTable<DropgroupTable>("dropgroup");
        var itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;

        var idx = 0;
        var idxSum = 0;
        var weightSum = 0;

        var DropList = dropGroupTable.GetDropgroup(dropGroupId);

        if (DropList == null || DropList.Count == 0)
        {
            Debug.LogError("can't find dropGroup");
        }

        foreach (var drop in DropList)
        {
            weightSum += drop.value;
        }

        // Random.Range with int bounds excludes the maximum, so rand falls in 1..weightSum. The
        // first entry whose running total reaches rand wins. Example: weights 5, 3, 2 and rand 7
        // give totals 5 and then 8, so the second entry is chosen; each entry's chance is
        // proportional to its weight.
        var rand = UnityEngine.Random.Range(1, weightSum + 1);
        DropgroupData choose = null;
        for (idx = 0; idx < DropList.Count; idx++)
        {
            idxSum += DropList[idx].value;
            if (idxSum >= rand)
            {
                choose = DropList[idx];
                break;
            }
        }

        return itemTable[choose.itemId];
    }

    public void AddItemCount(int itemID, int count)
    {
        // An id of -1 means no item and is ignored.
        if (itemID == -1) { return; }

        int n = 0;
        // A count that drops to zero or below removes the key, and an unknown id with a
        // non-positive count is not added. Example: holding 3 and adding -5 gives -2, so the entry
        // is removed.
        if (DicItemData.TryGetValue(itemID, out n))
        {
            n += count;
            if (n > 0)
            {
                DicItemData[itemID] = n;
            }
            else
            {
                DicItemData.Remove(itemID);
            }
        }
        else
        {
            if (count > 0)
            {
                DicItemData.Add(itemID, count);
            }
        }
    }

    public int GetItemCount(int itemID)
    {
        int n = 0;
        // Unknown ids give 0.
        DicItemData.TryGetValue(itemID, out n);
        return n;
    }
    #endregion

    public void ResetCurrentAreaID()
    {
        Debug.Log("ResetCurrentAreaID: CurrentAreaID=" + CurrentAreaID);
        CurrentAreaID = 1;
    }

    /// <summary>
    /// Stamps the start of offline time and schedules up to three local notifications: when offline
    /// SP would reach its cap, when the six-hour ad reward becomes available again, and when BP has
    /// recovered.
    /// </summary>
    public void SetLastOfflineRewardTime(int partnerTotalAtk)
    {
		Debug.Log("!$! SeniaPlayerData SetLastOfflineRewardTime ==============="+ partnerTotalAtk);
        //离线奖励和通知
        string title = LocalizationManager.instance.GetString("NOTIFICATION_TITLE");
        if (partnerTotalAtk != 0 && !IsCheater)
        {
            OfflineRewardTable offlineTable = TableManager.instance.GetLoadedTable<OfflineRewardTable>("offline_reward");
            OfflineRewardData offlineData = offlineTable.GetOfflineRewardDataByPartnerTotalAtk(partnerTotalAtk);
            if (offlineData != null)
            {
                // The stamp is set only when partner attack is nonzero, the player is not flagged,
                // and a table row exists; otherwise CalculateOfflineReward later sees 0 and grants
                // nothing.
                LastOfflineRewardTime = DateTime.UtcNow.Ticks;

                // Minutes until the cap = remaining SP / SP per minute. Example: cap 600, 120
                // already collected and 8 per minute give 60 minutes.
                double minuteToCap = (offlineData.getSpCap - TotalOfflineRewardSP) / offlineData.getSpMin;
                if (minuteToCap > 0)
                {
                    TimeSpan ts = TimeSpan.FromMinutes(minuteToCap);

                    Debug.Log("SetLastOfflineRewardTime: minuteToCap=" + ts);
                    string content = LocalizationManager.instance.GetString("NOTIFICATION_OFFLINEREWARD");

                    SetLocalNotification(1, ts, title, content);
                }
            }
        }

        //免费紫晶
        TimeSpan adsTs = new TimeSpan(6, 0, 0) - new TimeSpan((DateTime.UtcNow.Ticks - LastAdsRewardTime));
        // Six hours minus the time since the last ad reward; it is positive only while the
        // cooldown is still running. Example: a reward 2 hours ago leaves 4 hours.
        if (adsTs.Ticks > 0)
        {
            string content = LocalizationManager.instance.GetString("NOTIFICATION_VIOLET");
            SetLocalNotification(2, adsTs, title, content);
        }

        //BP
		if (BpRecoverTime > 0L && BpRecoverTime - GetUnixTimeNow > 0L)
        {
            // BpRecoverTime and GetUnixTimeNow are in seconds, and ×10,000,000 converts seconds
            // into TimeSpan ticks.
            TimeSpan bpTs = new TimeSpan((BpRecoverTime - GetUnixTimeNow) * 10000000);
            string content = LocalizationManager.instance.GetString("NOTIFICATION_BP");
            SetLocalNotification(3, bpTs, title, content);
        }
    }

    private void SetLocalNotification(int id, TimeSpan ts, string title, string content)
    {
        // The setting lives in PlayerPrefs and defaults to 1 (on); 0 suppresses every
        // notification.
        var gg = PlayerPrefs.GetInt("senia_settings_notification", 1);

        if (gg == 0) { return; }

        NotificationManager.SendWithAppIcon(ts, title, content, Color.white, NotificationIcon.Message);
    }

    public bool CheckOfflineReward(int partnerTotalAtk)
    {
        // Read-only check: true when the collected SP is at least ten minutes' worth at the
        // current rate. CalculateOfflineReward applies the same threshold after it adds new SP.
        if (IsCheater) { return false; }
        OfflineRewardTable offlineTable = TableManager.instance.GetLoadedTable<OfflineRewardTable>("offline_reward");
        OfflineRewardData offlineData = offlineTable.GetOfflineRewardDataByPartnerTotalAtk(partnerTotalAtk);
        if (offlineData != null)
        {

            if (TotalOfflineRewardSP >= (offlineData.getSpMin * 10))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    public bool CalculateOfflineReward(int partnerTotalAtk)
    {
        if (IsCheater)
        {
            TotalOfflineRewardSP = 0;
            return false;
        }

        // Pending notifications are cancelled before the early return for zero attack.
        NotificationManager.CancelAll();

        if (partnerTotalAtk == 0)
        {
            return false;
        }

        if (LastOfflineRewardTime != 0)
        {
            DateTime current = DateTime.UtcNow;
            // The stamp is cleared straight away, so the same offline period cannot be counted
            // twice.
            TimeSpan pastTs = new TimeSpan(current.Ticks - LastOfflineRewardTime);
            LastOfflineRewardTime = 0;

            // A clock more than two hours behind the stamp flags the player and saves with the
            // PlayerPrefs backup.
            if (pastTs.TotalHours < -2)
            {
                // 齁齁警告
                UnityEngine.Debug.LogError("齁齁");
                IsCheater = true;
                SaveToPlayerPrefs(true);
                return false;
            }

            OfflineRewardTable offlineTable = TableManager.instance.GetLoadedTable<OfflineRewardTable>("offline_reward");

            OfflineRewardData offlineData = offlineTable.GetOfflineRewardDataByPartnerTotalAtk(partnerTotalAtk);

            if (offlineData != null)
            {
                // SP = offline minutes × rate, truncated, then capped at getSpCap. Example: 95.5
                // minutes at 4 per minute is 382; 300 + 382 = 682, which is capped at 600.
                int sp = (int)(pastTs.TotalMinutes * offlineData.getSpMin);
                TotalOfflineRewardSP += sp;

                TotalOfflineRewardSP = TotalOfflineRewardSP <= offlineData.getSpCap ? TotalOfflineRewardSP : offlineData.getSpCap;

                UnityEngine.Debug.LogFormat("上次離線分鐘={0}, partnerTotalAtk={1}, sp={2}, TotalOfflineRewardSP={3}", pastTs.TotalMinutes, partnerTotalAtk, sp, TotalOfflineRewardSP);


                if (TotalOfflineRewardSP >= (offlineData.getSpMin * 10))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("partnerTotalAtk=" + partnerTotalAtk);
                return false;
            }

        }
        else
        {
            UnityEngine.Debug.Log("LastOfflineRewardTime = 0");
            return false;
        }
    }

    public int GetOfflineRewardSp()
    {
        // Hands out the collected SP and clears it; a flagged player receives 0. The save skips
        // the PlayerPrefs backup.
        if (IsCheater)
        {
            // 齁齁警告
            UnityEngine.Debug.LogError("齁齁齁");

            TotalOfflineRewardSP = 0;
        }

        var totalSp = TotalOfflineRewardSP;
        TotalOfflineRewardSP = 0;
        SaveToPlayerPrefs(false);

        UnityEngine.Debug.LogError("GetOfflineRewardSp: totalSp=" + totalSp);
        return totalSp;
    }

    public bool IsNeedAddBagSpace()
    {
        // Starts from a copy of the bag and removes every item used in any preset of the current
        // character, leaving the unequipped items.
        var equipList = new List<SeniaEquipData>(ListEquipData);
        var equippedList = GetCurrentCharacterData().GetAllSetEquipDataList();
        for (int i = 0; i < equippedList.Count; i++)
        {
            var x = equippedList[i].uid;
            var data = equipList.Find(y =>
            {
                return y.uid == x;
            });
            if (data != null)
            {
                equipList.Remove(data);
            }
        }

        // More space is needed only while bagSpace is below the maximum and the unequipped items
        // fill it. Example: bagSpace 20 with 20 unequipped gives true, and 19 gives false.
        if (bagSpace >= SeniaDefineScriptableObject.instance.bagSpaceMAX || bagSpace > equipList.Count)
        {
            return false;
        }
        return true;
    }

    public void UpdateBpMax()
    {
        // Keeps BP_MAX in step with the defines asset.
        if(BP_MAX != SeniaDefineScriptableObject.instance.bpMax)
        {
            BP_MAX = SeniaDefineScriptableObject.instance.bpMax;
        }
    }

    #region 存檔相關

    public static void SaveDataAndQuit(string jsonText)
    {
        // Writes the given JSON encrypted, reloads the singleton from that file, and then quits;
        // Application.Quit does nothing in the Unity editor.
        File.WriteAllText(PATH_SAVEFILE, ObscuredPrefs.EncryptStringValue(SENIA_PLAYERDATA_KEY, jsonText));
        LoadFromPlayerPrefs();
        Application.Quit();
    }

    public static string SaveToPlayerPrefs(bool backupSave = false)
    {
        // Nothing is loaded yet, so nothing is saved and no instance is created.
        if (m_instance == null)
        {
            return null;
        }

        // 仍舊保留ObscuredPrefs這個key的：存到file去
        m_instance.prefsSP = m_instance.SP;
        m_instance.prefsViolet = m_instance.Violet;
        m_instance.prefsLastAdsRewardTime = m_instance.LastAdsRewardTime;
        m_instance.prefsIsRewardFBLike = m_instance.IsRewardFBLike;
        m_instance.prefsIsRewardFBLogin = m_instance.IsRewardFBLogin;

        // The JSON includes the mirrors filled just above, so the file holds these values in plain
        // fields inside the encrypted text.
        string json = JsonConvert.SerializeObject(m_instance);

        string jsonText = ObscuredPrefs.EncryptStringValue(SENIA_PLAYERDATA_KEY, json);

        // 存加密後字串
        File.WriteAllText(PATH_SAVEFILE, jsonText);

        //backup save to playerprefs
        if (backupSave)
        {
            // This copy is what RevertBackupSave reads when the file fails to decrypt.
            PlayerPrefs.SetString(SENIA_PLAYERDATA_KEY, jsonText);
            PlayerPrefs.Save();
        }

        //location trick
        m_instance.prefsSP = 0;
        // Zeroing the mirrors again leaves them empty in memory between saves, the same state
        // LoadFromPlayerPrefs leaves.
        m_instance.prefsViolet = 0;
        m_instance.prefsLastAdsRewardTime = 0;
        m_instance.prefsIsRewardFBLike = false;
        m_instance.prefsIsRewardFBLogin = false;

        return json;
    }

    public static void LoadFromPlayerPrefs()
    {
        if (!File.Exists(PATH_SAVEFILE))
        {
            // With no save file, fresh data is written at once so the next load finds a file.
            m_instance = new SeniaPlayerData();
            SaveToPlayerPrefs();
            return;
        }

        // 從存檔取得Json
        string jsonText = File.ReadAllText(PATH_SAVEFILE);

        // 用key解密為C#原型
        string json = ObscuredPrefs.DecryptStringValue(SENIA_PLAYERDATA_KEY, jsonText);
        if (json == null)
        {
            // A null result means the file could not be decrypted, so the PlayerPrefs backup is
            // used instead.
            json = RevertBackupSave();
        }

        try
        {
            m_instance = JsonConvert.DeserializeObject<SeniaPlayerData>(json);
        }
        catch
        {
            Debug.LogError("Parse save text failed");

            // If parsing fails, the data starts fresh and the save file is overwritten with it.
            m_instance = new SeniaPlayerData();
            SaveToPlayerPrefs();
            return;
        }
        if (m_instance.version != SAVEDATA_VERSION)
        {
            Debug.LogError("m_instance.version=" + m_instance.version + "; SAVEDATA_VERSION=" + SAVEDATA_VERSION);
            // A version mismatch deletes the stored data and replaces the instance with defaults;
            // the steps below then copy that fresh object's zeroed mirrors.
            ResetPlayerPrefs();
        }

        // 把ObscuredPrefs的資料塞進C# 型態
        m_instance.SP = m_instance.prefsSP;
        // Each value moves from its plain mirror into its Obscured field and the mirror is
        // cleared.
        m_instance.prefsSP = 0;

        m_instance.Violet = m_instance.prefsViolet;
        m_instance.prefsViolet = 0;

        m_instance.LastAdsRewardTime = m_instance.prefsLastAdsRewardTime;
        m_instance.prefsLastAdsRewardTime = 0;

        m_instance.IsRewardFBLike = m_instance.prefsIsRewardFBLike;
        m_instance.prefsIsRewardFBLike = false;

        m_instance.IsRewardFBLogin = m_instance.prefsIsRewardFBLogin;
        m_instance.prefsIsRewardFBLogin = false;
    }


    private static string RevertBackupSave()
    {
        // The backup sits in PlayerPrefs under the same key and is decrypted the same way as the
        // file.
        string metadataCode = PlayerPrefs.GetString(SENIA_PLAYERDATA_KEY);
        string json = ObscuredPrefs.DecryptStringValue(SENIA_PLAYERDATA_KEY, metadataCode);
        return json;
    }

    public static void ResetPlayerPrefs()
    {
        // Deletes the stored data and the save file, then resets the singleton to defaults;
        // nothing is written until the next save.
        ObscuredPrefs.DeleteAll();
        File.Delete(PATH_SAVEFILE);

        m_instance = new SeniaPlayerData();
    }

    #endregion

    public static string GetRankingUniqueID()
    {
        // Created once and cached in PlayerPrefs, separate from the save file; every call copies
        // it into RankUid.
        string id = PlayerPrefs.GetString("senia_ranking_uid");
        if (string.IsNullOrEmpty(id))
        {
            id = CreateRankingUniqueID();
            PlayerPrefs.SetString("senia_ranking_uid", id);
        }

        instance.RankUid = id;
        return id;
    }

    private static string CreateRankingUniqueID()
    {
        // Combines the device identifier with the current Unix seconds.
        string romkey = SystemInfo.deviceUniqueIdentifier + GetUnixTimeNow.ToString();
        Debug.Log(romkey);
        return romkey;
    }

    public static long GetUnixTimeNow
    {
        get
        {
            return ToUnixTime(DateTime.UtcNow);
        }
    }

    public static long ToUnixTime(DateTime date)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Whole seconds since 1970-01-01 UTC; Convert.ToInt64 rounds the double to the nearest
        // value.
        return Convert.ToInt64((date - epoch).TotalSeconds);
    }
    /// <summary>
    /// Assigned only by the load and reset methods.
    /// </summary>
    private static SeniaPlayerData m_instance = null;

    public static bool IsloadTableComplete = false;
}
