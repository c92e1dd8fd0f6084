/*
 * HomeTop tests. StartHome writes a cleared save, applies the test's edit and saves it. Restart
 * then boots with keepSave, so HomeTop is built from that saved file. Taps go through HostInput by
 * object name. WaitFor gives each window time to appear and settle. Restart is also used in the
 * middle of a test to check what survives a reload. The tests cover BP recovery, main story, god
 * realm challenges, trades, the home setting, offline rewards with the clock check, and the back
 * key.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTopTests
{
    /// <summary>
    /// Boots into HomeTop a save whose prologue and every map are cleared, replaying map 4, with
    /// partners 501 and 713 and 5 ore, after the given change to the saved data.
    /// </summary>
    static HomeTopUI StartHome(Action<SeniaPlayerData> edit = null)
    {
        Game.Start();
        var data = SeniaPlayerData.instance;
        data.isClearPrologue = true;
        // Every map from 1 to 8 is marked cleared; the main story test later overwrites this with
        // its own ClearMap bitmask.
        for (int map = 1; map <= 8; map++) data.SaveClearMap(map);
        data.CurrentAreaID = data.LastAreaID = 22;
        data.UnlockPartner(501);
        data.UnlockPartner(713);
        // Five of item 300 are the ore the trade test spends.
        data.AddItemCount(300, 5);
        if (edit != null) edit(data);
        SeniaPlayerData.SaveToPlayerPrefs();
        return Restart();
    }

    static HomeTopUI Restart()
    {
        Game.Start(keepSave: true);
        HomeTopUI ui = null;
        // The lambda stores the found UI in ui so it can be returned; taps are only safe to send
        // once loading is complete and isClick is false.
        Assert.True(Game.RunUntil(() => (ui = Find<HomeTopUI>()) != null && ui.isLoadingComplete && !ui.isClick));
        return ui;
    }

    static T Find<T>() where T : Component
    {
        return Host.AllComponents(false).OfType<T>().LastOrDefault();
    }

    static T WaitFor<T>() where T : Component
    {
        // Waits up to 5 simulated seconds for the window to exist, then runs another half second
        // before returning it.
        Assert.True(Game.RunUntil(() => Find<T>() != null, 5f));
        Host.RunFor(0.5f);
        return Find<T>();
    }

    [Fact]
    public void Bp_IsDerivedFromTheRecoverTime()
    {
        // 1800 * 2 + 900 puts recovery 4500 s ahead: two whole 1800 s intervals plus 900 s. The
        // test expects BP 2 and a timer of 14 or 15 minutes, that 900 s less the time the restart
        // took.
        var ui = StartHome(d => d.BpRecoverTime = SeniaPlayerData.GetUnixTimeNow + 1800 * 2 + 900);
        Assert.Equal(2, SeniaPlayerData.instance.BP);
        Assert.Equal("2", ui.textNowBp.text);
        Assert.Equal(2, ui.objBP.Count(o => o.activeSelf));
        Assert.Matches(@"^00:1[45]:\d\d$", ui.textBpRecover.text);
    }

    [Fact]
    public void MainStory_ALockedMapIsIgnored_AndAnOpenOneGoesToBattleAfterTheConfirm()
    {
        // Setting bits 1, 2 and 3 gives 14, so only maps 1 to 3 count as cleared. Five units are
        // listed: unit04 ignores the tap, and unit02 opens a confirm dialog.
        StartHome(d => d.ClearMap = (1 << 1) | (1 << 2) | (1 << 3));
        Assert.True(HostInput.Tap("btn_main_quest"));
        WaitFor<MainStoryUiUnit>();
        Assert.Equal(5, Host.AllComponents(false).OfType<MainStoryUiUnit>().Count());

        Assert.True(HostInput.Tap("unit04"));
        Host.RunFor(1f);
        Assert.Null(Find<CommonInfoUI>());

        Assert.True(HostInput.Tap("unit02"));
        WaitFor<CommonInfoUI>();
        Assert.True(HostInput.Tap("YesBtn"));
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        // Confirming unit02 is expected to start the battle in area 16.
        Assert.Equal(16, SeniaPlayerData.instance.CurrentAreaID);
    }

    [Fact]
    public void FieldOfGod_SpendsBp_AndOffersVioletWhenBpIsShort()
    {
        void ChallengeGodRealm()
        {
            Assert.True(HostInput.Tap("btn_field_of_god"));
            WaitFor<FieldOfGodUI>();
            Assert.True(HostInput.Tap("btnTag1"));
            WaitFor<FieldOfGodUiUnit>();
            Assert.True(HostInput.Tap("unit00"));
            WaitFor<GodRealmUI>();
            Assert.True(HostInput.Tap("btn_challenge"));
        }

        StartHome();
        ChallengeGodRealm();
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        Assert.Equal(2, SeniaPlayerData.instance.BP);
        Assert.Equal(3, SeniaPlayerData.instance.SelectGodRealmIdx);

        // Restart keeps the save, so the second challenge starts from BP 2. It must show a cost
        // dialog with Yes disabled, and backing out with No stays in HomeTop without spending BP.
        Restart();
        ChallengeGodRealm();
        var cost = WaitFor<CommonCostInfoUI>();
        Assert.False(cost.YesBtn.interactable);
        Assert.True(HostInput.Tap("NoBtn"));
        Host.RunFor(1f);
        Assert.Equal("HomeTop", Host.ActiveScene);
        Assert.Equal(2, SeniaPlayerData.instance.BP);
    }

    [Fact]
    public void Trade_GivesTheRewardForItsCost_AndRefusesWhenMaterialsAreShort()
    {
        StartHome();
        Assert.True(HostInput.Tap("btn_trade"));
        WaitFor<TradeItemUI>();
        Assert.True(HostInput.Tap("tradeItemUI(Clone)#2"));
        WaitFor<CommonCostInfoUI>();
        Assert.True(HostInput.Tap("YesBtn"));
        var reward = WaitFor<GetRewardUI>();
        // The box rolls one ore, crystal or scale; the 5 ore it cost are gone.
        int[] materials = { 300, 301, 302 };
        Assert.Equal(1, materials.Sum(id => SeniaPlayerData.instance.GetItemCount(id)));
        Assert.Equal("x1", reward.GetComponentInChildren<ItemIconUI>().textCount.text);
        Assert.True(HostInput.Tap("btnClose"));
        Host.RunFor(1f);
        Assert.Null(Find<GetRewardUI>());

        Assert.True(HostInput.Tap("tradeItemUI(Clone)#2"));
        var refusal = WaitFor<CommonCostInfoUI>();
        // With the ore gone, the same trade opens a refusal whose first Text is the localized
        // UI_TRADE_NO_ITEM, and the material count stays at 1.
        Assert.Equal(LocalizationManager.instance.GetString("UI_TRADE_NO_ITEM"), refusal.GetComponentsInChildren<UnityEngine.UI.Text>().First().text);
        Assert.Equal(1, materials.Sum(id => SeniaPlayerData.instance.GetItemCount(id)));
    }

    [Fact]
    public void IndexSet_TheChosenCharacterAndBackgroundAreKeptAfterARestart()
    {
        StartHome();
        Assert.True(HostInput.Tap("btn_home_setting"));
        WaitFor<IndexSetUI>();
        Assert.True(HostInput.Tap("unitChara(Clone)#2"));
        Assert.True(HostInput.Tap("tags_active1"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("unitBg(Clone)#3"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("btnSave"));
        Host.RunFor(1f);

        var ui = Restart();
        // The chosen character and background survive the restart as the spawned children of
        // TachiePos and BgPos.
        Assert.Equal("tachie_501(Clone)", ui.TachiePos.GetChild(0).name);
        Assert.Equal("bg_tower(Clone)", ui.BgPos.GetChild(0).name);
        // Tapping the character plays one of its lines.
        Assert.True(HostInput.Tap("btn_tachie"));
        Host.RunFor(1f);
        // The text must be that one line, so the character tapped here has a single line to pick.
        Assert.Equal("Lee is here to help!", ui.textCharaDialog.text);
    }

    [Fact]
    public void OfflineReward_AccruesWhileAwayUpToTheCap_AndIsClaimedAsSp()
    {
        StartHome();
        long sp = SeniaPlayerData.instance.SP;
        // Pausing stamps LastOfflineRewardTime. Moving it back one day in ticks makes the resume
        // count a full day away, enough to reach the 300 SP cap.
        Host.ApplicationPause(true);
        Assert.NotEqual(0, SeniaPlayerData.instance.LastOfflineRewardTime);
        SeniaPlayerData.instance.LastOfflineRewardTime -= TimeSpan.FromDays(1).Ticks;
        Host.ApplicationPause(false);
        // Partners 501 and 713 give offline SP level 2, capped at 300.
        Assert.Equal(300, SeniaPlayerData.instance.TotalOfflineRewardSP);

        Assert.True(HostInput.Tap("btn_menu_offline_reward"));
        WaitFor<OfflineRewardUI>();
        Assert.True(HostInput.Tap("btnYes"));
        Assert.Equal(sp + 300, (long)SeniaPlayerData.instance.SP);
        Assert.Equal((sp + 300).ToString(), Game.Top<MenuUI>().textSp.text);
        Assert.Equal(0, SeniaPlayerData.instance.TotalOfflineRewardSP);
        // After the claim the total is 0, and the offline reward button can no longer be tapped.
        Assert.False(HostInput.Tap("btn_menu_offline_reward"));
    }

    [Fact]
    public void HomeButtons_CloseTheMenusWindows_SoTheMenuButtonOpensItAgain()
    {
        var ui = StartHome();
        Assert.True(HostInput.Tap("btn_menu_bag"));
        WaitFor<BagUI>();
        Assert.True(HostInput.Tap("btn_main_quest"));
        WaitFor<MainStoryUI>();
        Assert.Null(Find<BagUI>());
        Assert.True(HostInput.Tap("btn_menu_bag"));
        Assert.NotNull(WaitFor<BagUI>());
    }

    [Fact]
    public void OfflineReward_AClockPutBackThreeHours_MarksACheater_AndGivesNothing()
    {
        StartHome();
        Host.ApplicationPause(true);
        // Moving the stamp three hours forward puts it after the resume time, which must mark the
        // player as a cheater and pay nothing.
        SeniaPlayerData.instance.LastOfflineRewardTime += TimeSpan.FromHours(3).Ticks;
        Host.ApplicationPause(false);
        Assert.True(SeniaPlayerData.instance.IsCheater);
        Assert.Equal(0, SeniaPlayerData.instance.TotalOfflineRewardSP);
    }

    [Fact]
    public void BackKey_WithNoWindowOpen_AsksTheAndroidBridgeToExit()
    {
        StartHome();
        var log = new StringWriter();
        var stdout = Console.Out;
        // The exit request is checked through the bridge call name written to the console. Normal
        // output is restored before the assert.
        Console.SetOut(log);
        Input.PressKey(KeyCode.Escape);
        Host.RunFrames(2);
        Console.SetOut(stdout);
        Assert.Contains("org.roid.sharp.ILBridge.exit", log.ToString());
    }
}
