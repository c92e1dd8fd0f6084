using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour
{
    private GameObject uiCharacter;
    private GameObject uiSkillEnhance;
    private GameObject uiEquip;
    private GameObject uiStory;
    private GameObject uiShop;
    private GameObject uiSetting;
    private GameObject uiPartner;

    // Use this for initialization
    void Start()
    {
        Debug.Log("!$! MenuUI Start ================================================================\t\t\t");
    }

    /// <summary>
    /// Closes every tracked sub-screen with a fade; the references themselves are not cleared here.
    /// </summary>
    void CloseAllSubMenuUI()
    {
        Debug.Log("!$! MenuUI CloseAllSubMenuUI =======================");
        UIManager.instance.CloseUI(uiCharacter, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiSkillEnhance, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiEquip, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiStory, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiShop, null, UIManager.TransferEffect.FADE);
        UIManager.instance.CloseUI(uiSetting, null, UIManager.TransferEffect.FADE);
        if (uiPartner != null) uiPartner.GetComponent<PartnerUI>().Close();
        UIManager.instance.CloseUI(uiPartner, null, UIManager.TransferEffect.FADE);
    }

    /// <summary>
    /// Toggles the skill enhance screen: opens it when none is tracked, otherwise closes the
    /// current UI and forgets it.
    /// </summary>
    public void OnClickCharacter()
    {
        Debug.Log("!$! MenuUI OnClickCharacter =====================");
        // 先關再開
        if (uiSkillEnhance == null)
        {
            // Other sub-screens are closed first so only one is open at a time.
            CloseAllSubMenuUI();
            // 開啟UI
            UIManager.instance.OpenUI<Transform>("UI/ui_skill_enhance", ui =>
            {
                // The reference is set only when the load callback runs, so a second tap before
                // then opens another copy.
                uiSkillEnhance = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSkillEnhance = null;
        }
    }

    /// <summary>
    /// Shares uiSkillEnhance with OnClickCharacter, so either button closes the screen the other
    /// opened.
    /// </summary>
    public void OnClickSkill()
    {
        if (uiSkillEnhance == null)
        {
            CloseAllSubMenuUI();
        }
        else
        {
            // CloseCurrentUI closes whatever UI is current, which is assumed to be the tracked
            // sub-screen.
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSkillEnhance = null;
        }
    }

    public void OnClickEquip()
    {
        // 先關再開
        if (uiEquip == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<EquipUI>("UI/ui_equip", ui =>
            {
                uiEquip = ui.gameObject;
                ui.Open();
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiEquip = null;
        }
    }

    public void OnClickStory()
    {
        // 先關再開
        if (uiStory == null)
        {
            CloseAllSubMenuUI();
            // The story screen reference is recorded in the callback so the next tap closes it
            // instead.
            UIManager.instance.OpenUI<SelectStoryMenuUI>("UI/ui_menu_select_story", comp =>
            {
                uiStory = comp.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiStory = null;
        }
    }

    public void OnClickShop()
    {
        Debug.Log("!$! MenuUI OnClickShop =========================");
        // 先關再開
        if (uiShop == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<Transform>("UI/ui_shop", ui =>
            {
                uiShop = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiShop = null;
        }
    }

    public void OnClickSetting()
    {
        // 先關再開
        if (uiSetting == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<Transform>("UI/ui_settings", ui =>
            {
                uiSetting = ui.gameObject;
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
            uiSetting = null;
        }
    }

    public void OnClickPartner()
    {
        // 先關再開
        if (uiPartner == null)
        {
            CloseAllSubMenuUI();
            UIManager.instance.OpenUI<PartnerUI>("UI/ui_partner", ui =>
            {
                uiPartner = ui.gameObject;
                ui.Open();
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            CloseAllSubMenuUI();
            uiPartner = null;
        }
    }

    public void OnClickBag()
    {
        CloseAllSubMenuUI();
        UIManager.instance.OpenUI<BagUI>("UI/ui_bag", null, UIManager.TransferEffect.FADE, false);
    }

    public void OnClickOfflineReward()
    {
        UIManager.instance.OpenUI<OfflineRewardUI>("UI/ui_offline_reward", null, UIManager.TransferEffect.FADE, false);
    }

    /// <summary>
    /// Reopens the list of found realms; with none found there is nothing to show.
    /// </summary>
    public void OnClickRealm()
    {
        if (SeniaPlayerData.instance.ListRealmRemainTime.Count == 0)
            return;
        CloseAllSubMenuUI();
        EventManager.instance.SendEvent(EventManager.EventID.RealmUIOpen, (int)RealmUI.AnimatorState.DEFAULT);
    }
}
