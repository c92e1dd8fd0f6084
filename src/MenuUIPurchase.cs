using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// On the menu canvas (ui_menu_v3): the channel billing answers a payment here (budanSuccess, the
/// product id when paid, empty when not), and the answer goes to the shop item that started it.
/// </summary>
public class MenuUIPurchase : MonoBehaviour
{
    public static Action<string, Product, ResultCode> purchaseCallback;

    void budanSuccess(string productId)
    {
        Debug.Log("!$! MenuUIPurchase budanSuccess:" + productId);
        Action<string, Product, ResultCode> callback = purchaseCallback;
        purchaseCallback = null;
        if (callback != null)
        {
            callback(productId, null, string.IsNullOrEmpty(productId) ? ResultCode.UserCancelled : ResultCode.Success);
        }
    }
}
