using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static BattleScene Scene { get { return Object.FindObjectOfType<BattleScene>(); } }

    static T Get<T>(string field)
    {
        return (T)typeof(BattleScene).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Scene);
    }

    static BattleMobData Mob { get { return Get<BattleMobData>("currentBattleMobData"); } }

    /// <summary>A new save (in the given area) boots into Battle; returns once the first mob can be attacked.</summary>
    static void StartBattle(int areaId = 1)
    {
        Game.Start();
        SeniaPlayerData.instance.ListReadedStoryID.AddRange(new[] { "prologue_01", "prologue_boss", "prologue_end" });
        if (areaId != 1)
        {
            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID = areaId;
            SeniaPlayerData.SaveToPlayerPrefs();
            Game.Start(keepSave: true);
        }
        Assert.True(Game.RunUntil(() => Scene != null && Get<bool>("canAttackMob"), 60f));
    }

    static void TapUntilDead()
    {
        for (int i = 0; i < 50 && Mob.currentHp > 0; i++)
        {
            Scene.OnClickTapAttack();
            Game.RunUntil(() => !Get<bool>("isTapAttackMob"), 1f);
        }
    }

    [Fact]
    public void TapAttack_LowersTheMobsHp_AndTheKillDropsSp_ThenTheNextMobComes()
    {
        StartBattle();
        var mob = Mob;
        long sp = SeniaPlayerData.instance.SP;
        Scene.OnClickTapAttack();
        Assert.InRange(mob.currentHp, 1, mob.hp - 1);

        TapUntilDead();
        Assert.True(Get<bool>("isShowMobDie"));
        Assert.Equal(sp + mob.sp * mob.sp_num, (long)SeniaPlayerData.instance.SP);
        Assert.True(Game.RunUntil(() => Mob != null && Mob != mob && Get<bool>("canAttackMob"), 40f));
        Assert.Equal(Mob.hp, Mob.currentHp);
    }

    [Fact]
    public void ShowMobDie_InAMinionArea_MovesToTheNextAreaOnceItsWavesAreDone()
    {
        StartBattle();
        TapUntilDead();
        Assert.True(Game.RunUntil(() => Get<bool>("canAttackMob"), 40f));
        Assert.Equal(1, SeniaPlayerData.instance.CurrentAreaID);
        TapUntilDead();
        Assert.True(Game.RunUntil(() => Get<bool>("canAttackMob"), 40f));
        Assert.Equal(2, SeniaPlayerData.instance.CurrentAreaID);
        Assert.Equal(2, Get<int>("currentAreaID"));
    }

    [Fact]
    public void ShowMobDie_OfThePrologueBoss_ClearsThePrologue_PlaysTheMovie_AndGoesHome()
    {
        StartBattle(10);
        Assert.IsType<BattleBoss_02>(Mob);
        Mob.currentHp = 1;
        TapUntilDead();
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<MoviePlayerUI>() != null, 20f));
        Assert.True(SeniaPlayerData.instance.isClearPrologue);
        Assert.True(Object.FindObjectOfType<MoviePlayerUI>().videoPlayer.isPlaying);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop", 20f));
        Assert.Equal(11, SeniaPlayerData.instance.CurrentAreaID);
    }

    [Fact]
    public void ASecondKillWhileADeathIsShowing_IsRefused()
    {
        StartBattle();
        long sp = SeniaPlayerData.instance.SP;
        var mob = Mob;
        TapUntilDead();
        EventManager.instance.SendEvent(EventManager.EventID.BattleFairyAttack, 1f, false);
        Assert.True(Game.RunUntil(() => Get<bool>("canAttackMob"), 40f));
        Assert.Equal(sp + mob.sp * mob.sp_num, (long)SeniaPlayerData.instance.SP);
        Assert.Equal(1, SeniaPlayerData.instance.CurrentAreaID);
    }
}
