/*
 * Wraps Unity IAP for the game as a lazily created, persistent singleton. At start it loads the
 * shop tables and registers every visible shop product and every violet shop entry with the
 * purchasing system, then becomes the store listener. Callers start a purchase through
 * InitiatePurchase with a callback. The store answers through ProcessPurchase or OnPurchaseFailed,
 * which invoke that callback once and clear it. m_PurchaseInProgress and purchaseCallback are the
 * shared state that keep a second purchase from starting while one is pending. Separate helpers
 * parse reward strings into player data and drive a scene UI found by object name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using MovementEffects;

public class IAPManager : MonoBehaviour, IStoreListener
{
    private IStoreController m_Controller;                          // The Unity Purchasing system.
    private IAppleExtensions m_AppleExtensions;                // The store-specific Purchasing subsystems.
    private IMoolahExtension m_MoolahExtensions;
    private ISamsungAppsExtensions m_SamsungExtensions;
    private IMicrosoftExtensions m_MicrosoftExtensions;
    private bool m_IsGooglePlayStoreSelected;
    private bool m_IsSamsungAppsStoreSelected;
    private bool m_IsCloudMoolahStoreSelected;

    private int m_SelectedItemIndex = -1;                             // The index of the selected item in the items array
    private bool m_PurchaseInProgress;                                // Whether a purchase is in progress

    private Selectable m_InteractableSelectable;                      // Optimization used to track whether to update Text UI.

    /// <summary>
    /// Built in StartInit before UnityPurchasing.Initialize; on mobile platforms IsReceiptValid
    /// treats a null validator as an invalid receipt.
    /// </summary>
    private CrossPlatformValidator validator;

    private static IAPManager m_instance;

    public static IAPManager instance
    {
        // Creates a "_IAPManager" object on first access when none exists; AddComponent runs
        // Awake, which registers the new component as the instance and keeps it across scene
        // loads.
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("_IAPManager").AddComponent<IAPManager>();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        // A second copy destroys its own GameObject, so the first registered instance is the one
        // that survives.
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("IAPManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "_IAPManager";
    }

    /// <summary>
    /// Expects "id;count", e.g. "12;3" adds 3 of item 12; "0" means nothing to grant, and if either
    /// part fails to parse as an int nothing is added.
    /// </summary>
    public void AddItem(string strItem)
    {
        if (strItem != "0")
        {
            string[] strItemArray = strItem.Split(';');
            int itemID = 0;
            int itemCount = 0;

            if (int.TryParse(strItemArray[0], out itemID)
                && int.TryParse(strItemArray[1], out itemCount))
            {
                SeniaPlayerData.instance.AddItemCount(itemID, itemCount);
            }
        }
    }

    public void AddWeapon(string strWeapon)
    {
        if (strWeapon != "0")
        {
            Debug.LogError("AddWeapon: todo");
        }
    }

    /// <summary>
    /// Takes a bare partner id, e.g. "7" unlocks partner 7; "0" or non-numeric input does nothing.
    /// </summary>
    public void AddPartner(string strPartner)
    {
        if (strPartner != "0")
        {
            int partnerID = 0;
            if (int.TryParse(strPartner, out partnerID))
            {
                SeniaPlayerData.instance.UnlockPartner(partnerID);
            }
        }
    }



    public bool IsInitialized
    {
        // True once OnInitialized has stored the controller; it stays false after
        // OnInitializeFailed.
        get { return m_Controller != null; }
    }
    /// <summary>
    /// Returns only products the store marks available to purchase, and an empty list before
    /// initialization, so callers never get null.
    /// </summary>
    public List<Product> GetProductList()
    {
        List<Product> retList = new List<Product>();

        if (m_Controller != null)
        {
            foreach (var item in m_Controller.products.all)
            {
                Debug.Log("!! IAPManager GetProductList:" + item.definition.id + "---------------" + item.metadata.localizedPriceString);
                if (item.availableToPurchase)
                {
                    retList.Add(item);
                }
            }
        }
        else
        {
            Debug.LogError("GetProductList: IAPManager is not initialized.");
        }
        return retList;
    }


    /// <summary>
    /// Holds the caller's callback for the single pending purchase; set by InitiatePurchase and
    /// cleared after ProcessPurchase or OnPurchaseFailed invokes it.
    /// </summary>
    private Action<string, Product, ResultCode> purchaseCallback;
    public void InitiatePurchase(string id, Action<string, Product, ResultCode> callback)
    {
        // While a purchase is pending, the call returns without invoking the new callback at all,
        // so that caller gets no answer.
        if (m_PurchaseInProgress == true)
        {
            Debug.Log("Please wait, purchasing ...");// soft msg
            return;
        }
        if (m_Controller != null)
        {
            this.purchaseCallback = callback;
            // Set before handing off to the store so a repeated request is rejected until
            // ProcessPurchase or OnPurchaseFailed clears it.
            m_PurchaseInProgress = true;
            m_Controller.InitiatePurchase(id);
            return;
        }
        else
        {
            Debug.LogError("InitiatePurchase: IAPManager is not initialized.");
        }
        // Reached only when the controller is missing: the caller is answered immediately with a
        // null product and ResultCode.IAPManagerNotInitialized.
        callback(id, null, ResultCode.IAPManagerNotInitialized);
        callback = null;
    }

    // Start is called before the first frame update
    private void Start()
    {
        Timing.RunCoroutine(StartInit());
    }

    /// <summary>
    /// Waits for localization to finish, then loads the violet and shop tables one after the other,
    /// because the product catalogue is built from their rows. The result of initialization arrives
    /// later through OnInitialized or OnInitializeFailed.
    /// </summary>
    private IEnumerator<float> StartInit()
    {
        while (LocalizationManager.instance.IsInitialized == false)
        {
            yield return Timing.WaitForOneFrame;
        }

        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopVioletTable>("shop_violet")));
        var shopVioletTableData = TableManager.instance.GetLoadedTable<ShopVioletTable>("shop_violet");


        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ShopTable>("shop")));
        List<ShopData> listShopData = TableManager.instance.GetLoadedTable<ShopTable>("shop").GetAllVisableShopData();


        StandardPurchasingModule standardModule = StandardPurchasingModule.Instance();
        // This setting only affects Unity's fake store, which stands in for a real store when none
        // is present.
        standardModule.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        var builder = ConfigurationBuilder.Instance(standardModule);

        m_IsGooglePlayStoreSelected = true;

        foreach (var data in listShopData)
        {
            // Shop products keep the product type defined in their table row.
            builder.AddProduct(data.id, data.productType);
        }

        foreach (var kvp in shopVioletTableData.dicTableData)
        {
            // 所有平台都是提供靈魂碎片
            builder.AddProduct(kvp.Value.id, ProductType.Consumable);
        }

        string appIdentifier = Application.identifier;
        // The validator takes the Google Play and Apple key data plus the app's bundle identifier,
        // so receipts issued for another identifier fail validation.
        validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), appIdentifier);

        // Must come after the validator and every AddProduct call, since the builder's product set
        // is handed to the store here.
        UnityPurchasing.Initialize(this, builder);
    }
    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("IAppleExtensions.RestoreTransactions " + success);
    }
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    private void InitUI(IEnumerable<Product> items)
    {
        m_InteractableSelectable = GetDropdown();  // Optimization used in Update()

        // Show Restore button for platforms which support restore
        if (Application.platform != RuntimePlatform.IPhonePlayer
            && Application.platform != RuntimePlatform.OSXPlayer
            && Application.platform != RuntimePlatform.tvOS
            && Application.platform != RuntimePlatform.WSAPlayerX86
            && Application.platform != RuntimePlatform.WSAPlayerX64
            && Application.platform != RuntimePlatform.WSAPlayerARM
            && !m_IsSamsungAppsStoreSelected
            && !m_IsCloudMoolahStoreSelected)
        {
            GetRestoreButton().gameObject.SetActive(false);
        }
        GetRegisterButton().gameObject.SetActive(m_IsCloudMoolahStoreSelected);
        GetLoginButton().gameObject.SetActive(m_IsCloudMoolahStoreSelected);
        GetValidateButton().gameObject.SetActive(m_IsCloudMoolahStoreSelected);

        foreach (var item in items)
        {
            var name = string.Format("{0} - {1}", item.definition.id, item.definition.type);
            GetDropdown().options.Add(new Dropdown.OptionData(name));
        }

        GetDropdown().RefreshShownValue();

        GetDropdown().onValueChanged.AddListener(delegate (int selectedItem)
        {
            Debug.Log("OnClickDropdown item " + selectedItem);
            m_SelectedItemIndex = selectedItem;
        });

        GetBuyButton().onClick.AddListener(delegate ()
        {
            if (m_PurchaseInProgress == true)
            {
                Debug.Log("Please wait, purchasing ...");
                return;
            }

            m_PurchaseInProgress = true;

            m_Controller.InitiatePurchase(m_Controller.products.all[m_SelectedItemIndex], "aDemoDeveloperPayload");
        });

        if (GetRestoreButton() != null)
        {
            GetRestoreButton().onClick.AddListener(delegate ()
            {
                m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
            });
        }
    }

    /// <summary>
    /// Writes product ids to the left text and hasReceipt flags to the right text, each entry
    /// preceded by blank lines so the two columns line up row by row.
    /// </summary>
    public void UpdateHistoryUI()
    {
        if (m_Controller == null)
        {
            return;
        }

        var itemText = "Item\n\n";
        var historyText = "Purchased\n\n";

        for (var i = 0; i < m_Controller.products.all.Length; ++i)
        {
            var item = m_Controller.products.all[i];

            itemText += "\n\n" + item.definition.id;
            historyText += "\n\n" + item.hasReceipt.ToString();
        }

        GetText(false).text = itemText;
        GetText(true).text = historyText;
    }

    // Update Interactable UI (Price and Purchased Date)
    protected void UpdateInteractable()
    {
        // Does nothing until a dropdown has been assigned to m_InteractableSelectable.
        if (m_InteractableSelectable == null)
        {
            return;
        }

        var initialized = m_Controller != null;

        // Only touches the UI when the initialized state differs from the dropdown's interactable
        // flag, so the name lookups run once per change rather than every frame.
        if (initialized != m_InteractableSelectable.interactable)
        {
            if (GetRestoreButton() != null)
            {
                GetRestoreButton().interactable = initialized;
            }

            GetBuyButton().interactable = initialized;
            GetDropdown().interactable = initialized;
            GetRegisterButton().interactable = initialized;
            GetLoginButton().interactable = initialized;
        }
    }

    public void Update()
    {

        UpdateInteractable();
    }

    private Dropdown GetDropdown()
    {
        return GameObject.Find("Dropdown").GetComponent<Dropdown>();
    }
    private Button GetBuyButton()
    {
        return GameObject.Find("Buy").GetComponent<Button>();
    }
    private Button GetRestoreButton()
    {
        return GetButton("Restore");
    }
    private Button GetRegisterButton()
    {
        return GetButton("Register");
    }
    private Button GetLoginButton()
    {
        return GetButton("Login");
    }
    private Button GetValidateButton()
    {
        return GetButton("Validate");
    }
    private Button GetButton(string buttonName)
    {
        // Returns null when the scene has no object with that name, which is why the restore
        // button is null-checked by its callers.
        var item = GameObject.Find(buttonName);
        if (item != null)
        {
            return item.GetComponent<Button>();
        }
        return null;
    }

    private Text GetText(bool right)
    {
        return GameObject.Find(right ? "TextR" : "TextL").GetComponent<Text>();
    }

    private void LogProductDefinitions()
    {
        var products = m_Controller.products.all;
        foreach (var product in products)
        {
            Debug.Log(string.Format("id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n", product.definition.id, product.definition.storeSpecificId, product.definition.type.ToString(), product.definition.enabled ? "enabled" : "disabled"));
        }
    }



    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Storing the controller is what makes IsInitialized true and lets InitiatePurchase reach
        // the store.
        m_Controller = controller;

        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        // The deferred listener only logs the id of a purchase the store has put on hold.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
    }
    
    /// This will be called when a purchase completes.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);
        // Cleared first so every outcome below, including a rejection, allows a new purchase to
        // start.
        m_PurchaseInProgress = false;

        Product item = e.purchasedProduct;

        // A receipt that fails validation is reported to the caller as a failure but still
        // returned as Complete, so the store stops redelivering it and no success is signalled.
        if (!IsReceiptValid(item))
        {
            Debug.LogWarning("Receipt validation failed: " + item.definition.id);
            OnPurchaseFailed(item, PurchaseFailureReason.Unknown);
            return PurchaseProcessingResult.Complete;
        }
        
        // Non-consumables are recorded in ListRestoration once, with duplicates skipped, before
        // the package check below runs.
        if (e.purchasedProduct.definition.type == ProductType.NonConsumable)
        {
            var shopid = item.definition.id;
            if (SeniaPlayerData.instance.ListRestoration.Find(x => x == shopid) == null)
            {
                Debug.LogWarning("add ListRestoration: shopid=" + shopid);
                SeniaPlayerData.instance.ListRestoration.Add(shopid);
            }
        }

        //tapTap增加判斷 TapTap包id
        if (!item.definition.id.Contains("com.pridefen.eternalsenia2"))
        {
            OnPurchaseFailed(item, PurchaseFailureReason.Unknown);
            return PurchaseProcessingResult.Complete;
        }

        // The caller hears of success only here; Complete tells Unity IAP the purchase has been
        // handled.
        if (purchaseCallback != null)
        {
            purchaseCallback(item.definition.id, item, ResultCode.Success);
            purchaseCallback = null;
        }
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Only Android, iOS and tvOS receipts are checked; every other platform accepts any receipt. A
    /// missing validator or an empty receipt counts as invalid, and an IAPSecurityException from
    /// Validate maps to false.
    /// </summary>
    private bool IsReceiptValid(Product item)
    {
        if (Application.platform != RuntimePlatform.Android
            && Application.platform != RuntimePlatform.IPhonePlayer
            && Application.platform != RuntimePlatform.tvOS)
        {
            return true;
        }

        if (validator == null || string.IsNullOrEmpty(item.receipt))
        {
            return false;
        }

        try
        {
            validator.Validate(item.receipt);
            return true;
        }
        catch (IAPSecurityException)
        {
            return false;
        }
    }

    /// <summary>
    /// Casts the store's failure reason directly to ResultCode, so the caller reads it correctly
    /// only if the two enums share numeric values. ProcessPurchase also routes its rejections here
    /// with Unknown.
    /// </summary>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        GGManager.Log("IAPManager OnPurchaseFailed");
        if (purchaseCallback != null)
        {
            purchaseCallback(item.definition.id, item, (ResultCode)r);
            purchaseCallback = null;
        }
        m_PurchaseInProgress = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Reports the failure reason to the server before the local logs; the controller stays
        // null, so later purchases are answered with IAPManagerNotInitialized.
        var logData = new SeniaLogData();
        logData.AppendLog("OnInitializeFailed: InitializationFailureReason=" + error);
        logData.SendToServer();

        Debug.Log("Billing failed to initialize!");

        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.LogError("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.LogError("No products available for purchase!");
                break;
            default:
                break;
        }
    }
}
