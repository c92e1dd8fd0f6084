/*
 * Menu tests over the battle scene. Boot starts a new player, waits for Battle and runs
 * TipManager's Init coroutine. Open asks UIManager for a window by resource path and takes it from
 * the callback. Each test sets state directly on SeniaPlayerData.instance, then taps buttons by
 * name or path through HostInput. A fixed stretch of simulated seconds follows a step when the UI
 * needs time to respond. The tests cover character level-up, runes, equipment sets, weapon
 * enhance, dismantle and evolution, the bag, partners and the menu bar.
 */
using System.Linq;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static SeniaPlayerData PD { get { return SeniaPlayerData.instance; } }

    static void Boot()
    {
        Game.Start();
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        Timing.RunCoroutine(TipManager.instance.Init());
        Host.RunFor(0.5f);
    }

    static T Open<T>(string path) where T : Component
    {
        T ui = null;
        // The callback stores the window; if it has not arrived within the half second, Open
        // returns null.
        UIManager.instance.OpenUI<T>(path, x => ui = x);
        Host.RunFor(0.5f);
        return ui;
    }

    static long AddWeapon(int id, int level)
    {
        // uid is the list length plus one, so the first weapon gets 1. uid 0 marks an empty slot
        // in CurrentEquipList, as the equip test shows.
        var data = new SeniaEquipData(id, level) { uid = PD.ListEquipData.Count + 1 };
        PD.ListEquipData.Add(data);
        return data.uid;
    }

    [Fact]
    public void CharacterLevelup_CostsLvupspLessExp_AndIsRefusedWhenSpIsShort()
    {
        Boot();
        PD.GetCurrentCharacterData().Exp = 4;
        PD.SP = 4;
        var ui = Open<SkillEnhanceUI>("UI/ui_skill_enhance");
        // With Exp 4 the price shown is 5, and SP 4 is short, so the level-up tap is refused and
        // the level stays 1.
        Assert.Equal("5", ui.textNeedSp.text);
        Assert.False(HostInput.Tap("buttonLevelup"));
        Assert.Equal(1, PD.GetCurrentCharacterData().Level);

        PD.SP = 7;
        // SP was changed directly, so the event makes the window re-check its button. Paying 5 out
        // of 7 leaves 2 SP, Exp goes back to 0 and rune slot 0 becomes 1.
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
        Assert.True(HostInput.Tap("buttonLevelup"));
        Assert.Equal(2, PD.GetCurrentCharacterData().Level);
        Assert.Equal(2L, (long)PD.SP);
        Assert.Equal(0, PD.GetCurrentCharacterData().Exp);
        Assert.Equal(1, PD.GetCurrentCharacterData().CurrentSkillRuneList[0]);
    }

    [Fact]
    public void Rune_IsChosen_AndAgainClearsIt()
    {
        Boot();
        var character = PD.GetCurrentCharacterData();
        character.Level = 4;
        // After the level is raised to 4, UpdateSkillUnlock refreshes which skills are open before
        // the info window is set up.
        TableManager.instance.GetLoadedTable<SkillTable>("skill").UpdateSkillUnlock();
        var ui = Open<SkillInfoUIv2>(SkillEnhanceUI.PATH_SKILL_INFO);
        ui.Setup();
        Host.RunFor(0.5f);
        // Rune 1 is refused at this level. Rune 0 sets slot 0 to 2, and tapping it again puts it
        // back to 1.
        Assert.False(HostInput.Tap("listSkillInfoItemUI0/listBtnRune1/button"));
        Assert.True(HostInput.Tap("listSkillInfoItemUI0/listBtnRune0/button"));
        Assert.Equal(2, character.CurrentSkillRuneList[0]);
        Assert.True(HostInput.Tap("listSkillInfoItemUI0/listBtnRune0/button"));
        Assert.Equal(1, character.CurrentSkillRuneList[0]);
    }

    [Fact]
    public void Equip_FillsAnEmptySlot_SwapsAndRemoves_AndTheHeroAttackFollows()
    {
        Boot();
        // The SeniaController is added so battleAtk can be read; it starts at 10 and is expected
        // to follow what slot set is equipped.
        var hero = new GameObject("hero").AddComponent<SeniaController>();
        long a = AddWeapon(1001, 1), b = AddWeapon(1003, 5);
        Host.RunFor(0.5f);
        var equip = Open<EquipUI>("UI/ui_equip");
        Assert.Equal(10, hero.battleAtk);

        // Pick runs the given step to open a WeaponChangeUI, takes the newest one in UiDataList,
        // and taps the named button on the row whose uid matches.
        void Pick(System.Action open, long uid, string button)
        {
            open();
            Host.RunFor(0.5f);
            var list = UIManager.instance.UiDataList.OfType<WeaponChangeUI>().Last();
            Assert.True(HostInput.Tap(list.GetComponentsInChildren<WeaponChangeUIScrollItem>().First(x => x.uid == uid).name + "/" + button));
            Host.RunFor(0.5f);
        }
        // FromSlot0 reaches the change list through slot 0's info window and its change button,
        // for a slot that is already filled.
        void FromSlot0() { Assert.True(HostInput.Tap("listEquipItemUI0")); Host.RunFor(0.5f); Assert.True(HostInput.Tap("buttonChange")); }
        Pick(() => Assert.True(HostInput.Tap("listEquipItemUI0")), b, "btnChange");
        Assert.Equal(new long[] { b, 0, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        Assert.Equal("30", equip.textTotalAtk.text);
        // Weapon b adds 30, so the window shows 30 and the hero has 10 + 30.
        Assert.Equal(10 + 30, hero.battleAtk);

        Pick(() => Assert.True(HostInput.Tap("listEquipItemUI1")), a, "btnChange");
        // a goes into slot 1; choosing a again from slot 0 swaps the two, giving [a, b].
        Pick(FromSlot0, a, "btnSwtich");
        Assert.Equal(new long[] { a, b, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        Pick(FromSlot0, a, "btnRemove");
        Assert.Equal(new long[] { 0, b, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        // With a removed, only b is left and the hero stays at 40; no WeaponUI window may remain
        // open.
        Assert.Equal(10 + 30, hero.battleAtk);
        Assert.Empty(UIManager.instance.UiDataList.OfType<WeaponUI>());

        Assert.True(HostInput.Tap("listButtonSet2"));
        Host.RunFor(0.5f);
        Assert.Equal(2, PD.GetCurrentCharacterData().CurrentEquipListIndex);
        // Set 2 holds no weapons, so its total is 0.
        Assert.Equal("0", equip.textTotalAtk.text);
        Assert.True(HostInput.Tap("rectArrowR"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("rectArrowL"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("rectArrowL"));
        Host.RunFor(0.5f);
        // From set 2, right moves to 3, and left twice comes back to 1.
        Assert.Equal(1, PD.GetCurrentCharacterData().CurrentEquipListIndex);
    }

    [Fact]
    public void WeaponEnhance_SpendsTheLevelsSp_AndIsRefusedWhenShort()
    {
        Boot();
        long uid = AddWeapon(1001, 3);
        PD.ListEquipData[0].exp = 10;
        // Weapon 1001 at level 3 with exp 10 costs 50 here: 49 is refused and 50 leaves 0 SP.
        // Setup is called again so the window re-reads SP. At level 4 the price shown is 80.
        PD.SP = 49;
        var ui = Open<WeaponUI>("UI/ui_weapon");
        ui.Setup(uid, false);
        Assert.False(HostInput.Tap("buttonEnhance"));
        Assert.Equal(3, PD.ListEquipData[0].level);

        PD.SP = 50;
        ui.Setup(uid, false);
        Assert.True(HostInput.Tap("buttonEnhance"));
        Assert.Equal(4, PD.ListEquipData[0].level);
        Assert.Equal(0L, (long)PD.SP);
        Assert.Equal("80", ui.textSp.text);
    }

    [Fact]
    public void WeaponDismantle_GivesSixTenthsOfTheLevelsSpAndItsItems_AndRemovesIt()
    {
        Boot();
        long uid = AddWeapon(1005, 13);
        var ui = Open<WeaponUI>("UI/ui_weapon");
        // Passing true to Setup hides the enhance button, leaving only dismantle.
        ui.Setup(uid, true);
        Assert.False(ui.buttonEnhance.gameObject.activeSelf);
        Assert.True(HostInput.Tap("buttonDismantling"));
        Host.RunFor(1f);
        Assert.Empty(PD.ListEquipData);
        // 1092 is 0.6 × 1820. Dismantling also adds two of item 301 and one of item 302.
        Assert.Equal(1092L, (long)PD.SP);
        Assert.Equal(2, PD.GetItemCount(301));
        Assert.Equal(1, PD.GetItemCount(302));
        Assert.True(HostInput.Tap("btnConfirm"));
        Host.RunFor(0.5f);
        // Confirm must close the DismantlingUI.
        Assert.Null(Object.FindObjectOfType<DismantlingUI>());
    }

    [Fact]
    public void WeaponEvo_AtMaxLevelWithTheItems_SpendsThemAndBecomesTheEvolvedWeapon()
    {
        Boot();
        long uid = AddWeapon(1001, 10);
        PD.AddItemCount(300, 5);
        PD.AddItemCount(200, 3);
        var ui = Open<WeaponUI>("UI/ui_weapon");
        ui.Setup(uid, false);
        // At level 10 with 5 of item 300 and 3 of item 200, evolving spends all of them, turns
        // 1001 into 1101 and hides the evo button.
        Assert.True(HostInput.Tap("buttonEvo"));
        Assert.Equal(1101, PD.ListEquipData[0].id);
        Assert.Equal(0, PD.GetItemCount(300));
        Assert.Equal(0, PD.GetItemCount(200));
        Assert.False(ui.buttonEvo.gameObject.activeSelf);
    }

    [Fact]
    public void Bag_ListsAndSortsWeapons_AndAddsSpaceOnlyWithEnoughViolet()
    {
        Boot();
        AddWeapon(1001, 2);
        AddWeapon(1002, 7);
        PD.AddItemCount(300, 3);
        var bag = Open<BagUI>("UI/ui_bag");
        Assert.Single(bag.listBagUIItem);
        Assert.True(HostInput.Tap("buttonWeapon"));
        bag.DropDownIndexChange(1);
        Host.RunFor(1f);
        // Dropdown index 1 must put the level-2 weapon first. The list has 100 rows, and space
        // reads 2 of 20.
        Assert.Equal(100, bag.listBagUIItem.Count);
        Assert.Equal("等级 2", bag.listBagUIItem[0].textWeaponInfo.text);
        Assert.Equal("2/20", bag.textSpaceWepon.text);

        PD.Violet = 99;
        Assert.True(HostInput.Tap("btnAddSpace"));
        Host.RunFor(0.5f);
        var cost = UIManager.instance.UiDataList.OfType<CommonCostInfoUI>().Last();
        // At 99 Violet, Yes is disabled. At 100 it is accepted, spends all 100 and raises bagSpace
        // from 20 to 30.
        Assert.False(cost.YesBtn.interactable);
        Assert.True(HostInput.Tap("NoBtn"));
        PD.Violet = 100;
        Assert.True(HostInput.Tap("btnAddSpace"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("YesBtn"));
        Host.RunFor(1f);
        Assert.Equal(30, PD.bagSpace);
        Assert.Equal(0L, (long)PD.Violet);
    }

    [Fact]
    public void Partner_SummonIsDisabledWithTooFewCards_ThenSummonsRanksUpAndJoinsTheBattle()
    {
        Boot();
        PD.AddItemCount(713, 4);
        Assert.True(HostInput.Tap("btn_menu_partner"));
        Host.RunFor(1f);
        Assert.True(HostInput.Tap("partnerItemUI00/button"));
        Host.RunFor(0.5f);
        // Four cards are too few: summon is refused and no card is spent.
        Assert.False(HostInput.Tap("buttonSummon"));
        Assert.Null(PD.GetUnlockPartnerData(713));
        Assert.Equal(4, PD.GetItemCount(713));

        PD.AddItemCount(713, 7);
        Assert.True(HostInput.Tap("ui_partner_info(Clone)/btnClose"));
        Host.RunFor(0.5f);
        Assert.True(HostInput.Tap("partnerItemUI00/button"));
        Host.RunFor(0.5f);
        // With 11 cards, summon gives rank 1 and rank-up gives rank 2, using all 11.
        Assert.True(HostInput.Tap("buttonSummon"));
        Assert.Equal(1, PD.GetUnlockPartnerData(713).rank);
        Assert.True(HostInput.Tap("buttonRankup"));
        Assert.Equal(2, PD.GetUnlockPartnerData(713).rank);
        Assert.Equal(0, PD.GetItemCount(713));
        Assert.True(HostInput.Tap("btnPartnerReward"));
        // The partner reward pays 50 Violet once; a second tap is refused.
        Assert.Equal(50L, (long)PD.Violet);
        Assert.False(HostInput.Tap("btnPartnerReward"));
        Assert.True(HostInput.Tap("buttonRemove"));
        Assert.Equal(713, PD.CurrentPartnerID);
    }

    [Fact]
    public void HomeButton_LeavesTheBattleForHomeTop()
    {
        Game.Start();
        // Boot is not used here; the wait is for BattleScene itself, for up to 60 simulated
        // seconds.
        Assert.True(Game.RunUntil(() => Object.FindObjectOfType<BattleScene>() != null, 60f));
        Assert.True(HostInput.Tap("btn_menu_home"));
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "HomeTop", 10f));
    }

    [Fact]
    public void MenuBar_StoryBagAndSettingsOpenByTap_AndASecondTapClosesTheWindow()
    {
        Boot();
        Assert.True(HostInput.Tap("btn_menu_story"));
        Host.RunFor(0.5f);
        Assert.NotNull(Object.FindObjectOfType<SelectStoryMenuUI>());
        Assert.True(HostInput.Tap("btn_menu_bag"));
        Host.RunFor(0.5f);
        // Opening the bag closes the story menu, and a second tap on the bag button closes the
        // bag.
        Assert.Null(Object.FindObjectOfType<SelectStoryMenuUI>());
        Assert.NotNull(Object.FindObjectOfType<BagUI>());
        Assert.True(HostInput.Tap("btn_menu_bag"));
        Host.RunFor(0.5f);
        Assert.Null(Object.FindObjectOfType<BagUI>());
        Assert.True(HostInput.Tap("btn_menu_setting"));
        Host.RunFor(0.5f);
        Assert.NotNull(Object.FindObjectOfType<SettingsUI>());
    }

    [Fact]
    public void PartnerTip_ASummonablePartnerPutsARedDotOnThePartnerButton()
    {
        Game.Start();
        PD.AddItemCount(501, 1);
        SeniaPlayerData.SaveToPlayerPrefs();
        // One card of 501 is saved, then the game is restarted with keepSave, so the red dot is
        // worked out from the loaded save.
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        var tip = GameObject.Find("btn_menu_partner").GetComponent<MenuUITip>();
        Assert.True(Game.RunUntil(() => tip.tip_red.activeSelf, 10f));
    }
}
