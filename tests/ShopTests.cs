/*
 * Exercises the shop's gacha, violet purchases and bundle through its UI. OpenShop boots to the
 * battle scene with billing initialised, sets the violet balance and opens ShopUI; OpenGacha and
 * VioletItem then open its pages, and OpenTheChest plays the chest that reveals a drawn reward.
 * Buttons are tapped by GameObject name and animation events are sent with HostInput.Press, so
 * clip timing plays no part. Paid purchases succeed only after StandInChannelBilling is told to
 * succeed the next purchase of that product id. Item 200, the card ids, violet and group 1's chest
 * count are read back from SeniaPlayerData after each draw.
 */
using System.Linq;
using ChannelBilling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class ShopTests
{
    static ShopUI OpenShop(long violet)
    {
        Game.Start();
        // Billing must be initialised before the shop opens, since the purchase tests go through
        // IAPManager.
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle" && IAPManager.instance.IsInitialized));
        SeniaPlayerData.instance.Violet = violet;
        // TipManager's Init is started as a coroutine before the shop opens.
        MovementEffects.Timing.RunCoroutine(TipManager.instance.Init());
        ShopUI shop = null;
        // The ShopUI arrives through the load callback, so the returned value is null if it has
        // not loaded within the one-second wait below.
        UIManager.instance.OpenUI<ShopUI>(ShopUI.PATH_ASSET, ui => shop = ui);
        Game.RunUntil(() => false, 1f);
        return shop;
    }


    static ShopPackWindowUI OpenGacha(ShopUI shop)
    {
        Assert.True(HostInput.Tap("listShopItemUI5"));  // costViolet
        Game.RunUntil(() => false, 1f);
        // Null when the tap opened no pack window.
        return Top<ShopPackWindowUI>();
    }

    /// <summary>Opens the violet page; returns the tap name of the pack whose name starts so.</summary>
    static string VioletItem(ShopUI shop, string name)
    {
        Assert.True(HostInput.Tap("listShopItemUI4"));  // violet
        Game.RunUntil(() => false, 1f);
        var items = shop.shopVioletItemUIContent.GetComponentsInChildren<ShopVioletItemUI>();
        // Tap names are the clone name plus a 1-based index, so FindIndex's 0-based result gets 1
        // added; the third pack gives "#3", and a name not found gives -1 and so "#0".
        return "shopVioletItemUI(Clone)#" + (System.Array.FindIndex(items, x => x.textName.text.StartsWith(name)) + 1);
    }

    /// <summary>Taps the chest three times a level up to the reward's rank and opens it, pressing the
    /// chest's animation events as their clips would fire them, then shows the reward.</summary>
    static void OpenTheChest()
    {
        var chest = Top<ShopChestUI>();
        // At most five levels; the loop ends as soon as chest_layout1 is hidden.
        for (int level = 0; level < 5 && chest.chest_layout1.gameObject.activeSelf; level++)
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.True(HostInput.Tap("touch"));
                Game.RunUntil(() => false, 0.3f);
            }
            // After three taps the event must match the animator: a state ending in _lvup gets the
            // level-up end, any other state gets the die end.
            Assert.True(HostInput.Press(chest.chestMobAnimator.CurrentStateName.EndsWith("_lvup") ? "ShopChestMob.OnAnimLevelUpEnd" : "ShopChestMob.OnAnimLevelDieEnd", null));
        }
        // Show reward comes before the animation end, the order in which the clips fire them.
        Assert.True(HostInput.Press("ShopChestUIAnimEvent.OnAnimationShowReward", null));
        Assert.True(HostInput.Press("ShopChestUIAnimEvent.OnAnimationEnd", null));
    }

    [Fact]
    public void Gacha_SpendsVioletForACard_AndThePityDrawResetsTheCount()
    {
        var shop = OpenShop(600);
        var data = SeniaPlayerData.instance;
        // Two below chestCountProtect, so the first draw brings the count to one below it and the
        // second draw is the pity draw.
        data.UpdateChestConutByGroup(1, SeniaDefineScriptableObject.instance.chestCountProtect - 2, false);
        OpenGacha(shop);
        // Cards the pity draw gives; an ordinary draw may also give 501 or 502.
        int[] protect = { 503, 713, 714, 715 };

        Assert.True(HostInput.Tap("btn_buy"));
        // Item 200 goes up by one with each draw, which is what the waits watch; each draw costs
        // 300, so 600 violet falls to 300 and then to 0.
        Assert.True(Game.RunUntil(() => data.GetItemCount(200) == 1));
        Assert.Equal(300L, (long)data.Violet);
        // Exactly one card from the whole set came with the first draw.
        Assert.Equal(1, new[] { 501, 502 }.Concat(protect).Sum(data.GetItemCount));
        Assert.Equal(SeniaDefineScriptableObject.instance.chestCountProtect - 1, data.GetChestConutByGroup(1));

        OpenTheChest();
        Assert.True(HostInput.Tap("btnClose"));
        Game.RunUntil(() => false, 1f);
        Assert.Null(Top<ShopChestUI>());
        // Counted before the second draw so the pity card shows up as exactly one more.
        int protectCards = protect.Sum(data.GetItemCount);
        Assert.True(HostInput.Tap("btn_buy"));
        Assert.True(Game.RunUntil(() => data.GetItemCount(200) == 2));
        Assert.Equal(0L, (long)data.Violet);
        Assert.Equal(protectCards + 1, protect.Sum(data.GetItemCount));
        // The pity draw resets group 1's count to 0 instead of raising it to chestCountProtect.
        Assert.Equal(0, data.GetChestConutByGroup(1));
    }

    [Fact]
    public void Gacha_TheTutorialDrawIsFree_AndClosingItAsksForARating()
    {
        Game.Start();
        var data = SeniaPlayerData.instance;
        data.isClearPrologue = true;
        // Saving at this area and restarting with tutorials on starts the free draw tutorial.
        data.CurrentAreaID = data.LastAreaID = SeniaDefineScriptableObject.instance.Tutiroal_FreeGhara_AreaID;
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true, tutorials: true);
        Assert.True(Game.RunUntil(() => Top<TutorialUI>() != null && Top<TutorialUI>().tutoText.text == "Open the shop.", 60f));
        // The tutorial's targets in order: the menu's shop button, the gacha pack, then buy, each
        // given two seconds to settle.
        foreach (var target in new[] { "btn_menu_shop", "listShopItemUI5", "btn_buy" })
        {
            Assert.True(HostInput.Tap(target));
            Game.RunUntil(() => false, 2f);
        }
        Assert.True(Game.RunUntil(() => SeniaPlayerData.instance.GetItemCount(200) == 1));
        // A draw was made yet violet is still 0, so the tutorial draw cost nothing.
        Assert.Equal(0L, (long)SeniaPlayerData.instance.Violet);

        OpenTheChest();
        Assert.True(HostInput.Tap("btnClose"));
        // Closing the chest after the free draw leads to the rating question.
        Assert.True(Game.RunUntil(() => Top<CommonInfoUI>() != null, 5f));
        Assert.Contains("Would you rate the game?", Top<CommonInfoUI>().GetComponentsInChildren<Text>().First(x => x.name == "textTitle").text);
    }

    [Fact]
    public void Gacha_WithTooLittleVioletSaysSo_AndYesOpensTheVioletPage()
    {
        // 299 is one short of the 300 a draw costs.
        var shop = OpenShop(299);
        OpenGacha(shop);
        Assert.True(HostInput.Tap("btn_buy"));
        Game.RunUntil(() => false, 1f);
        var info = Top<CommonInfoUI>();
        Assert.Contains("Not enough violet", info.GetComponentsInChildren<Text>().First(x => x.name == "textDesc").text);
        // No draw happened, so no chest opened.
        Assert.Null(Top<ShopChestUI>());

        Assert.True(HostInput.Tap("YesBtn"));
        // Yes only switches to the violet page with its three packs; violet stays unchanged.
        Assert.True(Game.RunUntil(() => shop.layoutViolet.activeSelf && shop.shopVioletItemUIContent.childCount == 3));
        Assert.Equal(299L, (long)SeniaPlayerData.instance.Violet);
        Game.RunUntil(() => false, 1f);
        // Back returns to the pack page, and close then shuts the whole shop.
        Assert.True(HostInput.Tap("btnBack"));
        Assert.True(shop.layoutPack.activeSelf);
        Assert.True(HostInput.Tap("btnClose"));
        Game.RunUntil(() => false, 1f);
        Assert.Null(Top<ShopUI>());
    }

    [Fact]
    public void Gacha_ThePackWindowShowsTheRates_AndClosesBackToTheShop()
    {
        var shop = OpenShop(0);
        // Seven draws recorded for group 1 are what the rates window reports.
        SeniaPlayerData.instance.UpdateChestConutByGroup(1, 7, false);
        OpenGacha(shop);
        Assert.True(HostInput.Tap("btnProportion"));
        Game.RunUntil(() => false, 1f);
        Assert.Contains("Summons so far: 7", Top<ChestProportionUI>().GetComponentsInChildren<Text>().Select(x => x.text));

        // Escape closes only the top window, leaving the pack window to be closed by its own
        // button.
        Input.PressKey(KeyCode.Escape);
        Game.RunUntil(() => false, 1f);
        Assert.Null(Top<ChestProportionUI>());
        Assert.True(HostInput.Tap("btnClose"));
        Game.RunUntil(() => false, 1f);
        Assert.Null(Top<ShopPackWindowUI>());
        Assert.NotNull(Top<ShopUI>());
    }

    [Fact]
    public void Purchase_AnUnpaidPurchaseChangesNothing()
    {
        var shop = OpenShop(0);
        Assert.True(HostInput.Tap(VioletItem(shop, "300 ")));
        // Without a billed purchase the success event is not accepted, so no callback is left
        // pending and neither violet nor a first-purchase mark is given.
        Assert.False(HostInput.Press("MenuUIPurchase.budanSuccess", "violet_300"));
        Game.RunUntil(() => false, 1f);
        Assert.Null(MenuUIPurchase.purchaseCallback);
        Assert.Equal(0L, (long)SeniaPlayerData.instance.Violet);
        Assert.Empty(SeniaPlayerData.instance.FirstPurchasedViolet);
    }

    [Fact]
    public void Purchase_APaidVioletPackGivesDoubleTheFirstTime()
    {
        var shop = OpenShop(0);
        var item = VioletItem(shop, "60 ");
        // Each paid purchase needs its own SucceedNextPurchase call.
        StandInChannelBilling.SucceedNextPurchase("violet_60");
        Assert.True(HostInput.Tap(item));
        // The first purchase of the 60 pack gives 120, twice its amount, and records its id; the
        // second gives the plain 60, for 180 in all.
        Assert.True(Game.RunUntil(() => SeniaPlayerData.instance.Violet == 120));
        Assert.Contains("violet_60", SeniaPlayerData.instance.FirstPurchasedViolet);

        StandInChannelBilling.SucceedNextPurchase("violet_60");
        Assert.True(HostInput.Tap(item));
        Game.RunUntil(() => false, 1f);
        Assert.Equal(180L, (long)SeniaPlayerData.instance.Violet);
    }

    [Fact]
    public void Purchase_APaidBundleGrantsItsGoodsAndPerk_AndHidesItsBanner()
    {
        var shop = OpenShop(0);
        // listShopItemUI0 opens the bundle; once bought, its banner is hidden.
        Assert.True(HostInput.Tap("listShopItemUI0"));
        Game.RunUntil(() => false, 1f);
        StandInChannelBilling.SucceedNextPurchase("moonmoonbundle_2");
        Assert.True(HostInput.Tap("btn_buy"));
        Game.RunUntil(() => false, 2f);
        var data = SeniaPlayerData.instance;
        Assert.True(data.MoonMoon);
        Assert.Equal(10000L, (long)data.SP);
        Assert.Equal(300L, (long)data.Violet);
        Assert.Equal(503, data.CurrentPartnerID);
        Assert.False(shop.listShopItemUI[0].gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Gacha_InABossFight_IsRefused(bool shopOpenedBeforeTheBossCame)
    {
        Game.Start();
        var data = SeniaPlayerData.instance;
        data.ListReadedStoryID.AddRange(new[] { "prologue_01", "prologue_boss", "prologue_end" });
        // With the prologue stories read and area 13 saved as current, the restart reaches a boss
        // fight, which the wait below checks.
        data.CurrentAreaID = data.LastAreaID = 13;
        data.Violet = 600;
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true);
        if (shopOpenedBeforeTheBossCame)
            Assert.True(Game.RunUntil(() => Top<BattleScene>() != null && HostInput.Tap("btn_menu_shop"), 60f));
        Assert.True(Game.RunUntil(() => Top<BattleBossBase>() != null && BattleField<bool>("canAttackMob"), 60f));
        if (!shopOpenedBeforeTheBossCame)
            Assert.True(HostInput.Tap("btn_menu_shop"));
        Game.RunUntil(() => false, 1f);
        OpenGacha(Top<ShopUI>());
        Assert.True(HostInput.Tap("btn_buy"));
        Game.RunUntil(() => false, 1f);
        Assert.Contains("You cannot summon now.", Top<CommonInfoUI>().GetComponentsInChildren<Text>().Select(x => x.text));
        Assert.Null(Top<ShopChestUI>());
        // The refused draw left violet at 600.
        Assert.Equal(600L, (long)data.Violet);
    }
}
