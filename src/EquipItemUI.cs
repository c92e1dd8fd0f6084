/*
 * Shows one equipped weapon slot: a placeholder when empty, or the attack value with a weapon icon
 * that is loaded asynchronously, plus a green or red tip marker. Setup stores the tip type,
 * replaces any earlier icon and ends by calling UpdateTip, which can also be called on its own to
 * switch markers.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipItemUI : MonoBehaviour
{
    public Text textAtk;
    public GameObject imageIconSword;
    public GameObject textValueNone;
    public TipManager.TipType currentTipType { get; private set; }
    public Transform weaponPos;

    public GameObject imageTip_green;
    public GameObject imageTip_red;

    /// <summary>
    /// Holds the last loaded icon so the next Setup can destroy it; it stays null until the load
    /// callback runs.
    /// </summary>
    GameObject tmpIcon;
    public void Setup(int slotIndex, TipManager.TipType p_tipType = TipManager.TipType.none, WeaponData weaponData = null, int lv=0, int atk = 0)
    {
        currentTipType = p_tipType;

        // A weapon id of 0 counts as an empty slot.
        if (weaponData == null || weaponData.id == 0)
        {
            Destroy(tmpIcon);
            textValueNone.SetActive(true);
            imageIconSword.SetActive(false);
        }
        else
        {
            textValueNone.SetActive(false);
            imageIconSword.SetActive(true);
            textAtk.text = atk.ToString();

            Destroy(tmpIcon);
            ResourceManager.instance.LoadGameObject("WeaponIcon_S/ui_weaponicon_S2", (WeaponIconUI icon) =>
            {
                tmpIcon = icon.gameObject;
                // Passing false keeps the icon's local layout relative to weaponPos instead of its
                // world position.
                icon.transform.SetParent(weaponPos, false);
                icon.transform.localScale = Vector3.one;
                icon.Setup(weaponData);
                icon.SetWeaponGrade(0);
                icon.isShield = false;
                icon.imageMerged.SetActive(false);
                // The first slot's icon is drawn 1.35 times larger.
                if(slotIndex == 0)
                {
                    icon.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
                }
            });
        }
        UpdateTip(currentTipType);
    }

    public void UpdateTip(TipManager.TipType p_tipType)
    {
        currentTipType = p_tipType;
        switch (p_tipType)
        {
            case TipManager.TipType.green:
                imageTip_green.SetActive(true);
                imageTip_red.SetActive(false);
                break;
            case TipManager.TipType.red:
                imageTip_green.SetActive(false);
                imageTip_red.SetActive(true);
                break;
            // The none type and any other value hide both markers.
            default:
                imageTip_green.SetActive(false);
                imageTip_red.SetActive(false);
                break;
        }
    }
}
