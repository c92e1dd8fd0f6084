/*
 * Tests the dialog system and the story screens. Boot reaches the battle scene with tables loaded,
 * Play starts a dialog category through DialogManager2, and Tap and TapUntilEnd step it by tapping
 * btnDialog and running two seconds each time. Dialog and Line look up the live DialogManager2 on
 * each access, so Dialog becomes null once the dialog object is gone, which is how an ended dialog
 * is detected. Finished dialogs are checked in ListReadedStoryID, and the review tests start from
 * a save with one read story.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoryTests
{
    static DialogManager2 Dialog { get { return Object.FindObjectOfType<DialogManager2>(); } }

    static string Line { get { return Dialog.text_message.text; } }

    static void Boot()
    {
        Game.Start();
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle" && SeniaPlayerData.IsloadTableComplete));
    }

    static void Play(string category)
    {
        // The prefab loads asynchronously and StartDialog runs in the load callback, so the wait
        // below covers loading as well as the first characters of the line.
        ResourceManager.instance.LoadGameObject<DialogManager2>("Dialog/DialogManager2", dm => dm.StartDialog(category));
        Assert.True(Game.RunUntil(() => Dialog != null && Line.Length > 0, 5f));
    }

    static void Tap(string name)
    {
        Assert.True(HostInput.Tap(name));
        Host.RunFor(2f);
    }

    static void TapUntilEnd()
    {
        // Up to 20 taps, stopping once the dialog is gone; the Assert fails if 20 were not enough.
        for (int i = 0; i < 20 && Dialog != null; i++) Tap("btnDialog");
        Assert.Null(Dialog);
    }

    [Fact]
    public void AreaDialog_StartsOnTheTapOverlay_StepsToItsEnd_IsRecorded_AndIsNotShownAgain()
    {
        Boot();
        var touch = Object.FindObjectOfType<EventTouchUI>();
        // The tap overlay shows first, and the dialog starts only when its button is clicked.
        Assert.True(Game.RunUntil(() => touch.imageTouch.activeSelf, 60f));
        Assert.Null(Dialog);
        touch.btn.onClick.Invoke();
        Assert.True(Game.RunUntil(() => Dialog != null && Line == "Where am I? This place feels strange.", 5f));
        Assert.False(touch.imageTouch.activeSelf);
        // A one-second wait before tapping, so the tap below moves on to the next line.
        Host.RunFor(1f);
        Tap("btnDialog");
        Assert.Equal("You are awake! Come, the monsters are near.", Line);
        TapUntilEnd();
        // isPause is private on BattleScene and read by reflection; it is false once the dialog
        // has ended.
        var isPause = typeof(BattleScene).GetField("isPause", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.False((bool)isPause.GetValue(Object.FindObjectOfType<BattleScene>()));
        // Reloading from PlayerPrefs checks the read record was saved, not only held in memory.
        SeniaPlayerData.LoadFromPlayerPrefs();
        Assert.Contains("prologue_01", SeniaPlayerData.instance.ListReadedStoryID);

        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        touch = Object.FindObjectOfType<EventTouchUI>();
        // A false result means neither the overlay nor a dialog appeared within 20 seconds of
        // restarting on the saved game.
        Assert.False(Game.RunUntil(() => touch.imageTouch.activeSelf || Dialog != null, 20f));
    }

    [Fact]
    public void Skip_DuringTypingFinishesTheLine_ThenEndsTheDialog_WhichIsRecorded()
    {
        Boot();
        Play("chapter1_01");
        // Checked right after start, while the line is still being typed.
        Assert.InRange(Line.Length, 1, 38);
        Assert.True(HostInput.Tap("btnMenu"));
        Assert.False(Dialog.btnSkip.activeSelf);
        Assert.True(HostInput.Tap("btnMenu"));
        Assert.True(HostInput.Tap("btnLog"));
        Assert.True(Dialog.imageLogBg.activeSelf);
        // The log holds a single entry, the line under way.
        Assert.Single(Dialog.logContent.GetComponentsInChildren<DialogUItem>());

        // The first skip completes the line being typed and keeps the dialog open; the second ends
        // it.
        Assert.True(HostInput.Tap("btnSkip"));
        Assert.NotNull(Dialog);
        Assert.Equal("The plains stretch as far as I can see.", Line);
        Assert.True(HostInput.Tap("btnSkip"));
        Host.RunFor(1f);
        Assert.Null(Dialog);
        Assert.Contains("chapter1_01", SeniaPlayerData.instance.ListReadedStoryID);
    }

    [Fact]
    public void EndingDialog_RollsTheStaffCredits_AndEndsAfterThem()
    {
        Boot();
        Play("ending");
        Host.RunFor(2f);
        Tap("btnDialog");
        // Ending lines show in textMessageTypeC, not in text_message.
        Assert.Equal("At the top of the tower, the eternal wish came true.", Dialog.textMessageTypeC.text);
        Tap("btnDialog");
        // The staff roll must appear within 3 seconds, the dialog end within 25 and the roll close
        // within 2 after that.
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<EdStaffRollUI>() != null, 3f));
        Assert.True(Game.RunUntil(() => Dialog == null, 25f));
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<EdStaffRollUI>() == null, 2f));
        Assert.Contains("ending", SeniaPlayerData.instance.ListReadedStoryID);
    }

    static StoryReviewUiUnit[] OpenReview()
    {
        Game.Start();
        SeniaPlayerData.instance.isClearPrologue = true;
        SeniaPlayerData.instance.ListReadedStoryID.Add("prologue_01");
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true);
        HomeTopUI home = null;
        // The assignment inside the predicate keeps the latest HomeTopUI, and the wait lasts until
        // it has loaded and no click is in progress.
        Assert.True(Game.RunUntil(() => (home = Object.FindObjectOfType<HomeTopUI>()) != null && home.isLoadingComplete && !home.isClick));
        Assert.True(HostInput.Tap("btn_review_story"));
        Host.RunFor(1f);
        // Returns the chapter units present after a one-second wait.
        return Object.FindObjectsOfType<StoryReviewUiUnit>();
    }

    [Fact]
    public void Review_ListsTheChapters_AndReplaysAReadSection_HidingTheWindowsMeanwhile()
    {
        var chapters = OpenReview();
        Assert.Equal(3, chapters.Length);
        Assert.NotEqual("", chapters[0].textTitleName.text);
        Assert.Equal("", chapters[1].textTitleName.text);
        Assert.True(HostInput.Tap("unit(Clone)#1"));
        Host.RunFor(1f);
        var sections = Object.FindObjectsOfType<StoryReviewSubUiUnit>();
        Assert.Equal(3, sections.Length);

        // Replaying the first section hides the review window during the dialog, and the section
        // window is back once it ends.
        Assert.True(HostInput.Tap("unit(Clone)/btn#1"));
        Assert.True(Game.RunUntil(() => Dialog != null && Line == "Where am I? This place feels strange.", 5f));
        Assert.Null(Object.FindObjectOfType<StoryReviewUI>());
        TapUntilEnd();
        Assert.NotNull(Object.FindObjectOfType<StoryReviewSubUI>());
    }

    [Fact]
    public void Review_ALockedChapterOrSectionDoesNotStart()
    {
        OpenReview();
        Assert.True(HostInput.Tap("unit(Clone)#2"));
        Host.RunFor(1f);
        Assert.Null(Object.FindObjectOfType<StoryReviewSubUI>());
        Assert.True(HostInput.Tap("unit(Clone)#1"));
        Host.RunFor(1f);
        // Tap returns false for the second section's button, and no dialog starts.
        Assert.False(HostInput.Tap("unit(Clone)/btn#2"));
        Host.RunFor(2f);
        Assert.Null(Dialog);
    }

    [Fact]
    public void StoryMenu_OpensFromTheMenuBar_AndLeadsToTheStoryScreen()
    {
        Boot();
        Assert.True(HostInput.Tap("btn_menu_story"));
        Host.RunFor(1f);
        Assert.True(HostInput.Tap("btnMainStory"));
        Host.RunFor(1f);
        Assert.NotNull(Object.FindObjectOfType<StoryUI>());
        Assert.Null(Object.FindObjectOfType<SelectStoryMenuUI>());
    }
}
