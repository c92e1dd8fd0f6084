using UnityEngine;

/// <summary>
/// An item icon placed in a description or reward list: it loads the item icon as its child.
/// </summary>
public class DescriptionItemIconUI : MonoBehaviour
{
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";

    private ItemIconUI itemIconUI;

    public void Setup(ItemData itemData, int count = -1, bool showName = false, bool showStar = true)
    {
        if (itemIconUI != null)
        {
            itemIconUI.Setup(itemData, count, showName, showStar);
            return;
        }
        // The row holding this icon may still be inactive while it is set up, so only a destroyed
        // holder drops the icon.
        ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, icon =>
        {
            if (SeniaUtility.IsNullOrDestroyed(this))
            {
                Destroy(icon.gameObject);
                return;
            }
            icon.transform.SetParent(transform, false);
            icon.Setup(itemData, count, showName, showStar);
            itemIconUI = icon;
        });
    }
}
