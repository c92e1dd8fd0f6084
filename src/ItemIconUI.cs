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

    private Transform picture;

    public void Setup(ItemData itemData, int count = -1, bool showName = false, bool showStar = true)
    {
        ResourceManager.instance.LoadGameObject<Transform>(PATH_ICON + itemData.icon, (icon) =>
        {
            // The load can finish after this icon is destroyed; the picture is then discarded.
            if (SeniaUtility.IsNullOrDestroyed(this))
            {
                Destroy(icon.gameObject);
                return;
            }
            // A second setup replaces the picture of the first.
            if (picture != null)
            {
                Destroy(picture.gameObject);
            }
            picture = icon;
            icon.SetParent(iconPos, false);
        });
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
