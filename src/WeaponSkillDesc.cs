/*
 * Shows a weapon skill's name with a shortened description. Pressing sends the full text through
 * ActiveWeaponUIInfoWindow, and releasing hides it again. Setup swaps the background for the
 * no-skill case and clears the texts there, which makes a press do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponSkillDesc : MonoBehaviour
{
    private const int DESC_MAX_LENGTH = 11;
    public Image img_bg;
    public Image img_bgNoneSkill;

    public Text text_skill1Name;
    public Text text_skill1Desc;

    private string descFull;
    private string descCut;
    private bool hasSkill;
    private bool isDown;

    public void Setup(bool p_HasSkill, string skillName = "", string skillDesc = "")
    {
        this.hasSkill = p_HasSkill;

        if (!hasSkill)
        {
            img_bg.enabled = false;
            img_bgNoneSkill.gameObject.SetActive(true);

            text_skill1Name.text = string.Empty;
            text_skill1Desc.text = string.Empty;

            descFull = string.Empty;
            descCut = string.Empty;
        }
        else
        {
            img_bg.enabled = true;
            img_bgNoneSkill.gameObject.SetActive(false);

            descFull = skillDesc;

            // A 15-character description becomes its first 11 characters followed by "...".
            // Backslashes are stripped only from this cut form, and descFull keeps them.
            if (skillDesc.Length > DESC_MAX_LENGTH)
            {
                descCut = string.Format("{0}{1}", skillDesc.Substring(0, DESC_MAX_LENGTH), "...").Replace("\\", string.Empty);
            }
            else
            {
                descCut = descFull;
            }

            text_skill1Name.text = skillName;
            text_skill1Desc.text = descCut;
        }
    }

    public void OnSkillBtnPressDown()
    {
        if (!hasSkill)
            return;

        if (isDown)
            return;

        isDown = true;

        /***** 執行顯示 *****/
        // 現在是分別傳入 text_skill1Name.text & descFull
        EventManager.instance.SendEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, true, text_skill1Name.text, descFull);
    }

    public void OnkillBtnPressUp()
    {
        isDown = false;

        /***** 執行關閉 *****/
        EventManager.instance.SendEvent(EventManager.EventID.ActiveWeaponUIInfoWindow, false);
    }
}
