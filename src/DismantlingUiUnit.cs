/*
 * One row of the dismantling result, showing either an item name with its count or an SP amount
 * beside a fixed crystal icon. In both cases the icon is loaded through a ResourceManager callback
 * and parented under itemPos when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class DismantlingUiUnit : MonoBehaviour
{
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    private const string UI_ITEMICON_SP = "ItemIcon/crystal";

    public Text textItemName;
    public Text textItemCount;
    public Transform itemPos;

    ItemData itemData;

    public void Setup(ItemData p_itemData, int count)
    {
        itemData = p_itemData;

        textItemName.text = itemData.name;
        // The count is shown with an x prefix, so 3 displays as x3.
        textItemCount.text = "x" + count;

        ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, delegate (ItemIconUI icon)
        {
            icon.transform.SetParent(itemPos, false);
            icon.Setup(itemData, -1, false, true);
        });
    }

    public void SetupSp(int count)
    {
        ResourceManager.instance.LoadGameObject<Transform>(UI_ITEMICON_SP, delegate (Transform icon)
        {
            icon.SetParent(itemPos, false);
        });

        // In the SP row the amount goes into the name text and the count text is left empty.
        textItemName.text = "x" + count;
        textItemCount.text = string.Empty;
    }
}
