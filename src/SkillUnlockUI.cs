/*
 * Unlock popup for a character skill, a skill rune or a partner skill. Each Setup overload fills
 * the title, name, description and sound, then SetInfoData adds the popup to UIManager's shared
 * unlockUiList, hides it and loads its icon. Once the icon is loaded, ApplyUI polls until this
 * popup heads the list, then shows it with the show animation and sound, so several unlocks appear
 * one at a time in Setup order. Confirm removes the head of the list and closes, and closing may
 * start the skill button or rune tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MovementEffects;

public class SkillUnlockUI : ZalvanoUIBase {

    private const string SKILL_ICON_PATH = "SkillUnlockIcon/";
    private const string RUNE_ICON_PATH = "RuneIcon/rune_";
    private const string PARTNER_ICON_PATH = "PartnerSkillIcon/";

    [SerializeField] private Text m_title;
    [SerializeField] private Text m_name;
    [SerializeField] private Text m_desc;
    [SerializeField] private Image currentIcon;

    public Animator animator;
    /// <summary>
    /// The state hash is computed once, so Play does not hash the name on every call.
    /// </summary>
    private readonly static int HASH_SHOW = Animator.StringToHash("show");

    private const string SOUNDFX_PLAYER_SKILL_UNLOCK = "skill_chain";
    private const string SOUNDFX_PARTNER_SKILL_UNLOCK = "lvup_general";

    /// <summary>
    /// Chosen by Setup and played by ApplyUI when the popup appears.
    /// </summary>
    private string playSoundName = string.Empty;

    /// <summary>
    /// Set only by the skill and rune overloads. When it is true, closing starts the first
    /// unfinished one of the skill button and rune tutorials.
    /// </summary>
    private bool hasTutorial = false;
    private enum UnlockKey
    {
        UNLOCK_CHARACTER_SKILL,
        UNLOCK_CHARACTER_RUNE,
        UNLOCK_PARTNER_SKILL
    }

    /// <summary>
    /// Makes confirm run once, so a repeated click cannot remove a second popup from the head of
    /// the list.
    /// </summary>
    private bool isClick = false;

    void Start() {
    }

    public void Setup(SkillData p_skillData) {
        m_title.text = LocalizationManager.instance.GetString(UnlockKey.UNLOCK_CHARACTER_SKILL.ToString());
        m_name.text = p_skillData.skillname;
        m_desc.text = p_skillData.skill_des.Replace("\n", string.Empty);
        playSoundName = SOUNDFX_PLAYER_SKILL_UNLOCK;
        SetInfoData(UnlockKey.UNLOCK_CHARACTER_SKILL, p_skillData.skill_icon);

        // 初始技能
        if (p_skillData.id == 1)
        {
            hasTutorial = true;
        }
    }

    public void Setup(SkillData p_skillData, RuneType p_type) {
        // The localized title is a format string whose {0} receives the skill name.
        m_title.text = string.Format(LocalizationManager.instance.GetString(UnlockKey.UNLOCK_CHARACTER_RUNE.ToString()), p_skillData.skillname);
        m_name.text = p_skillData.rune_name;
        m_desc.text = p_skillData.rune_des;
        playSoundName = SOUNDFX_PLAYER_SKILL_UNLOCK;
        SetInfoData(UnlockKey.UNLOCK_CHARACTER_RUNE, p_type.ToString());

        if (p_skillData.rune_type != RuneType.none)
        {
            hasTutorial = true;
        }
        // Stores 0 under the rune tip key built from this skill's id, then forces the rune tip
        // open.
        PlayerPrefs.SetInt(string.Format(TipManager.instance.KEY_TIP_RUNE_NEW, p_skillData.id), 0);
        TipManager.instance.ForceOpenRuneTip();
    }

    public void Setup(PartnerData p_partnerData, bool isFirstSumon = true) {
        string iconName = string.Empty;
        // Only the partner overload sets the name font size.
        m_name.fontSize = 42;
        m_title.text = LocalizationManager.instance.GetString(UnlockKey.UNLOCK_PARTNER_SKILL.ToString());
        // The first summon shows skill 1 and any later one shows skill 2.
        if (isFirstSumon) {
            m_name.text = p_partnerData.skill1name;
            m_desc.text = p_partnerData.skill1des;
            iconName = p_partnerData.skill1icon;
        }
        else {
            m_name.text = p_partnerData.skill2name;
            m_desc.text = p_partnerData.skill2des;
            iconName = p_partnerData.skill2icon;
        }
        playSoundName = SOUNDFX_PARTNER_SKILL_UNLOCK;
        SetInfoData(UnlockKey.UNLOCK_PARTNER_SKILL, iconName);
    }

    private void SetInfoData(UnlockKey p_type, string p_iconName) {
        // The popup joins the queue before the icon loads, so display order follows the Setup
        // calls and not the order in which loads finish.
        UIManager.instance.unlockUiList.Add(this);
        // Stays hidden until ApplyUI finds it at the head of the list.
        gameObject.SetActive(false);
        string iconPath = string.Empty;
        // Each kind has its own resource folder and icon size. For a rune, the RuneType name
        // follows the RuneIcon/rune_ prefix.
        switch (p_type) {
            case UnlockKey.UNLOCK_CHARACTER_SKILL:
                iconPath = SKILL_ICON_PATH;
                currentIcon.rectTransform.sizeDelta = new Vector2(125, 128);
                break;
            case UnlockKey.UNLOCK_CHARACTER_RUNE:
                currentIcon.rectTransform.sizeDelta = new Vector2(120, 120);
                iconPath = RUNE_ICON_PATH;
                break;
            case UnlockKey.UNLOCK_PARTNER_SKILL:
                currentIcon.rectTransform.sizeDelta = new Vector2(90, 90);
                iconPath = PARTNER_ICON_PATH;
                break;
        }
        this.LoadGameObject<Transform>(iconPath + p_iconName, (icon) => {
            if (null != icon) {
                currentIcon.gameObject.SetActive(true);
                currentIcon.sprite = icon.GetComponent<Image>().sprite;
                // Only the sprite is used, so the loaded object itself is hidden.
                icon.gameObject.SetActive(false);

                MovementEffects.Timing.RunCoroutine(ApplyUI());
            }
            else {
                Debug.LogError("Can't load icon from:" + iconPath + p_iconName);
                // On a failed load the popup leaves the queue and closes, so popups queued
                // after it can still show.
                UIManager.instance.unlockUiList.Remove(this);
                OnClickCloseBtn();
            }
        });
    }
    public void AnimPlay()
    {
        animator.Play(HASH_SHOW);
    }
    public void OnClickConfirmBtn() {
        if (isClick) {
            return;
        }
        isClick = true;
        // Removes index 0 instead of this popup, relying on ApplyUI having shown the popup only
        // once it was at the head.
        UIManager.instance.unlockUiList.RemoveAt(0);
        // Confirming closes with a fade.
        transferEffect = UIManager.TransferEffect.FADE;
        OnClickCloseBtn();
    }

    IEnumerator<float> ApplyUI() {
        // Checks every half second, so a waiting popup appears within 0.5 s of the one ahead of it
        // being confirmed.
        while (UIManager.instance.unlockUiList[0] != this) {
            yield return Timing.WaitForSeconds(0.5f);
        }
        gameObject.SetActive(true);
        animator.Play(HASH_SHOW);
        SoundManager.instance.PlaySound(playSoundName);
    }

    public override void OnClickCloseBtn() {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        if (hasTutorial) {
            // Only one tutorial starts per close: the skill button tutorial first, and the rune
            // tutorial only after that one is complete.
            if( !TutorialManager.instance.IsCompleteTutorial( TutorialManager.TUTORIAL_STATE.SKILL_BTN ) ) {
                MovementEffects.Timing.RunCoroutine( TutorialManager.instance.StartTutorial( TutorialManager.TUTORIAL_STATE.SKILL_BTN ) );
            }
            else if( !TutorialManager.instance.IsCompleteTutorial( TutorialManager.TUTORIAL_STATE.SKILL_RUNE ) ) {
                MovementEffects.Timing.RunCoroutine( TutorialManager.instance.StartTutorial( TutorialManager.TUTORIAL_STATE.SKILL_RUNE ) );
            }
        }

        base.OnClickCloseBtn();
    }
}
