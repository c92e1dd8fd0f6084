/*
 * Boot and save tests. Each test starts the game with Game.Start, which empties the test data
 * folder unless keepSave is passed, then steps frames with Game.RunUntil until a scene or flag is
 * reached. Restart tests write state with SeniaPlayerData.SaveToPlayerPrefs and boot again with
 * keepSave, so the next boot reads that saved file. The tests check the tables load, decimals are
 * read the same under a decimal-comma culture, and the save file is encrypted and falls back to a
 * backup.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Each name must give a non-null table once boot reaches Battle; asking with the base
    /// TableBase type checks only that the table is present, not its class.
    /// </summary>
    static readonly string[] BootTables =
    {
        "area", "quest", "mob_group", "mob", "mob_stats", "character", "skill", "item", "weapon", "weapon_stat",
        "dropgroup", "partner", "partner_rankup", "partner_collect", "offline_reward", "indexSet", "tutorial",
        "platinumTrial", "realm", "godRealm", "exchange",
    };

    [Fact]
    public void Boot_LoadsEveryTable_AndANewPlayerGoesToBattle()
    {
        Game.Start();
        // An emptied data folder means a new player, and a new player is expected to land in
        // Battle.
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        Assert.True(SeniaPlayerData.IsloadTableComplete);
        foreach (var name in BootTables)
            Assert.NotNull(TableManager.instance.GetLoadedTable<TableBase>(name));
        Assert.True(File.Exists(SeniaPlayerData.PATH_SAVEFILE));
        bool preloaded = false;
        // The assert right after expects the callback to have run before Load returns.
        ResourceManager.instance.Load("BattleEffect/CFXM3_ResurrectionLight_Circle", obj => preloaded = obj != null);
        Assert.True(preloaded);
    }

    [Fact]
    public void Boot_OnADeviceThatWritesADecimalComma_ReadsTheTablesDecimalsAsWritten()
    {
        var culture = CultureInfo.CurrentCulture;
        // German formatting writes 1.5 as "1,5", so the expected 1.5 and 0.5 hold only if table
        // decimals are parsed the same way whatever the current culture is.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
            Assert.Equal(1.5f, TableManager.instance.GetLoadedTable<MobTable>("mob").dicTableData[1].aspd);
            Assert.Equal(0.5f, TableManager.instance.GetLoadedTable<SkillTable>("skill").GetSkillData(2).rune_value);
        }
        finally
        {
            // Restored in finally, so a failed assert does not leave German formatting on later
            // tests in the same process.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Boot_APlayerWhoClearedThePrologueGoesHome_InTheAreaTheyLeft()
    {
        Game.Start();
        SeniaPlayerData.instance.isClearPrologue = true;
        SeniaPlayerData.instance.CurrentAreaID = 12;
        SeniaPlayerData.instance.LastAreaID = 12;
        SeniaPlayerData.instance.LastAreaProgress = 2;
        SeniaPlayerData.SaveToPlayerPrefs();

        // keepSave keeps the data folder, so this boot reads the save written above instead of
        // starting a new player.
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop"));
        Assert.Equal(12, SeniaPlayerData.instance.CurrentAreaID);
        Assert.Equal(2, SeniaPlayerData.instance.LastAreaProgress);
    }

    [Fact]
    public void Boot_APlayerWhoLeftInAGodRealmIsPutBackInTheirLastArea()
    {
        Game.Start();
        SeniaPlayerData.instance.isClearPrologue = true;
        SeniaPlayerData.instance.CurrentAreaID = 50;
        SeniaPlayerData.instance.LastAreaID = 12;
        SeniaPlayerData.instance.SelectGodRealmIdx = 1;
        SeniaPlayerData.SaveToPlayerPrefs();

        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop"));
        // Area 50 was the god realm, so the player is expected back in LastAreaID 12 with
        // SelectGodRealmIdx reset to -1.
        Assert.Equal(12, SeniaPlayerData.instance.CurrentAreaID);
        Assert.Equal(-1, SeniaPlayerData.instance.SelectGodRealmIdx);
    }

    [Fact]
    public void Save_RoundTripsThroughTheEncryptedFile()
    {
        Game.Start();
        var data = SeniaPlayerData.instance;
        data.SP = 1234;
        data.Violet = 56;
        data.CurrentAreaID = 7;
        data.ListReadedStoryID.Add("story_1");
        SeniaPlayerData.SaveToPlayerPrefs();
        // The story ID is missing from the raw file text, which shows the file is not written as
        // plain text.
        Assert.DoesNotContain("story_1", File.ReadAllText(SeniaPlayerData.PATH_SAVEFILE));

        SeniaPlayerData.LoadFromPlayerPrefs();
        var loaded = SeniaPlayerData.instance;
        // Loading replaces instance with a new object, so the checks below read the loaded copy.
        Assert.NotSame(data, loaded);
        Assert.Equal(1234L, (long)loaded.SP);
        Assert.Equal(56L, (long)loaded.Violet);
        Assert.Equal(7, loaded.CurrentAreaID);
        Assert.Contains("story_1", loaded.ListReadedStoryID);
    }

    [Fact]
    public void Save_AnUnreadableFileFallsBackToTheBackupInPlayerPrefs()
    {
        Game.Start();
        SeniaPlayerData.instance.SP = 99;
        // The test relies on this call leaving a copy in PlayerPrefs, which loading uses once the
        // file is overwritten with unreadable text.
        SeniaPlayerData.SaveToPlayerPrefs(true);
        File.WriteAllText(SeniaPlayerData.PATH_SAVEFILE, "garbage");

        SeniaPlayerData.LoadFromPlayerPrefs();
        Assert.Equal(99L, (long)SeniaPlayerData.instance.SP);
    }

    [Fact]
    public void Localization_AMissingKeyReturnsTheKeyItself()
    {
        Game.Start();
        Assert.True(Game.RunUntil(() => LocalizationManager.instance.IsInitialized));
        // An unknown key comes back unchanged, while a known key must become a translation.
        Assert.Equal("NO_SUCH_KEY", LocalizationManager.instance.GetString("NO_SUCH_KEY"));
        Assert.NotEqual("COMMON_MSG_YES", LocalizationManager.instance.GetString("COMMON_MSG_YES"));
    }
}
