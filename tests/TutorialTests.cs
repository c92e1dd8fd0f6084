/*
 * Tests the tutorials run with tutorials set: the attack tutorial in battle, the home top quest
 * tutorial and the rating prompt. Ui and Scene look up the live objects on each access, and Done
 * checks for a state's number in ListTutorialFlag, where finished tutorials are recorded. Tests
 * that need a particular save edit it after a first start, save it and restart with keepSave.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static BattleScene Scene { get { return Object.FindObjectOfType<BattleScene>(); } }
    static TutorialUI Ui { get { return Object.FindObjectOfType<TutorialUI>(); } }
    static bool Done(TutorialManager.TUTORIAL_STATE state) { return SeniaPlayerData.instance.ListTutorialFlag.Contains((int)state); }

    [Fact]
    public void Attack_ShowsItsText_AdvancesWithTaps_IsRecorded_AndDoesNotStartAgain()
    {
        Game.Start(tutorials: true);
        SeniaPlayerData.instance.ListReadedStoryID.AddRange(new[] { "prologue_01", "prologue_boss" });
        Assert.True(Game.RunUntil(() => Ui != null && Ui.tutoText.text == "Tap the enemy to attack!", 60f));
        Assert.True(Ui.rectArrow.gameObject.activeSelf);
        bool secondStep = false;
        // Attacks up to 600 times, a second of game time each, until the flag is set; the second
        // text must show at some point along the way.
        for (int i = 0; i < 600 && !Done(TutorialManager.TUTORIAL_STATE.ATTACK); i++)
        {
            Scene.OnClickTapAttack();
            Game.RunUntil(() => false, 1f);
            secondStep |= Ui != null && Ui.tutoText.text == "Great! Keep attacking to defeat it.";
        }
        Assert.True(secondStep);
        Assert.True(Done(TutorialManager.TUTORIAL_STATE.ATTACK));
        Assert.True(Game.RunUntil(() => Ui == null, 2f));
        // Saved at area 1 so the restart below returns to battle, where no tutorial may show
        // again.
        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID = 1;
        SeniaPlayerData.SaveToPlayerPrefs();

        Game.Start(keepSave: true, tutorials: true);
        Assert.True(Game.RunUntil(() => Scene != null && Object.FindObjectOfType<BattleMobData>() != null, 60f));
        Assert.False(Game.RunUntil(() => Ui != null, 10f));
    }

    [Fact]
    public void HomeTopQuest_StartsInHomeTopAtArea11_OtherButtonsLocked_AndEndsOnTheMapList()
    {
        Game.Start();
        SeniaPlayerData.instance.isClearPrologue = true;
        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID = 11;
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true, tutorials: true);
        Assert.True(Game.RunUntil(() => Ui != null && Ui.tutoText.text.StartsWith("Welcome home"), 60f));
        Host.RunFor(1f);
        // The main quest button refuses taps until the five tutoBtn steps have been tapped
        // through.
        Assert.False(HostInput.Tap("btn_main_quest"));
        foreach (var target in new[] { "tutoBtn", "tutoBtn", "tutoBtn", "tutoBtn", "tutoBtn", "btn_main_quest" })
        {
            Assert.True(HostInput.Tap(target));
            Host.RunFor(1f);
        }
        Assert.Equal("Choose the map to continue your journey.", Ui.tutoText.text);
        Assert.True(HostInput.Tap("unit01"));
        Assert.True(Game.RunUntil(() => Ui == null, 2f));
        Assert.True(Done(TutorialManager.TUTORIAL_STATE.HOME_TOP_QUEST));
    }

    [Fact]
    public void Rating_YesOpensTheStorePageOfTheApp()
    {
        Game.Start();
        Assert.True(Game.RunUntil(() => SeniaPlayerData.IsloadTableComplete, 60f));
        // IgnoreTutorial is cleared so that StartTutorial actually shows the rating prompt.
        SeniaDefineScriptableObject.instance.IgnoreTutorial = false;
        MovementEffects.Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.RATING));
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<CommonInfoUI>() != null, 5f));
        var log = new System.IO.StringWriter();
        var stdout = System.Console.Out;
        // Application.OpenURL is observed through console output, so stdout is redirected for the
        // tap and restored before the Assert.
        System.Console.SetOut(log);
        Assert.True(HostInput.Tap("YesBtn"));
        System.Console.SetOut(stdout);
        Assert.Contains("Application.OpenURL: http://play.google.com/store/apps/details?id=" + Application.identifier, log.ToString());
    }
}
