/*
 * Drives the battle scene end to end: each test first boots a save into Battle through
 * StartBattle, then acts through the scene's tap handler, named UI taps and events, and advances
 * simulated time with Game.RunUntil. Private scene state is read by field name through
 * BattleField. Scene, Mob and Hero look their object up again on every read, so a local copy such
 * as mob keeps pointing at the earlier mob after the next one spawns. Comparing that copy with Mob
 * is how the tests detect a new spawn.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game;

public class BattleTests
{
    /// <summary>
    /// This is null until the Battle scene has loaded, which StartBattle waits for.
    /// </summary>
    static BattleScene Scene { get { return Object.FindObjectOfType<BattleScene>(); } }


    static BattleMobData Mob { get { return BattleField<BattleMobData>("currentBattleMobData"); } }

    /// <summary>A new save (in the given area, changed by setup) boots into Battle; returns once the first mob can be attacked.</summary>
    static void StartBattle(int areaId = 1, System.Action<SeniaPlayerData> setup = null, bool waitForMob = true)
    {
        Game.Start();
        // These ids go into the fresh save's read list; with area 1 and no setup,
        // SaveToPlayerPrefs is never called for them.
        SeniaPlayerData.instance.ListReadedStoryID.AddRange(new[] { "prologue_01", "prologue_boss", "prologue_end" });
        // Only a different area or a setup needs a second boot: the edited data is saved, then the
        // game restarts with keepSave so that boot loads it.
        if (areaId != 1 || setup != null)
        {
            // Current and last area get the same id, so StartBattle(25) both starts and resumes at
            // area 25.
            SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID = areaId;
            if (setup != null) setup(SeniaPlayerData.instance);
            SeniaPlayerData.SaveToPlayerPrefs();
            Game.Start(keepSave: true);
        }
        // With waitForMob false, this returns as soon as the scene exists, before any mob can be
        // hit; the wait allows up to 60 simulated seconds.
        Assert.True(Game.RunUntil(() => Scene != null && (!waitForMob || BattleField<bool>("canAttackMob")), 60f));
    }

    static void TapUntilDead()
    {
        // Capped at 50 taps, so a mob that outlives them ends the loop without failing; callers
        // assert on the outcome themselves.
        for (int i = 0; i < 50 && Mob.currentHp > 0; i++)
        {
            Scene.OnClickTapAttack();
            // Each tap waits up to 1 s for its attack to finish before the next one; a timeout
            // here is not asserted.
            Game.RunUntil(() => !BattleField<bool>("isTapAttackMob"), 1f);
        }
    }

    [Fact]
    public void TapAttack_LowersTheMobsHp_AndTheKillDropsSp_ThenTheNextMobComes()
    {
        StartBattle();
        var mob = Mob;
        long sp = SeniaPlayerData.instance.SP;
        Scene.OnClickTapAttack();
        // One tap must hurt the first mob but not kill it: hp 100 allows 1 to 99.
        Assert.InRange(mob.currentHp, 1, mob.hp - 1);

        TapUntilDead();
        Assert.True(BattleField<bool>("isShowMobDie"));
        // The kill pays mob.sp times mob.sp_num, e.g. sp 5 and sp_num 3 add 15 to SP.
        Assert.Equal(sp + mob.sp * mob.sp_num, (long)SeniaPlayerData.instance.SP);
        Assert.True(Game.RunUntil(() => Mob != null && Mob != mob && BattleField<bool>("canAttackMob"), 40f));
        // The replacement mob must arrive at full health.
        Assert.Equal(Mob.hp, Mob.currentHp);
    }

    [Fact]
    public void ShowMobDie_InAMinionArea_MovesToTheNextAreaOnceItsWavesAreDone()
    {
        StartBattle();
        TapUntilDead();
        Assert.True(Game.RunUntil(() => BattleField<bool>("canAttackMob"), 40f));
        // Area 1 still holds after its first kill; only the second kill moves on.
        Assert.Equal(1, SeniaPlayerData.instance.CurrentAreaID);
        TapUntilDead();
        Assert.True(Game.RunUntil(() => BattleField<bool>("canAttackMob"), 40f));
        Assert.Equal(2, SeniaPlayerData.instance.CurrentAreaID);
        // The saved area and the scene's own currentAreaID must both advance.
        Assert.Equal(2, BattleField<int>("currentAreaID"));
    }

    [Fact]
    public void ShowMobDie_OfThePrologueBoss_ClearsThePrologue_PlaysTheMovie_AndGoesHome()
    {
        StartBattle(10);
        Assert.IsType<BattleBoss_02>(Mob);
        var hpBar = Object.FindObjectOfType<BattleBossHpSlider>();
        Assert.Equal(1f, hpBar.slider_0.value);
        Assert.Equal("x2", hpBar.textBossHpBarNum.text);
        // Setting hp to 1 lets the first tap kill the boss.
        Mob.currentHp = 1;
        TapUntilDead();
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<MoviePlayerUI>() != null, 20f));
        Assert.True(SeniaPlayerData.instance.isClearPrologue);
        Assert.True(Object.FindObjectOfType<MoviePlayerUI>().videoPlayer.isPlaying);
        // The movie must end before the scene returns to HomeTop.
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
        // A fairy attack sent while the death is still showing must not pay SP a second time or
        // advance the area.
        EventManager.instance.SendEvent(EventManager.EventID.BattleFairyAttack, 1f, false);
        Assert.True(Game.RunUntil(() => BattleField<bool>("canAttackMob"), 40f));
        Assert.Equal(sp + mob.sp * mob.sp_num, (long)SeniaPlayerData.instance.SP);
        Assert.Equal(1, SeniaPlayerData.instance.CurrentAreaID);
    }

    static CharacterControllerBase Hero { get { return BattleField<CharacterControllerBase>("characterControllerBase"); } }

    static void Tap(string name)
    {
        Assert.True(HostInput.Tap(name));
    }

    [Fact]
    public void SkillButton_OpenedByALevelUpInBattle_WithEnoughTp_SpendsItAndDealsDamage_WithTooLittleOrCoolingDown_IsRefused()
    {
        StartBattle(5, pd => pd.SP = 9);
        Assert.All(Object.FindObjectsOfType<BattleSkillButton>(), x => Assert.False(x.button.interactable));
        Tap("btn_menu_character");
        // The condition never holds, so this simply advances one simulated second for the menu to
        // open.
        Game.RunUntil(() => false, 1f);
        Tap("buttonLevelup");
        Game.RunUntil(() => false, 1f);
        Tap("btnConfirm");
        Tap("btnClose");
        var skillButton = Top<MenuUI>().listSkillButton[0];
        Assert.False(skillButton.goLock.activeSelf);
        Hero.battleTP = 0;
        TapOnce();
        // With 0 TP the skill button must refuse the tap.
        Assert.False(HostInput.Tap("BattleSkillButton0/button"));

        Hero.battleTP = 5;
        TapOnce();
        // TP is read after the tap, which may already have changed battleTP, so the cost is
        // checked against this value rather than against 5.
        int hp = Mob.currentHp, tp = Hero.battleTP;
        Assert.True(HostInput.Tap("BattleSkillButton0/button"));
        Assert.True(Game.RunUntil(() => Mob.currentHp < hp, 2f));
        // The skill costs 5 TP, e.g. 7 leaves 2, and the TP slider must show the same number.
        Assert.Equal(tp - 5, Hero.battleTP);
        Assert.Equal(tp - 5, (int)Object.FindObjectOfType<BattleTpSlider>().sliderTp.value);
        Assert.NotEmpty(skillButton.textCoolDown.text);

        Game.RunUntil(() => false, 1.5f);
        // Still cooling down 1.5 s later, so the button refuses.
        Assert.False(HostInput.Tap("BattleSkillButton0/button"));
    }

    [Fact]
    public void SkillChain_Skill0ChainedDuringSkill1_LandsAllItsHits()
    {
        StartBattle(5, pd =>
        {
            // Skill 0 carries its chain rune (id 3), skill 1 its plain form (id 6); both count as opened.
            var character = pd.GetCurrentCharacterData();
            character.Level = 12;
            character.CurrentSkillRuneList[0] = 3;
            character.CurrentSkillRuneList[1] = 6;
            character.CurrentSkillRuneUnlockList[0] = character.CurrentSkillRuneUnlockList[1] = 5;
        });
        // The mob gets enough health to outlive every hit being counted.
        Mob.currentHp = 1000000;
        Hero.battleTP = Hero.MaxTp;
        TapOnce();
        Assert.True(HostInput.Tap("BattleSkillButton1/button"));
        // Skill 1's own hits are over by 1.11 s; it ends at 1.3 s.
        Game.RunUntil(() => false, 1.2f);
        int hits = 0;
        // Registered only now, so skill 1's earlier hits are not counted; all 7 come from the
        // chained skill 0.
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobHit, args => hits++);
        Assert.True(HostInput.Tap("BattleSkillButton0/button"));
        Game.RunUntil(() => false, 2f);
        Assert.Equal(7, hits);
    }

    [Fact]
    public void BossShield_TakesNoDamageUntilItsHitsAreSpent()
    {
        StartBattle(15);
        var boss = Assert.IsType<BattleBoss_Shield01>(Mob);
        boss.shieldCount_0 = 2;
        // This puts hp just above 90%: with hp 1000 it becomes 901, so one tap crosses the line
        // and raises the shield.
        boss.currentHp = (int)(boss.hp * 0.9f) + 1;
        TapOnce();
        int hp = boss.currentHp;
        Assert.True(Object.FindObjectOfType<BreakShieldUI>().activeObj.activeSelf);
        TapOnce();
        TapOnce();
        // The shield count of 2 absorbs both taps without damage.
        Assert.Equal(hp, boss.currentHp);
        Assert.False(Object.FindObjectOfType<BreakShieldUI>().activeObj.activeSelf);
        TapOnce();
        // With the shield spent, the fourth tap hurts again.
        Assert.True(boss.currentHp < hp);
    }

    static void TapOnce()
    {
        Scene.OnClickTapAttack();
        Game.RunUntil(() => !BattleField<bool>("isTapAttackMob"), 1f);
    }

    [Fact]
    public void HeroDeath_OpensRetire_ContinueSpendsViolet_ThenWithTooLittleIsRefused_AndRetireStepsBack()
    {
        StartBattle(25, pd => pd.Violet = 60, waitForMob: false);
        // Mob may still be null because StartBattle did not wait for it; in that case it is
        // awaited for up to 30 s.
        Assert.IsType<BattleBoss_01>(Mob ?? (Game.RunUntil(() => Mob != null, 30f) ? Mob : null));
        // The area 25 boss is left to kill the hero, which opens the retire screen.
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<RetireUI>() != null, 60f));
        Assert.True(Object.FindObjectOfType<RetireUI>().costBtn.interactable);
        Tap("costBtn");
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<CommonCostInfoUI>() != null, 2f));
        Tap("YesBtn");
        Assert.True(Game.RunUntil(() => Hero.battleHP == Hero.battleHPMax, 3f));
        // The continue costs 50 Violet: 60 leaves 10.
        Assert.Equal(10, (long)SeniaPlayerData.instance.Violet);

        Assert.True(Game.RunUntil(() => Hero.battleHP <= 0, 60f));
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<RetireUI>() != null, 2f));
        // 10 Violet is too little for a second continue, so the cost button refuses.
        Assert.False(HostInput.Tap("costBtn"));
        Tap("retireBtn");
        // Retiring steps back to area 24, offers the boss jump, and spends no Violet.
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") == 24 && BattleField<bool>("canAttackMob"), 40f));
        Assert.Equal(24, SeniaPlayerData.instance.CurrentAreaID);
        Assert.True(SeniaPlayerData.instance.CanJumpToBossArea);
        Assert.Equal(10, (long)SeniaPlayerData.instance.Violet);
    }

    [Fact]
    public void MenuRetireBoss_StepsBackAnArea_AndTheJumpLeadsBackToTheBoss()
    {
        StartBattle(13);
        Assert.True(HostInput.Tap("btn_menu_retire_boss"));
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") == 12 && BattleField<bool>("canAttackMob"), 40f));
        Assert.True(SeniaPlayerData.instance.CanJumpToBossArea);
        // Once the player is back in area 12, the retire button refuses.
        Assert.False(HostInput.Tap("btn_menu_retire_boss"));
        Assert.True(HostInput.Tap("btn_menu_jump_boss"));
        Assert.True(Game.RunUntil(() => BattleField<int>("currentAreaID") == 13 && BattleField<bool>("canAttackMob"), 40f));
        Assert.IsType<BattleBoss_Slime01>(Mob);
        // Jumping back to the boss clears the jump flag, so the button refuses again.
        Assert.False(SeniaPlayerData.instance.CanJumpToBossArea);
        Assert.False(HostInput.Tap("btn_menu_jump_boss"));
    }

    [Fact]
    public void Rita_BreaksOnSkill0_AndAfterSkill3StillDefends()
    {
        StartBattle(23, pd => pd.GetCurrentCharacterData().Level = 12);
        var rita = Assert.IsType<BattleBoss_Rita01>(Mob);
        int hp = rita.currentHp;
        Hero.battleTP = Hero.MaxTp;
        TapOnce();
        // A plain tap does not hurt Rita.
        Assert.Equal(hp, rita.currentHp);
        Assert.True(HostInput.Tap("BattleSkillButton3/button"));
        Assert.True(Game.RunUntil(() => BattleField<bool>("isSkillAttackMob"), 5f));
        Assert.True(Game.RunUntil(() => !BattleField<bool>("isSkillAttackMob"), 30f));
        Scene.OnClickTapAttack();
        // The flag shows the tap was accepted, so the unchanged hp below means Rita defended
        // rather than the tap being refused.
        Assert.True(BattleField<bool>("isTapAttackMob"));
        Game.RunUntil(() => !BattleField<bool>("isTapAttackMob"), 1f);
        Assert.Equal(hp, rita.currentHp);
        Hero.battleTP = Hero.MaxTp;
        TapOnce();

        Hero.battleTP = Hero.MaxTp;
        Assert.True(HostInput.Tap("BattleSkillButton0/button"));
        // Skill 0 plays Rita's break animation and finally lands damage.
        Assert.True(Game.RunUntil(() => rita.animator.CurrentStateName == "anim_RitaBoss_break", 5f));
        Assert.True(rita.currentHp < hp);
    }

    [Fact]
    public void Fairy_Shows_AndItsAttackAddsDamage()
    {
        StartBattle(5);
        var fairy = BattleField<FairyAnimController>("fairyAnimController");
        // The fairy's button can take up to 40 simulated seconds to appear.
        Assert.True(Game.RunUntil(() => fairy.goButton.activeSelf, 40f));
        int hp = Mob.currentHp;
        Assert.True(HostInput.Tap("goButton"));
        Assert.Equal("anim_fairy_atk", fairy.animatorFairy.CurrentStateName);
        // The attack's damage step is called by hand with factor 1; afterwards the scene's fairy
        // attack flag must be cleared.
        fairy.OnAnimAtkNoSp(1f);
        Assert.True(Mob.currentHp < hp);
        Assert.False(BattleField<bool>("isFairyAttackMob"));
    }

    [Fact]
    public void Partner_AttacksOnItsTimer_AndItsSkillButtonAttacksAtOnce_ThenCoolsDown()
    {
        // Partner 501 is added at level 1 and set as the current partner before the second boot.
        StartBattle(5, pd => { pd.ListPartnerData.Add(new SeniaPartnerData(501, 1)); pd.CurrentPartnerID = 501; });
        var partner = Object.FindObjectOfType<PartnerAnimController>();
        Assert.True(Game.RunUntil(() => partner.animator.CurrentStateName == "anim_pt_atk", 5f));
        int hp = Mob.currentHp;
        // The attack's two animation steps are called by hand, and a tenth of a second is allowed
        // for the damage to apply.
        partner.OnAnimAtk();
        partner.OnAnimAtkEnd();
        Game.RunUntil(() => false, 0.1f);
        Assert.True(Mob.currentHp < hp);

        // Reset to idle so the skill press's switch to the attack state can be seen.
        partner.animator.Play("anim_pt_idle");
        Assert.True(HostInput.Tap("BtnPartnerSkill"));
        Assert.Equal("anim_pt_atk", partner.animator.CurrentStateName);
        Assert.True(BattleField<bool>("isPartnerAttackMob"));
        hp = Mob.currentHp;
        partner.OnAnimAtk();
        partner.OnAnimAtkEnd();
        Game.RunUntil(() => false, 0.1f);
        Assert.True(Mob.currentHp < hp);
        Assert.False(BattleField<bool>("isPartnerAttackMob"));
        // After its skill attack, the partner button stays disabled while it cools down.
        Assert.False(Object.FindObjectOfType<BtnPartnerSkill>().button.interactable);

        // A kill by the partner's skill plays the mob's death once the attack ends.
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<BtnPartnerSkill>().button.interactable, 60f));
        var mob = Mob;
        mob.currentHp = 1;
        Assert.True(HostInput.Tap("BtnPartnerSkill"));
        partner.OnAnimAtk();
        Game.RunUntil(() => false, 0.1f);
        // The attack end comes after 0.1 s, and the death must start within a second of it.
        partner.OnAnimAtkEnd();
        Assert.True(Game.RunUntil(() => mob.animator.CurrentStateName == "die", 1f));
    }

    [Fact]
    public void WithABattlePartner_TheBattleStartsAgainAfterGoingHomeAndBack()
    {
        StartBattle(5, pd => { pd.ListPartnerData.Add(new SeniaPartnerData(501, 1)); pd.CurrentPartnerID = 501; });
        Scene.ChangeToHomeTopScene();
        // The game goes home and waits until HomeTop has finished loading before returning.
        Assert.True(Game.RunUntil(() => Top<HomeTopUI>() != null && Top<HomeTopUI>().isLoadingComplete, 30f));
        Assert.True(HostInput.Tap("ReturnBtn"));
        Assert.True(Game.RunUntil(() => Scene != null && BattleField<bool>("canAttackMob"), 60f));
        int hp = Mob.currentHp;
        TapOnce();
        // With the partner still set, the restarted battle must accept taps again.
        Assert.True(Mob.currentHp < hp);
    }
}
