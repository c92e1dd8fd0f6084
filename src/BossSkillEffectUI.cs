/*
 * Shows a boss skill's name and closes itself when CloseBossSkillEffectUI fires, for example when
 * BreakShieldUI is disabled or closed. Setup has to run first, because it registers the close
 * listener and stores the callback that UIManager receives on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossSkillEffectUI : ZalvanoUIBase
{
    /// <summary>
    /// Compared by BattleBoss_Rita01 with the int a skill start sends (its button index).
    /// </summary>
    public enum DAMAGE_SKILL
    {
        PHANTOM_COUNTER = 1,
        DEFENSE = 3,
        DEFENSE_BREAK = 0,
    }

    public Text textSkillName;
    UIManager.CloseComplete onEffectFinsih;
    
    public void Setup(string skillName, UIManager.CloseComplete p_onEffectFinsih = null)
    {
        textSkillName.text = skillName;
        onEffectFinsih = p_onEffectFinsih;
        EventManager.instance.RegisterEvent(EventManager.EventID.CloseBossSkillEffectUI, OnCloseUI);
    }
    
    public void OnCloseUI(params object[] args)
    {
        // The listener is removed before closing, so a later close event cannot close this object
        // a second time.
        EventManager.instance.UnRegisterEvent(EventManager.EventID.CloseBossSkillEffectUI, OnCloseUI);
        UIManager.instance.CloseUI(gameObject, onEffectFinsih , UIManager.TransferEffect.ANIMATION);
    }

    public void Show(string skillName)
    {
        // Moving it to first sibling draws it beneath the other UI elements under the same parent.
        transform.SetAsFirstSibling();
        textSkillName.text = skillName;
        uiGameObject.SetActive(true);
    }

    public void Hide()
    {
        uiGameObject.SetActive(false);
    }
}
