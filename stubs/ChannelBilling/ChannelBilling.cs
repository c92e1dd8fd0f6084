// Stand-in for the channel billing SDK the game reaches through AndroidJavaClass
// (org.roid.purchase.PurchaseHelper, org.roid.oms.billing.OMSBillingManager): it keeps the object and
// function registered for the result and answers every payNew on the next frame by UnitySendMessage
// to them: the product id when paid, an empty string when not. Nobody pays here.
using System.Collections.Generic;
using UnityEngine;

namespace ChannelBilling
{
    public static class StandInChannelBilling
    {
        static string s_object, s_function;
        static readonly HashSet<string> s_approved = new HashSet<string>();

        static StandInChannelBilling() { Host.Resetting += () => { s_approved.Clear(); s_object = s_function = null; }; }

        /// <summary>Test hook: the next payNew of this product is paid.</summary>
        public static void SucceedNextPurchase(string productId) { s_approved.Add(productId); }

        internal static bool CallStatic(string className, string methodName, object[] args)
        {
            switch (className + "." + methodName)
            {
                case "org.roid.purchase.PurchaseHelper.setPurchaseObject": s_object = (string)args[0]; return true;
                case "org.roid.purchase.PurchaseHelper.setPurchaseFunction": s_function = (string)args[0]; return true;
                case "org.roid.oms.billing.OMSBillingManager.payNew":
                    string id = (string)args[0], target = s_object, function = s_function;
                    bool paid = s_approved.Remove(id);
                    Debug.Log("ChannelBilling: payNew(" + id + ") " + (paid ? "paid" : "unpaid"));
                    NextFrame.Run(delegate
                    {
                        GameObject go = GameObject.Find(target);
                        if (go == null) Debug.LogWarning("ChannelBilling: no object " + target + " for " + function);
                        else go.SendMessage(function, paid ? id : "");
                    });
                    return true;
            }
            return false;
        }
    }
}
