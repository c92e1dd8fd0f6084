/*
 * Drives the ranking feature end to end through the running game. Each test boots a level 40 save,
 * taps or presses named UI objects, runs simulated frames, then checks the player data, the
 * topmost UI and the JSON file the local ranking server writes into the test data folder.
 * StartLevel40 must come first in every test, as it starts the host and leaves HomeTop shown;
 * OpenRanking, Step, StartTrial1 and Wave then act on that running game. Scores are either earned
 * in a real battle, or driven straight through RankingManager, where StartTrial1 and Wave take the
 * battle's place. Dates come from the local clock, because the server files its entries under
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class RankingTests
{

    /// <summary>
    /// Gives the local date offset days away in the "yyyy-MM-dd" form the ranking server keys its
    /// entries by, so Day(0) finds today's uploads and Day(-1) seeds yesterday's.
    /// </summary>
    static string Day(int offset) { return DateTime.Now.AddDays(offset).ToString("yyyy-MM-dd"); }

    /// <summary>
    /// Writes a level 40 save (prologue cleared, the skills of level 40 open) and boots it into HomeTop;
    /// with a name it is a ranking player who has read the rules and holds flag 1.
    /// </summary>
    static SeniaPlayerData StartLevel40(string rankName = null, params int[] scores)
    {
        // The first boot empties the data folder and serves only to get a loaded player object to
        // edit; the save written below is what the second boot reads.
        Game.Start();
        Assert.True(Game.RunUntil(() => SeniaPlayerData.IsloadTableComplete));
        var data = SeniaPlayerData.instance;
        data.isClearPrologue = true;
        data.CurrentAreaID = data.LastAreaID = 12;
        data.GetCurrentCharacterData().Level = 40;
        TableManager.instance.GetLoadedTable<SkillTable>("skill").UpdateSkillUnlock();
        if (rankName != null)
        {
            data.RankId = rankName;
            data.RankFlag = "1";
            PlayerPrefs.SetInt("senia_ranking_read_first_rule", 1);
        }
        // Scores fill RankingScores from index 0 up; slots not given keep their loaded values.
        for (int i = 0; i < scores.Length; i++) data.RankingScores[i] = scores[i];
        SeniaPlayerData.SaveToPlayerPrefs();
        // keepSave leaves the data folder in place, so this boot loads the edited save through
        // normal startup; the in-memory player object is dropped by Game's static reset.
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop"));
        // A condition that never holds makes RunUntil run the full three simulated seconds so
        // HomeTop's opening can settle; its false result is ignored.
        Game.RunUntil(() => false, 3f);
        return SeniaPlayerData.instance;
    }

    static RankingTopUI OpenRanking()
    {
        Assert.True(HostInput.Tap("btn_eternal_realm"));
        Game.RunUntil(() => false, 3f);
        return Top<RankingTopUI>();
    }

    static void Step(string pressOrTap)
    {
        // A path holding a dot goes to HostInput.Press, anything else to HostInput.Tap; a false
        // result fails the test.
        Assert.True(pressOrTap.Contains('.') ? HostInput.Press(pressOrTap, null) : HostInput.Tap(pressOrTap));
        Game.RunUntil(() => false, 1.5f);
    }

    [Fact]
    public void ANewPlayer_ReadsTheRules_NamesThemselves_PicksAFlag_AndTheirEntryIsUploaded()
    {
        var data = StartLevel40();
        OpenRanking();
        Step("btnClose");
        // An empty name is typed first, and the confirm after it must leave no CommonInfoUI on
        // top, so an empty name gets no confirmation dialog.
        Assert.True(HostInput.Type("inputField", ""));
        Step("btnConfirm");
        Assert.Null(Top<CommonInfoUI>());
        HostInput.Type("inputField", "Senia");
        Step("btnConfirm");
        Step("YesBtn");
        // The flag button btn#3 is what later shows up as RankFlag "3" and the uploaded flagId
        // "3".
        Step("btn#3");
        Step("btnConfirm");
        Step("YesBtn");

        Assert.Equal("Senia", data.RankId);
        Assert.Equal("3", data.RankFlag);
        Assert.Equal(5, Top<RankingTopUI>().progressUnitParent.childCount);
        // The server files entries by date and then by userId, so finding this entry under RankUid
        // shows that the upload sent RankUid as its userId.
        var entry = JObject.Parse(File.ReadAllText(Path.Combine(Game.DataPath, "functions_server.json")))[Day(0)][data.RankUid];
        Assert.Equal("Senia", (string)entry["name"]);
        Assert.Equal("3", (string)entry["flagId"]);
        Assert.Equal(40, (int)entry["lv"]);
    }

    [Fact]
    public void ATrial_StartsABattleOnItsArea_AndItsClearIsScoredFromTheWaves()
    {
        var data = StartLevel40("Senia");
        OpenRanking();
        Step("progressUnit(Clone)/btnChallenge#1");
        Step("YesBtn");
        // The challenge loads Battle on area 60, replacing the save's area 12, which is checked
        // again after returning home.
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle", 10f));
        Assert.Equal(60, data.CurrentAreaID);

        var canAttack = typeof(BattleScene).GetField("canAttackMob", BindingFlags.Instance | BindingFlags.NonPublic);
        var mob = typeof(BattleScene).GetField("currentBattleMobData", BindingFlags.Instance | BindingFlags.NonPublic);
        // Runs at most 2000 rounds of 0.2 simulated seconds. In each round where the battle
        // accepts attacks, the current mob is set to 1 HP and tapped once, so every mob falls to
        // one tap until RankingScoreUI appears.
        for (int i = 0; i < 2000 && Top<RankingScoreUI>() == null; i++)
        {
            var scene = Top<BattleScene>();
            if (scene != null && (bool)canAttack.GetValue(scene))
            {
                ((BattleMobData)mob.GetValue(scene)).currentHp = 1;
                scene.OnClickTapAttack();
            }
            Game.RunUntil(() => false, 0.2f);
        }
        // Five waves of 100 points and the clear's 500; the clock never ran, as no mob's show animation told it to start.
        Assert.Equal("1000", Top<RankingScoreUI>().textScore.text);
        Assert.Equal(1000, data.RankingScores[0]);

        Step("btnClose");
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop" && Top<RankingTopUI>() != null, 20f));
        Game.RunUntil(() => false, 3f);
        // Closing the score screen returns to HomeTop with the ranking open and the area back to
        // the save's 12.
        Assert.Equal(12, SeniaPlayerData.instance.CurrentAreaID);
        Assert.Equal("1000", Top<RankingTopUI>().textScore.text);
        var entry = JObject.Parse(File.ReadAllText(Path.Combine(Game.DataPath, "functions_server.json")))[Day(0)][data.RankUid];
        Assert.Equal(1000, (int)entry["score"]);
    }

    /// <summary>Starts trial 1 half a second off the counter's one-second tick.</summary>
    static void StartTrial1()
    {
        RankingManager.instance.RegisterEvent(TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial").listTableData[0]);
        Game.RunUntil(() => false, 0.5f);
    }

    /// <summary>A wave ends after the given seconds of its mob on show.</summary>
    static void Wave(int seconds)
    {
        // MobShow is what starts the counter, as a mob's show animation would; CounterPause then
        // stops it, so each call adds its seconds to the time counted against the score.
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.MobShow);
        Game.RunUntil(() => false, seconds);
        RankingManager.instance.CounterPause();
    }

    [Fact]
    public void TheScore_IsWavesTimesTheirPointsLessTheSeconds_PlusTheClearBonus_AndANewBestIsSavedAndShown()
    {
        StartLevel40("Senia", 100);
        StartTrial1();
        Wave(3);
        Wave(5);
        RankingManager.instance.UnRegisterEvent();
        Assert.True(Game.RunUntil(() => Top<RankingScoreUI>() != null, 3f));

        var ui = Top<RankingScoreUI>();
        // Two waves of 100 points, less the 3 + 5 seconds counted, plus the clear's 500: 200 - 8 +
        // 500 = 692. That is above the saved best of 100, so the new-score mark shows.
        Assert.Equal((2 * 100 - 8 + 500).ToString(), ui.textScore.text);
        Assert.True(ui.imageNewScore.activeSelf);
        // Reloading from PlayerPrefs shows the new best was saved, not only held in memory.
        SeniaPlayerData.LoadFromPlayerPrefs();
        Assert.Equal(692, SeniaPlayerData.instance.RankingScores[0]);
    }

    [Fact]
    public void AScoreBelowTheBest_IsShownWithoutARecord_AndTheBestStays()
    {
        var data = StartLevel40("Senia", 900);
        StartTrial1();
        Wave(5);
        RankingManager.instance.UnRegisterEvent(true);
        Assert.True(Game.RunUntil(() => Top<RankingScoreUI>() != null, 3f));

        var ui = Top<RankingScoreUI>();
        // One wave of 100, less its 5 seconds, plus 500 gives 595, which is below the best of 900,
        // so the best stays unchanged.
        Assert.Equal("595", ui.textScore.text);
        Assert.False(ui.imageNewScore.activeSelf);
        Assert.Equal(900, data.RankingScores[0]);
    }

    [Fact]
    public void ANewDay_ClearsTheDailyScores_AndGrantsYesterdaysRankRewardOnce()
    {
        var data = StartLevel40("Senia", 300, 500);
        data.AlreadyOpenTodayTreasure = true;
        // The time service last looked yesterday, and the ranking stand-in holds yesterday's entries
        // (a name holding "block" is still a ranking, not a block).
        PlayerPrefs.SetString("ggmanager_last_day", Day(-1));
        string uid = SeniaPlayerData.GetRankingUniqueID();
        // Sorted descending, yesterday's scores are 5000, 800 and 20, so this player ranked
        // second; that is the reward the screen names and pays 200 violet for.
        var day = new JObject { { "p1", new JObject { { "userId", "p1" }, { "name", "Iceblock" }, { "score", 5000 } } },
            { uid, new JObject { { "userId", uid }, { "score", 800 } } }, { "p3", new JObject { { "userId", "p3" }, { "score", 20 } } } };
        File.WriteAllText(Path.Combine(Game.DataPath, "functions_server.json"), new JObject { { Day(-1), day } }.ToString());
        long violet = data.Violet;

        // With ggmanager_last_day holding yesterday, GGManager.isNewDay answers true once, which
        // clears the daily scores and the treasure flag; that call also stores today.
        OpenRanking();
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, data.RankingScores);
        Assert.False(data.AlreadyOpenTodayTreasure);
        var reward = Top<RankingRankRewardUI>();
        Assert.Equal("Rank 2 reward", reward.textTitle.text);
        Assert.Equal(violet + 200, (long)data.Violet);

        Step("btnConfirm");
        Step("btnClose");
        data.RankingScores[0] = 400;
        // Today is already stored, so this open is not a new day: the 400 stays, and no second
        // reward or violet is given.
        OpenRanking();
        Assert.Equal(400, data.RankingScores[0]);
        Assert.Null(Top<RankingRankRewardUI>());
        Assert.Equal(violet + 200, (long)data.Violet);
    }

    [Fact]
    public void TheTreasureOfTheTierReached_OpensOnceADay()
    {
        var data = StartLevel40("Senia", 300, 500);
        GGManager.isNewDay();  // the time service has seen today already, so today's scores stand
        var top = OpenRanking();
        long sp = data.SP;
        Assert.Equal("Bronze Chest", top.textTreasureName.text);
        Step("btnOpenTreasure");
        Step("YesBtn");
        Assert.True(Game.RunUntil(() => Top<RankingRewardUI>() != null, 3f));
        Game.RunUntil(() => false, 1f);
        // Opening the chest pays 1000 SP, leaves 3 of item 300 and marks today's chest as opened.
        Assert.Equal(sp + 1000, (long)data.SP);
        Assert.Equal(3, data.GetItemCount(300));
        Assert.True(data.AlreadyOpenTodayTreasure);

        Step("btnConfirm");
        Step("btnClose");
        OpenRanking();
        // Once AlreadyOpenTodayTreasure is set, a second open on the same day finds no tappable
        // btnOpenTreasure.
        Assert.False(HostInput.Tap("btnOpenTreasure"));
    }

    [Fact]
    public void TheRulesScreens_ListTheRankTiersAndTheChests()
    {
        StartLevel40("Senia");
        OpenRanking();
        Step("btnRule");
        // The rules screen lists five rank tiers, and the trial rules screen lists five entries as
        // well.
        Assert.Equal(5, Top<RankingRuleUI>().unitParent.childCount);
        Assert.Equal("Platnum Trophy", Top<RankingRuleUI>().unitParent.Find("unit01").GetComponent<RankingRuleUnit>().textTrophyName.text);
        Step("btnClose");
        Step("btnTrialRule");
        Assert.Equal(5, Top<RankingTrialRuleUI>().unitParent.childCount);
    }
}
