/*
 * A battle button for the current partner's skill. It listens for the partner-change and
 * partner-attack-end events, rebuilds its portrait and element rune from the partner table when
 * the partner changes, and runs a timed cooldown after each partner attack. A click sends the
 * table's partner data through the BattleClickPartner event, but only while a partner is set.
 * Awake registers both handlers and OnDestroy unregisters them, so the handlers do not outlive the
 * object.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;

public class BtnPartnerSkill : MonoBehaviour {
    public Button button;

    public Image imgCooldownMask;
    public Image m_rune;
    public Sprite[] runeSprites;

    /// <summary>
    /// Cooldown length in seconds, which StartCooldown divides by. With 0 the loop never runs, so
    /// the button is re-enabled at once.
    /// </summary>
    public int m_CD = 60;
    /// <summary>
    /// Row from the partner table, with battleRank taken from the player's own record. When it is
    /// null, clicks do nothing.
    /// </summary>
    PartnerData m_partnerData;
    GameObject m_iconObj;

    void Awake() {
        EventManager.instance.RegisterEvent(EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnStartCooldown);
        // 遊戲開始時
        OnSetCurrentPartner();
    }

    void OnDestroy() {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.SetCurrentPartner, OnSetCurrentPartner);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackEnd, OnStartCooldown);
    }

    void OnSetCurrentPartner(params object[] args) {
        // An ID of 0 is treated as no partner, which removes the portrait and hides the rune.
        if (SeniaPlayerData.instance.CurrentPartnerID == 0) {
            Setup(null);
            return;
        }
        // Find returns null when no record matches, and Setup handles that the same way as ID 0.
        SeniaPartnerData partnerData = SeniaPlayerData.instance.ListPartnerData.Find(x => x.id == SeniaPlayerData.instance.CurrentPartnerID);
        Setup(partnerData);
    }

    void Setup(SeniaPartnerData p_partnerData) {
        if (p_partnerData == null) {
            if (m_iconObj != null) {
                Destroy(m_iconObj);
            }
            m_partnerData = null;
            m_rune.gameObject.SetActive(false);
            return;
        }
        m_rune.gameObject.SetActive(true);
        m_partnerData = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData[p_partnerData.id];
        // The row is an object held by the table's dictionary, so this rank is written into the
        // table entry that other readers of the partner table also get.
        m_partnerData.battleRank = p_partnerData.rank;
        // The element value indexes runeSprites, so the array needs one sprite per element, in
        // enum order.
        m_rune.sprite = runeSprites[(int)m_partnerData.element];
        if (m_iconObj != null) {
            Destroy(m_iconObj);
        }
        // The portrait loads asynchronously. Making it the first sibling draws it behind the other
        // children, such as the cooldown mask, which reuses its sprite.
        ResourceManager.instance.LoadGameObject<Transform>("PartnerIcon/" + m_partnerData.icon, (icon) => {
            icon.SetParent(transform, false);
            icon.SetAsFirstSibling();
            Image iconImg = icon.GetComponent<Image>();
            iconImg.raycastTarget = true;
            // The button's press tints now apply to the portrait.
            transform.GetComponent<Button>().targetGraphic = iconImg;
            m_iconObj = icon.gameObject;
            imgCooldownMask.sprite = iconImg.sprite;
        });
    }

    public void OnClickSkillBtn() {
        if (m_partnerData != null) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleClickPartner, m_partnerData);
        }
    }

    public void OnStartCooldown(params object[] args) {
        MovementEffects.Timing.RunCoroutine(StartCooldown());
    }

    IEnumerator<float> StartCooldown() {
        button.interactable = false;
        // The mask drains from full to empty over m_CD seconds. With m_CD 60 and a 0.02 s frame,
        // each frame removes about 0.00033 of the fill.
        imgCooldownMask.fillAmount = 1;
        float m_time = m_CD;
        while (m_time > 0) {
            imgCooldownMask.fillAmount -= Time.deltaTime / m_CD;
            m_time -= Time.deltaTime;
            yield return Timing.WaitForOneFrame;
        }
        // Snaps to 0 because the summed frame steps can leave a small remainder.
        imgCooldownMask.fillAmount = 0;
        button.interactable = true;
    }

}
