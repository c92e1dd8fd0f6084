using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item's icon ("ItemIcon/ui_itemicon"): its picture, and optionally its name, count and stars.
/// A count below zero is not shown.
/// </summary>
public class ItemIconUI : MonoBehaviour
{
    private const string PATH_ICON = "ItemIcon/";

    public Transform iconPos;
    public Text textName;
    public Text textCount;
    public GameObject[] objStar;

    public void Setup(ItemData itemData, int count = -1, bool showName = false, bool showStar = true)
    {
        SeniaUtility.LoadPicture(this, PATH_ICON + itemData.icon, iconPos);
        textName.gameObject.SetActive(showName);
        textName.text = itemData.name;
        textCount.gameObject.SetActive(count >= 0);
        textCount.text = "x" + count;
        for (int i = 0; i < objStar.Length; i++)
        {
            objStar[i].SetActive(showStar && i < itemData.star);
        }
    }
}
