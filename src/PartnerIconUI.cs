/*
 * Fills a partner icon widget. The element and star sprites are picked by index at once, then the
 * portrait prefab loads asynchronously, is placed behind the widget's other children and
 * optionally becomes the given button's target graphic.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartnerIconUI : MonoBehaviour {
	public Sprite[] listElement;
	public Sprite[] listStar;
	public Image iamgeElement;
	public Image iamgeStar;
    
    public void Setup(PartnerData partnerData, Button parentButton = null, bool isLocked = false) {
        iamgeElement.sprite = listElement[(int)partnerData.element];
        // Stars are counted from 1, so a partner with 1 star uses listStar[0].
        iamgeStar.sprite = listStar[partnerData.star-1];
            
        ResourceManager.instance.LoadGameObject<Transform>("PartnerIcon/" + partnerData.icon, (icon) => {
            // If the widget was destroyed before the load finished, the loaded portrait is
            // destroyed as well instead of being left without a parent.
            if (SeniaUtility.IsNullOrDestroyed(this)) {
                Destroy(icon.gameObject);
                return;
            }
            icon.SetParent(transform, false);
            icon.SetAsFirstSibling();
            Image iconImg = icon.GetComponent<Image>();
            iconImg.raycastTarget = true;
            if (null != parentButton) {
                parentButton.targetGraphic = iconImg;
            }
            // A locked partner gets its portrait, element and star all tinted gray.
            if (isLocked) {
                icon.GetComponent<Image>().color = Color.gray;
                iamgeElement.color = Color.gray;
                iamgeStar.color = Color.gray;
            }
        });
    }
}
