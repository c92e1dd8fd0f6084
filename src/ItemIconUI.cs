using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item's icon ("ItemIcon/ui_itemicon"): its picture, and optionally its name, count and stars.
/// A count below zero is not shown.
/// </summary>
public class ItemIconUI : MonoBehaviour
{
    private const string PATH_ICON = "ItemIcon/";

    public Image imageIcon;
    public Text textName;
    public Text textCount;
    public GameObject[] objStar;

    public void Setup(ItemData itemData, int count = -1, bool showName = false, bool showStar = true)
    {
        ResourceManager.instance.Load(PATH_ICON + itemData.icon, obj =>
        {
            Texture2D texture = obj as Texture2D;
            if (texture != null && imageIcon != null)
                imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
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
