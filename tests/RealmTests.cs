/*
 * Drives the realm feature end to end through the battle scene. Each test builds a save with
 * StartBattle, which restarts the game on it, then kills mobs with Kill or opens the realm list
 * with OpenList, and checks the player data and the UI on top. Private BattleScene fields such as
 * canAttackMob, currentAreaID and currentBattleMobData are read by name through BattleField, so a
 * renamed field fails these tests. The tests treat ListRealmId as found realms in front and
 * pending ones behind, with ListRealmRemainTime holding one Unix end time for each found realm in
 * the same order.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game;

public class RealmTests
{
    /// <summary>
    /// Re-read on each access, so it always follows whatever instance is current after Game.Start
    /// loads a save.
    /// </summary>
    static SeniaPlayerData PD { get { return SeniaPlayerData.instance; } }
    /// <summary>
    /// Looked up anew on each access; it is null until a BattleScene exists, which the waits in
    /// StartBattle rely on.
    /// </summary>
    static BattleScene Scene { get { return Object.FindObjectOfType<BattleScene>(); } }


    /// <summary>A save past the prologue in the given area, holding realm 1 until realmEnd when given; returns once a mob can be attacked.</summary>
    static void StartBattle(int areaId, long realmEnd = 0)
    {
        // The first start gives a save to edit, and the second, with keepSave, boots from what
        // SaveToPlayerPrefs stored, so the edits are in place when the game loads.
        Game.Start();
        PD.isClearPrologue = true;
        PD.ListReadedStoryID.Add("chapter1_01");
        PD.CurrentAreaID = PD.LastAreaID = areaId;
        // With the default 0 no realm is added, so ListRealmId keeps only what the game itself put
        // there.
        if (realmEnd != 0)
        {
            // Id and end time go in as a pair, which makes realm 1 a found realm; a past end time
            // makes it one that has already run out.
            PD.ListRealmId.Add(1);
            PD.ListRealmRemainTime.Add(realmEnd);
        }
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop", 60f));
        SceneManager.instance.ChangeScene("Battle");  // HomeTop's battle button
        // Waiting for canAttackMob ensures a mob is in place before Kill reads
        // currentBattleMobData.
        Assert.True(Game.RunUntil(() => Scene != null && BattleField<bool>("canAttackMob"), 60f));
    }

    /// <summary>Kills the mob at hand; returns once the next can be attacked or a realm was found.</summary>
    static void Kill()
    {
        var mob = BattleField<BattleMobData>("currentBattleMobData");
        // With hp 1, a single tap attack kills the mob whatever the player's damage.
        mob.currentHp = 1;
        Scene.OnClickTapAttack();
        // && binds tighter than ||, so this waits for either the realm-found popup or a different
        // mob object that can be attacked; the reference comparison tells a new spawn from the old
        // one.
        Assert.True(Game.RunUntil(() => Top<RealmTouchUI>() != null || BattleField<BattleMobData>("currentBattleMobData") != mob && BattleField<bool>("canAttackMob"), 60f));
    }

    static RealmUI OpenList()
    {
        Assert.True(HostInput.Tap("btn_menu_realm"));  // the menu's realm button
        Assert.True(Game.RunUntil(() => Top<RealmUI>() != null, 5f));
        // A predicate that never holds makes RunUntil a plain wait of one second, letting the list
        // fill its texts and icons; the same idiom is used throughout these tests.
        Game.RunUntil(() => false, 1f);
        return Top<RealmUI>();
    }

    [Fact]
    public void Kills_UpToTheIntervalsCount_FindTheRealm_AndItsListOpens()
    {
        StartBattle(11);
        Assert.Equal(1, PD.CurrentIntervalInfo[0]);
        // CurrentIntervalInfo[2] is taken as the number of kills before a realm is found, and the
        // range 4 to 6 bounds the loop below.
        int need = PD.CurrentIntervalInfo[2];
        Assert.InRange(need, 4, 6);
        int realmId = PD.ListRealmId.Single();
        Assert.Empty(PD.ListRealmRemainTime);

        int kills = 0;
        // The cap of 10 ends the loop if no realm appears; the kill count may be one past need, so
        // with need 5 both 5 and 6 kills pass.
        while (Top<RealmTouchUI>() == null && kills < 10)
        {
            Kill();
            kills++;
        }
        Assert.InRange(kills, need, need + 1);
        Assert.Equal(realmId, PD.ListRealmId[0]);
        // A found realm lasts an hour: now plus 3600, less up to ten seconds spent before this
        // check.
        Assert.InRange(PD.ListRealmRemainTime.Single() - SeniaPlayerData.GetUnixTimeNow, 3590, 3600);
        Assert.True(BattleField<bool>("isPause"));

        // Calls the popup's animation end directly instead of waiting for its clip; that call
        // opens the realm list.
        Top<RealmTouchUI>().OnAnimatorEnd();
        Assert.True(Game.RunUntil(() => Top<RealmUI>() != null, 5f));
        Game.RunUntil(() => false, 1f);
        var ui = Top<RealmUI>();
        // Realm 1 is shown as flames and any other id as mist.
        Assert.Equal(PD.ListRealmId[0] == 1 ? "Realm of Flames" : "Realm of Mist", ui.realmName.text);
        // One hour left reads 01:00, or 00:59 once a second has gone by.
        Assert.Matches("Disappears in 0(0:59|1:00)", ui.textDisappear.text);
        Assert.All(ui.realmItemIcons, x => Assert.NotNull(x.ImageIcon));
        Assert.True(HostInput.Tap("btnChallengeNow"));
        // Challenging moves the battle into a realm area, numbered 40 or above.
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") >= 40 && BattleField<bool>("canAttackMob"), 60f));
    }

    [Fact]
    public void ChallengeNow_FightsTheRealmBoss_AndItsClearGrantsTheRewardsAndRemovesIt()
    {
        StartBattle(12, SeniaPlayerData.GetUnixTimeNow + 3600);
        long sp = PD.SP;
        // What should remain once the found realm is cleared: only the pending realms behind it.
        var pending = PD.ListRealmId.Skip(1).ToList();
        OpenList();
        Assert.True(HostInput.Tap("btnChallengeNow"));
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") == 40 && BattleField<bool>("canAttackMob"), 60f));
        // Index 0 selects the realm being fought, while LastAreaID keeps area 12 for the return.
        Assert.Equal(0, PD.SelectRealmIdx);
        Assert.Equal(12, PD.LastAreaID);

        // The expected rewards are realm 1's: two each of items 300 and 301, equipment 1002 and
        // 300 SP.
        Kill();
        Assert.Equal(2, PD.GetItemCount(300));
        Assert.Equal(2, PD.GetItemCount(301));
        Assert.Single(PD.ListEquipData, x => x.id == 1002);
        Assert.Equal(sp + 300, (long)PD.SP);
        Assert.Equal(pending, PD.ListRealmId);
        Assert.Empty(PD.ListRealmRemainTime);
        Assert.Equal(-1, PD.SelectRealmIdx);
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") == 12 && BattleField<bool>("canAttackMob"), 60f));
    }

    [Fact]
    public void TheArrowsStepThroughTheFoundRealms_AndLaterClosesTheListKeepingThem()
    {
        StartBattle(12, SeniaPlayerData.GetUnixTimeNow + 3600);
        // Realm 2 is inserted behind realm 1 with its own end time, so two found realms sit in
        // front of the pending ones.
        PD.ListRealmId.Insert(1, 2);
        PD.ListRealmRemainTime.Add(SeniaPlayerData.GetUnixTimeNow + 3600);
        var found = PD.ListRealmId.ToList();
        var ui = OpenList();
        Assert.Equal("Realm of Mist", ui.realmName.text);
        // The arrows step to the other found realm and back again, as the names shown confirm.
        Assert.True(HostInput.Tap("arrows1"));
        Game.RunUntil(() => false, 1f);
        Assert.Equal("Realm of Flames", ui.realmName.text);
        Assert.True(HostInput.Tap("arrows0"));
        Game.RunUntil(() => false, 1f);
        Assert.Equal("Realm of Mist", ui.realmName.text);

        // Challenging later only closes the list; realms, selection and area stay as they were.
        Assert.True(HostInput.Tap("btnChallengeLater"));
        Assert.True(Game.RunUntil(() => Top<RealmUI>() == null, 5f));
        Assert.Equal(found, PD.ListRealmId);
        Assert.Equal(-1, PD.SelectRealmIdx);
        Assert.Equal(12, BattleField<int>("currentAreaID"));
    }

    [Fact]
    public void AFullBag_RefusesTheChallenge_WithTheBagSpaceOffer()
    {
        StartBattle(12, SeniaPlayerData.GetUnixTimeNow + 3600);
        while (PD.ListEquipData.Count <= PD.bagSpace) PD.AddWeapon(1001);
        var list = OpenList();
        Assert.True(HostInput.Tap("btnChallengeNow"));
        // The bag-space cost offer opens on top while the realm list stays active behind it and no
        // area change happens.
        Assert.True(Game.RunUntil(() => Top<CommonCostInfoUI>() != null, 5f));
        Assert.True(list != null && list.gameObject.activeInHierarchy);
        Assert.Equal(12, BattleField<int>("currentAreaID"));
        Assert.Equal(-1, PD.SelectRealmIdx);
    }

    [Fact]
    public void ARealmPastItsTime_IsRemoved_OnEnteringAnArea_AndFromItsOpenList()
    {
        // This realm ended a minute ago, so entering area 12 drops it along with its time, leaving
        // only the pending realm.
        StartBattle(12, SeniaPlayerData.GetUnixTimeNow - 60);
        var pending = PD.ListRealmId.ToList();
        Assert.Single(pending);
        Assert.Empty(PD.ListRealmRemainTime);

        PD.ListRealmId.Insert(0, 1);
        // Realm 1 is found again with one second left, so the list opened next runs out while it
        // is open.
        PD.ListRealmRemainTime.Add(SeniaPlayerData.GetUnixTimeNow + 1);
        var list = OpenList();
        // Blocking the thread lets the Unix clock pass the end time while the game stands still;
        // RunUntil then gives the list frames to react.
        System.Threading.Thread.Sleep(1100);
        // Unity's == on a destroyed object is true, so this waits for the list object to be
        // destroyed.
        Assert.True(Game.RunUntil(() => list == null, 5f));
        Assert.Equal(pending, PD.ListRealmId);
        Assert.Empty(PD.ListRealmRemainTime);
    }
}
