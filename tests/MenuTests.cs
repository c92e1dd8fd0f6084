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
        UIManager.instance.OpenUI<T>(path, x => ui = x);
        Host.RunFor(0.5f);
        return ui;
    }

    static long AddWeapon(int id, int level)
    {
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
        Assert.Equal("5", ui.textNeedSp.text);
        Assert.False(ui.buttonLevelup.interactable);
        ui.OnClickLevelupBtn();
        Assert.Equal(1, PD.GetCurrentCharacterData().Level);

        PD.SP = 7;
        ui.OnClickLevelupBtn();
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
        TableManager.instance.GetLoadedTable<SkillTable>("skill").UpdateSkillUnlock();
        var ui = Open<SkillInfoUIv2>(SkillEnhanceUI.PATH_SKILL_INFO);
        ui.Setup();
        Host.RunFor(0.5f);
        var rune = ui.listSkillInfoItemUI[0].listBtnRune[0];
        Assert.True(rune.button.interactable);
        Assert.False(ui.listSkillInfoItemUI[0].listBtnRune[1].button.interactable);
        rune.OnClickBtn();
        Assert.Equal(2, character.CurrentSkillRuneList[0]);
        rune.OnClickBtn();
        Assert.Equal(1, character.CurrentSkillRuneList[0]);
    }

    [Fact]
    public void Equip_FillsAnEmptySlot_SwapsAndRemoves_AndTheHeroAttackFollows()
    {
        Boot();
        var hero = new GameObject("hero").AddComponent<SeniaController>();
        long a = AddWeapon(1001, 1), b = AddWeapon(1003, 5);
        Host.RunFor(0.5f);
        var equip = Open<EquipUI>("UI/ui_equip");
        Assert.Equal(10, hero.battleAtk);

        void Pick(System.Action open, long uid, System.Action<WeaponChangeUIScrollItem> click)
        {
            open();
            Host.RunFor(0.5f);
            var list = UIManager.instance.UiDataList.OfType<WeaponChangeUI>().Last();
            click(list.GetComponentsInChildren<WeaponChangeUIScrollItem>().First(x => x.uid == uid));
            Host.RunFor(0.5f);
        }
        void FromSlot0() { equip.OnClickEquipSlotBtn(0); Host.RunFor(0.5f); UIManager.instance.UiDataList.OfType<WeaponUI>().Last().OnClickChangeBtn(); }
        Pick(() => equip.OnClickEquipSlotBtn(0), b, row => row.OnClickChangeBtn());
        Assert.Equal(new long[] { b, 0, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        Assert.Equal("30", equip.textTotalAtk.text);
        Assert.Equal(10 + 30, hero.battleAtk);

        Pick(() => equip.OnClickEquipSlotBtn(1), a, row => row.OnClickChangeBtn());
        Pick(FromSlot0, a, row => row.OnClickSwitchBtn());
        Assert.Equal(new long[] { a, b, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        Pick(FromSlot0, a, row => row.OnClickRemoveBtn());
        Assert.Equal(new long[] { 0, b, 0, 0, 0 }, PD.GetCurrentCharacterData().CurrentEquipList);
        Assert.Equal(10 + 30, hero.battleAtk);
        Assert.Empty(UIManager.instance.UiDataList.OfType<WeaponUI>());
    }

    [Fact]
    public void WeaponEnhance_SpendsTheLevelsSp_AndIsRefusedWhenShort()
    {
        Boot();
        long uid = AddWeapon(1001, 3);
        PD.ListEquipData[0].exp = 10;
        PD.SP = 49;
        var ui = Open<WeaponUI>("UI/ui_weapon");
        ui.Setup(uid, false);
        Assert.False(ui.buttonEnhance.interactable);
        ui.OnClickEnhanceBtn();
        Assert.Equal(3, PD.ListEquipData[0].level);

        PD.SP = 50;
        ui.OnClickEnhanceBtn();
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
        ui.Setup(uid, true);
        Assert.False(ui.buttonEnhance.gameObject.activeSelf);
        ui.OnClickDismantlingBtn();
        Host.RunFor(1f);
        Assert.Empty(PD.ListEquipData);
        Assert.Equal(1092L, (long)PD.SP);
        Assert.Equal(2, PD.GetItemCount(301));
        Assert.Equal(1, PD.GetItemCount(302));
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
        bag.OnClickWeaponBtn();
        bag.DropDownIndexChange(1);
        Host.RunFor(1f);
        Assert.Equal(100, bag.listBagUIItem.Count);
        Assert.Equal("等级 2", bag.listBagUIItem[0].textWeaponInfo.text);
        Assert.Equal("2/20", bag.textSpaceWepon.text);

        PD.Violet = 99;
        bag.OnClickAddSpaceBtn();
        Host.RunFor(0.5f);
        var cost = UIManager.instance.UiDataList.OfType<CommonCostInfoUI>().Last();
        Assert.False(cost.YesBtn.interactable);
        Assert.True(HostInput.Tap("NoBtn"));
        PD.Violet = 100;
        bag.OnClickAddSpaceBtn();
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
        Object.FindObjectOfType<MenuUI>().OnClickPartner();
        Host.RunFor(1f);
        PartnerUI.instance.GetComponentsInChildren<PartnerItemUI>()[0].OnClickIcon();
        Host.RunFor(0.5f);
        var ui = UIManager.instance.UiDataList.OfType<PartnerInfoUI>().Last();
        Assert.False(ui.buttonSummon.GetComponent<Button>().interactable);
        ui.OnClickSummonBtn();
        Assert.Null(PD.GetUnlockPartnerData(713));
        Assert.Equal(4, PD.GetItemCount(713));

        PD.AddItemCount(713, 7);
        ui.OnClickSummonBtn();
        Assert.Equal(1, PD.GetUnlockPartnerData(713).rank);
        ui.OnClickRankupBtn();
        Assert.Equal(2, PD.GetUnlockPartnerData(713).rank);
        Assert.Equal(0, PD.GetItemCount(713));
        ui.OnClickRemoveBtn();
        Assert.Equal(713, PD.CurrentPartnerID);
    }

    [Fact]
    public void HomeButton_LeavesTheBattleForHomeTop()
    {
        Game.Start();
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
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle"));
        var tip = GameObject.Find("btn_menu_partner").GetComponent<MenuUITip>();
        Assert.True(Game.RunUntil(() => tip.tip_red.activeSelf, 10f));
    }
}
