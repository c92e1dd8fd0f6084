/*
 * Shows one reward slot as either an item icon or a weapon icon, and reports presses on it to a
 * callback with the reward's name and description. Each Setup overload records the type and data,
 * then loads the icon prefab asynchronously. When the load finishes, the icon is parented under
 * this object and only then is the click callback stored, so presses before that do nothing.
 * ClearImageObj destroys the icon and drops the callback. Press and release are paired through
 * isDown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealmItemIcon : MonoBehaviour {
    /// <summary>
    /// On press it is called with active true and the reward texts; on release with false and empty
    /// strings.
    /// </summary>
    public delegate void OnClickCallback(bool active, string name, string desc, int idx);
    public int idx;
    private GameObject imageIcon;
    private bool isItemType;
    private ItemData itemData;
    private WeaponData weaponData;
    private OnClickCallback m_cb;
    private const string UI_WEAPONICON_S = "WeaponIcon_S/ui_weaponicon_S2";
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";
    private bool isDown;

    public GameObject ImageIcon { get { return imageIcon; } }

    public void Setup(ItemData p_itemData, OnClickCallback p_cb) {
        gameObject.SetActive(true);
        this.isItemType = true;
        this.itemData = p_itemData;
        ResourceManager.instance.LoadGameObject<ItemIconUI>(UI_ITEMICON, delegate (ItemIconUI icon)
        {
            // If this component was destroyed before the load finished, the callback is dropped
            // and the loaded icon is left unparented.
            if (SeniaUtility.IsNullOrDestroyed(this))
            {
                m_cb = null;
                return;
            }

            if (icon != null && ReferenceEquals(icon, null) == false)
            {
                icon.transform.SetParent(this.transform, false);
                icon.Setup(this.itemData, -1, false, false);
                this.imageIcon = icon.gameObject;
                this.m_cb = p_cb;
            }
        });
    }

    public void Setup(WeaponData p_weaponData, OnClickCallback p_cb) {
        // Unlike the item overload, this one does not activate the game object, so its active
        // state is left to the caller.
        this.isItemType = false;
        this.weaponData = p_weaponData;
        ResourceManager.instance.LoadGameObject<WeaponIconUI>(UI_WEAPONICON_S, delegate (WeaponIconUI weaponIcon)
        {
            if (SeniaUtility.IsNullOrDestroyed(this))
            {
                m_cb = null;
                return;
            }

            if (weaponIcon != null && ReferenceEquals(weaponIcon, null) == false)
            {
                weaponIcon.transform.SetParent(this.transform, false);
                weaponIcon.Setup(this.weaponData, 0, false, false, true, false);
                this.imageIcon = weaponIcon.gameObject;
                this.m_cb = p_cb;
            }
        });
    }

    public void ClearImageObj() {
        if (null != this.imageIcon) {
            UnityEngine.Object.Destroy(this.imageIcon);
            m_cb = null;
        }
    }

    public void OnBtnPressDown() {
        // A repeated press without a release is ignored, so the callback fires once per press.
        if (isDown)
        {
            return;
        }

        isDown = true;

        if (m_cb != null) {
            if (isItemType) {
                m_cb(true, this.itemData.name, this.itemData.des, idx);
            }
            else {
                // Weapons get a shared localized message as their description instead of
                // per-weapon text.
                m_cb(true, this.weaponData.name, LocalizationManager.instance.GetString("COMMON_MSG_WEAPON", false), idx);
            }
        }
    }

    public void OnBtnPressUp() {
        // isDown is reset even when no callback is set, so the next press is accepted.
        isDown = false;

        if (m_cb != null) {
            m_cb(false, string.Empty, string.Empty, idx);
        }
    }
}
