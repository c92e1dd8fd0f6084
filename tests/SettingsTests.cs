/*
 * Drives the game through a host harness to check the settings screens end to end: signing in from
 * the save page, the 24-hour limit on cloud loads, language switching, and the auto-attack unlock
 * and toggle. Each test first boots to the Battle scene. It then opens UI by prefab path or taps
 * objects by name, letting one second of host time pass after each step so the screen shows the
 * result.
 */
using System;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Environment variable through which the tests supply or withhold the signed-in account; a
    /// test that sets it clears it again in a finally block.
    /// </summary>
    const string Account = "SENIA_GOOGLE_ACCOUNT";

    static void Boot()
    {
        Game.Start();
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
    }

    static void Tap(string name)
    {
        // Fails the test at once if the named object could not be tapped, instead of letting later
        // screen checks fail.
        Assert.True(HostInput.Tap(name));
        Host.RunFor(1f);
    }

    static void Open<T>(string path) where T : Component
    {
        UIManager.instance.OpenUI<T>(path);
        Host.RunFor(1f);
    }

    static void CloudLoad()
    {
        // A cloud load needs both the load button and the confirmation in its dialog.
        Tap("btnLoad");
        Tap("YesBtn");
    }

    [Fact]
    public void Login_WithNoLocalAccount_AnswersCancelled_AndClosesTheSavePage()
    {
        Environment.SetEnvironmentVariable(Account, null);
        Boot();
        Open<Transform>("UI/ui_settings");
        Tap("btnSave");
        Assert.Contains("Please sign in first.", HostInput.Screen());

        // Confirming with no account answers Cancelled, closes the save page and leaves the login
        // state false.
        Tap("YesBtn");
        Assert.Contains("\"Cancelled.\"", HostInput.Screen());
        Assert.DoesNotContain("ui_settings_save", HostInput.Screen());
        Assert.False(SeniaLoginManager.instance.IsLogined);
    }

    [Fact]
    public void CloudLoad_IsRefusedWithin24Hours_AndAfterwardsReplacesTheSaveAndQuits()
    {
        Environment.SetEnvironmentVariable(Account, "tester@example.com");
        try
        {
            Boot();
            SeniaPlayerData.instance.CurrentAreaID = 7;
            // The local last load is 23 hours ago, and area 7 is the value that gets saved to the
            // cloud.
            SeniaPlayerData.instance.LastLoadTime = DateTime.UtcNow.AddHours(-23).Ticks;
            Open<SettingsSaveUI>("UI/ui_settings_save");
            Tap("YesBtn");
            Assert.True(Game.RunUntil(() => SeniaLoginManager.instance.IsLogined));
            Host.RunFor(1f);
            Assert.DoesNotContain("ui_commonInfo", HostInput.Screen());
            Assert.Contains("ui_settings_save", HostInput.Screen());

            Tap("btnSave");
            Tap("YesBtn");
            Assert.Contains("\"Saved.\"", HostInput.Screen());
            Tap("YesBtn");
            // Changing the area after saving lets a successful load be seen when it restores 7.
            SeniaPlayerData.instance.CurrentAreaID = 3;

            CloudLoad();
            // The refusal names the local last load plus one day, in local time; for a load at
            // 10:00 UTC, 10:00 UTC the next day.
            Assert.Contains("You can load again at " + new DateTime(SeniaPlayerData.instance.LastLoadTime, DateTimeKind.Utc).AddDays(1).ToLocalTime(), HostInput.Screen());
            Assert.False(Host.QuitRequested);
            Assert.Equal(3, SeniaPlayerData.instance.CurrentAreaID);
            Tap("YesBtn");

            // The stored time of the last cloud load is aged; the clock is not touched.
            var lastLoad = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(SeniaPlayerData.instance.PlayerID).Child("LastLoadTime");
            // Aging the cloud value to 25 hours lets the next load pass; it then quits, restores
            // area 7 and stamps the load time as now.
            lastLoad.SetValueAsync(DateTime.UtcNow.AddHours(-25).Ticks);
            CloudLoad();
            Assert.True(Host.QuitRequested);
            Assert.Equal(7, SeniaPlayerData.instance.CurrentAreaID);
            Assert.True(DateTime.UtcNow - SeniaPlayerData.instance.GetLastLoadTime() < TimeSpan.FromMinutes(1));
        }
        finally
        {
            Environment.SetEnvironmentVariable(Account, null);
        }
    }

    [Fact]
    public void Language_ChangedAndClosed_GoesThroughSwitch_AndReloadsTableNames()
    {
        Boot();
        // Re-read on each call, so it shows the table as reloaded after the language switch.
        Func<string> mapName = () => TableManager.instance.GetLoadedTable<AreaTable>("area").dicTableData[1].mapname;
        Assert.Equal("Prologue", mapName());

        Open<LanguageUI>("UI/ui_language");
        Tap("btnList2");
        Tap("ui_language(Clone)/btnClose");
        // Closing the language page passes through the Switch scene before Battle returns.
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Switch"));
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        Assert.Equal("プロローグ", mapName());
        Assert.Equal((int)Language.Japanese, PlayerPrefs.GetInt("LocalizationManager.language"));
    }

    [Fact]
    public void MoonMoonUnlock_ClosesTheSettings_AndOpensTheShop()
    {
        Boot();
        Assert.True(HostInput.Tap("btn_menu_setting"));
        Host.RunFor(1f);
        // Without MoonMoon the toggle cannot be tapped and only the unlock button is offered.
        Assert.False(HostInput.Tap("toggleSlider"));
        Tap("moonMoonItem/button");
        Assert.Null(UnityEngine.Object.FindObjectOfType<SettingsUI>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ShopUI>());
    }

    [Fact]
    public void MoonMoonToggle_ShownToAnOwner_TurnsAutoAttackOffAndOn()
    {
        Boot();
        SeniaPlayerData.instance.MoonMoon = true;
        Assert.True(HostInput.Tap("btn_menu_setting"));
        Host.RunFor(1f);
        // An owner gets the toggle instead of the unlock button.
        Assert.False(HostInput.Tap("moonMoonItem/button"));
        Tap("toggleSlider");
        // Each tap flips both the saved preference (0 or 1) and the battle field.
        Assert.Equal(0, PlayerPrefs.GetInt("senia_settings_moonmoon"));
        Assert.False(Game.BattleField<bool>("enableMoonMoon"));
        Tap("toggleSlider");
        Assert.Equal(1, PlayerPrefs.GetInt("senia_settings_moonmoon"));
        Assert.True(Game.BattleField<bool>("enableMoonMoon"));
    }
}
