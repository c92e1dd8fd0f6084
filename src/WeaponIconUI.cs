/*
 * Fills a weapon icon from a WeaponData. It loads the picture under iconPos, sets the level and
 * name texts, and switches the star, element and grade objects on or off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A weapon's icon ("WeaponIcon_S/ui_weaponicon_S2"): its picture, grade frame, and optionally its
/// level, name, stars and element.
/// </summary>
public class WeaponIconUI : MonoBehaviour
{
    private const string PATH_ICON = "WeaponIcon/";

    public Transform iconPos;
    public Text textLevel;
    public Text textName;
    public GameObject[] objStar;
    public GameObject[] objGrade;
    public GameObject objElement;
    public GameObject imageMerged;
    public bool isShield;

    public void Setup(WeaponData weaponData, int level = 0, bool showLevel = false, bool showName = false, bool showStar = true, bool showElement = false)
    {
        SeniaUtility.LoadPicture(this, PATH_ICON + weaponData.icon, iconPos);
        textLevel.gameObject.SetActive(showLevel);
        textLevel.text = "Lv." + level;
        textName.gameObject.SetActive(showName);
        textName.text = weaponData.name;
        // Stars show as a count: with star 3, objStar entries 0 to 2 are on and the rest are off.
        for (int i = 0; i < objStar.Length; i++)
        {
            objStar[i].SetActive(showStar && i < weaponData.star);
        }
        // The element mark needs both the flag and an element other than none.
        objElement.SetActive(showElement && weaponData.element != SeniaElement.none);
        // The grade frame is chosen by the star count as well.
        SetWeaponGrade(weaponData.star);
    }

    public void SetWeaponGrade(int grade)
    {
        for (int i = 0; i < objGrade.Length; i++)
        {
            // Only the frame whose index equals grade stays on; a grade at or beyond
            // objGrade.Length turns every frame off.
            objGrade[i].SetActive(i == grade);
        }
    }
}
