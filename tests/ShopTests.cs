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
        Assert.True(Game.RunUntil(() => Host.ActiveScene == "Battle" && IAPManager.instance.IsInitialized));
        SeniaPlayerData.instance.Violet = violet;
        MovementEffects.Timing.RunCoroutine(TipManager.instance.Init());
        ShopUI shop = null;
        UIManager.instance.OpenUI<ShopUI>(ShopUI.PATH_ASSET, ui => shop = ui);
        Game.RunUntil(() => false, 1f);
        return shop;
    }


    static ShopPackWindowUI OpenGacha(ShopUI shop)
    {
        shop.listShopItemUI[5].OnClickBanner();  // costViolet
        Game.RunUntil(() => false, 1f);
        return Top<ShopPackWindowUI>();
    }

    static ShopVioletItemUI VioletItem(ShopUI shop, string name)
    {
        shop.listShopItemUI[4].OnClickBanner();  // violet
        Game.RunUntil(() => false, 1f);
        return shop.shopVioletItemUIContent.GetComponentsInChildren<ShopVioletItemUI>().First(x => x.textName.text.StartsWith(name));
    }

    [Fact]
    public void Gacha_SpendsVioletForACard_AndThePityDrawResetsTheCount()
    {
        var shop = OpenShop(600);
        var data = SeniaPlayerData.instance;
        data.UpdateChestConutByGroup(1, SeniaDefineScriptableObject.instance.chestCountProtect - 2, false);
        var window = OpenGacha(shop);
        int[] protect = { 503, 713, 714, 715 };

        window.OnClickPackWindowBtnBuy();
        Assert.True(Game.RunUntil(() => data.GetItemCount(200) == 1));
        Assert.Equal(300L, (long)data.Violet);
        Assert.Equal(1, new[] { 501, 502 }.Concat(protect).Sum(data.GetItemCount));
        Assert.Equal(SeniaDefineScriptableObject.instance.chestCountProtect - 1, data.GetChestConutByGroup(1));

        Top<ShopChestUI>().OnClickCloseBtn();
        Game.RunUntil(() => false, 1f);
        int protectCards = protect.Sum(data.GetItemCount);
        window.OnClickPackWindowBtnBuy();
        Assert.True(Game.RunUntil(() => data.GetItemCount(200) == 2));
        Assert.Equal(0L, (long)data.Violet);
        Assert.Equal(protectCards + 1, protect.Sum(data.GetItemCount));
        Assert.Equal(0, data.GetChestConutByGroup(1));
    }

    [Fact]
    public void Gacha_WithTooLittleVioletSaysSo_AndYesOpensTheVioletPage()
    {
        var shop = OpenShop(299);
        OpenGacha(shop).OnClickPackWindowBtnBuy();
        Game.RunUntil(() => false, 1f);
        var info = Top<CommonInfoUI>();
        Assert.Contains("Not enough violet", info.GetComponentsInChildren<Text>().First(x => x.name == "textDesc").text);
        Assert.Null(Top<ShopChestUI>());

        info.OnClickYesBtn();
        Assert.True(Game.RunUntil(() => shop.layoutViolet.activeSelf && shop.shopVioletItemUIContent.childCount == 3));
        Assert.Equal(299L, (long)SeniaPlayerData.instance.Violet);
    }

    [Fact]
    public void Purchase_AnUnpaidPurchaseChangesNothing()
    {
        var shop = OpenShop(0);
        VioletItem(shop, "300 ").OnCLickItemBtn();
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
        StandInChannelBilling.SucceedNextPurchase("violet_60");
        item.OnCLickItemBtn();
        Assert.True(Game.RunUntil(() => SeniaPlayerData.instance.Violet == 120));
        Assert.Contains("violet_60", SeniaPlayerData.instance.FirstPurchasedViolet);

        StandInChannelBilling.SucceedNextPurchase("violet_60");
        item.OnCLickItemBtn();
        Game.RunUntil(() => false, 1f);
        Assert.Equal(180L, (long)SeniaPlayerData.instance.Violet);
    }

    [Fact]
    public void Purchase_APaidBundleGrantsItsGoodsAndPerk_AndHidesItsBanner()
    {
        var shop = OpenShop(0);
        shop.listShopItemUI[0].OnClickBanner();
        Game.RunUntil(() => false, 1f);
        StandInChannelBilling.SucceedNextPurchase("moonmoonbundle_2");
        Top<ShopPackWindowUI>().OnClickPackWindowBtnBuy();
        Game.RunUntil(() => false, 2f);
        var data = SeniaPlayerData.instance;
        Assert.True(data.MoonMoon);
        Assert.Equal(10000L, (long)data.SP);
        Assert.Equal(300L, (long)data.Violet);
        Assert.Equal(503, data.CurrentPartnerID);
        Assert.False(shop.listShopItemUI[0].gameObject.activeSelf);
    }

    [Fact]
    public void Gacha_InABossFight_IsRefused()
    {
        Game.Start();
        var data = SeniaPlayerData.instance;
        data.ListReadedStoryID.AddRange(new[] { "prologue_01", "prologue_boss", "prologue_end" });
        data.CurrentAreaID = data.LastAreaID = 13;
        data.Violet = 600;
        SeniaPlayerData.SaveToPlayerPrefs();
        Game.Start(keepSave: true);
        Assert.True(Game.RunUntil(() => Top<BattleBossBase>() != null && BattleField<bool>("canAttackMob"), 60f));
        Assert.True(HostInput.Tap("btn_menu_shop"));
        Game.RunUntil(() => false, 1f);
        OpenGacha(Top<ShopUI>());
        Assert.True(HostInput.Tap("btn_buy"));
        Game.RunUntil(() => false, 1f);
        Assert.Contains("You cannot summon now.", Top<CommonInfoUI>().GetComponentsInChildren<Text>().Select(x => x.text));
        Assert.Null(Top<ShopChestUI>());
        Assert.Equal(600L, (long)data.Violet);
    }
}
