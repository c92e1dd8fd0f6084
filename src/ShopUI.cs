/*
 * Runs a shop screen with two panels: a pack list filled from the "shop" table, and a violet panel
 * filled from store products. Start registers a purchasing handler that toggles an input blocker,
 * updates old chest counts, then builds the pack list in a MEC coroutine. SetupVioletLayout swaps
 * the panels, and its first call waits for IAPManager to initialize before spawning one item per
 * store product that has a "shop_violet" row. Closing the violet panel, closing the screen or
 * destroying it sends UpdateVioletAmountWindow with false, the counterpart of the true sent when
 * the violet panel opens.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopUI : ZalvanoUIBase
{
    public const string PATH_ASSET = "UI/ui_shop";
    // #Start For Tutorial
    public ShopItemUIBase[] listShopItemUI;
    // #End For Tutorial 

    public GameObject   layoutPack;
    public GameObject   layoutViolet;
    public Transform    shopVioletItemUIContent;
    public ShopVioletItemUI shopVioletItemUI;
    public GameObject   imageBlocker;

    /// <summary>
    /// Set before the first yield of StartSetupVioletLayout, so a later call skips spawning even
    /// while the first is still waiting on IAP, and items are not created twice.
    /// </summary>
    private bool isStartSetupVioletLayout;
    private ShopData     tmpShopData;

    public bool OpenMoonMoonPackLayout;
    private bool isBattleBoss = false;
    public bool IsBattleBoss 
    {
        get{ return isBattleBoss; } 
        set{ isBattleBoss = value; } 
    }

    // ================================================================
    // Unity API
    // ================================================================
    private void Start()
    {
        Debug.Log("!$! ShopUI Start ==================");
        EventManager.instance.RegisterEvent(EventManager.EventID.ShopUiPurchasing, OnShopUiPurchasing);
                
        // update old save data
        SeniaPlayerData.instance.UpdateToNewChestCount();
        SetupShopLayout();
    }

    protected override void OnDestroy()
    {
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        base.OnDestroy();
        EventManager.instance.UnRegisterEvent(EventManager.EventID.ShopUiPurchasing, OnShopUiPurchasing);
    }
    // ================================================================
    // Public Function
    // ================================================================
    public void SetupShopLayout()
    {

        Timing.RunCoroutine(StartSetupShopLayout());

    }

    public void SetupVioletLayout()
    {
        Timing.RunCoroutine(StartSetupVioletLayout());
    }

    private IEnumerator<float> StartSetupShopLayout()
    {  

        Debug.Log("!$! ShopUI StartSetupShopLayout ========================");
        // Waits for the table load coroutine to finish, because GetLoadedTable on the next line
        // reads the result.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopTable>("shop")));
        ShopTable loadedShopTable = TableManager.instance.GetLoadedTable<ShopTable>("shop");
        List<ShopData> listShopData = loadedShopTable.GetAllShopData();
        Debug.Log("!$! ----23212321-----" + listShopData.Count);
        // Row i goes to listShopItemUI[i], so the array needs at least as many entries as the
        // table has rows.
        for (int i = 0; i < listShopData.Count; i++)
        {
            listShopItemUI[i].Setup(this, listShopData[i]);
            // #Start For Tutorial
            if (listShopData[i].id == "costViolet" && TutorialManager.instance.tutorialStep == TutorialManager.TUTORIAL_STEP.STEP_FREE_CHEST_2)
            {
                // During tutorial step STEP_FREE_CHEST_2, the costViolet entry is moved to the
                // first sibling position so it sits at the top of its layout.
                listShopItemUI[i].transform.SetSiblingIndex(0);
            }
            // #End For Tutorial
        }

        // Set only after every row is set up, telling the tutorial its target UI is ready.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    private IEnumerator<float> StartSetupVioletLayout()
    {
        Debug.Log("!$! ShopUI StartSetupVioletLayout ============");
        layoutPack.SetActive(false);
        layoutViolet.SetActive(true);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, true);
        GGManager.Log("StartSetupVioletLayout:" + isStartSetupVioletLayout.ToString());

        if (!isStartSetupVioletLayout)
        {
            isStartSetupVioletLayout = true;
            Debug.Log("!! ShopUI -------------------");

            // Unlike the shop table, shop_violet is fetched here without a StartLoadTable wait.
            ShopVioletTable violetTable = TableManager.instance.GetLoadedTable<ShopVioletTable>("shop_violet");
            Dictionary<string, ShopVioletData> defineDic = violetTable.dicTableData;

            yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartWaitIAPManagerInit()));
            List<Product> ownProductList = IAPManager.instance.GetProductList();
            Debug.Log("!! ===================" + ownProductList.Count);

            // Items follow the store's product order. Products with no matching row are skipped:
            // if the store returns three products and two ids are in the table, two items are
            // created.
            foreach (Product product in ownProductList)
            {
                ShopVioletData defineData = null;
                if (!defineDic.TryGetValue(product.definition.id, out defineData))
                {
                    continue;
                }
                var shopVioletItemObj = Instantiate(shopVioletItemUI);
                // Passing false keeps the prefab's local position, rotation and scale under the
                // content container.
                shopVioletItemObj.transform.SetParent(shopVioletItemUIContent, false);
                shopVioletItemObj.gameObject.SetActive(true);

                shopVioletItemObj.Setup(defineData, product);

                // Yields one frame after each created item, spreading instantiation over several
                // frames.
                yield return Timing.WaitForOneFrame;
            }
        }
    }

    private IEnumerator<float> StartWaitIAPManagerInit()
    {
        // Polls once per frame with no timeout, so the violet list waits as long as IAP stays
        // uninitialized.
        while (!IAPManager.instance.IsInitialized)
        {
            yield return Timing.WaitForOneFrame;
        }

    }

    public void SetupPackWindowLayout(ShopData data)
    {    
        // The callback hands the chosen ShopData and this ShopUI to the pack window once it is
        // opened.
        UIManager.instance.OpenUI<ShopPackWindowUI>("UI/ui_shop_pack_window", (ShopPackWindowUI ui) => 
        {
            ui.Setup(data ,this);    
        }, UIManager.TransferEffect.FADE, false);
    }

    public void OnClickCloseVioletLayout()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        layoutPack.SetActive(true);
        layoutViolet.SetActive(false);

        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
    }

    // ================================================================
    // Private Function
    // ================================================================
    private void OnShopUiPurchasing(params object[] args)
    {
        // args[0] must be a bool. True shows the blocker while a purchase is in progress, and
        // false hides it.
        imageBlocker.SetActive( (bool)args[0] );
    }
    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, false);
        base.OnClickCloseBtn();
    }
}
