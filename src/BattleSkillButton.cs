/*
 * Drives one battle skill button: a lock by character level, interactability by TP cost, a
 * cooldown countdown and a highlight flash. SetSkillData stores the skill and resolves its unlock
 * level through SetFirstSkillData. SetTpCount, SetInteractable and EnableSkillChain then decide
 * whether the button is interactable, and they leave it alone while the cooldown runs.
 * EnableCooldown starts StartColddown, which counts waitTime down each frame and updates the mask
 * and text; SubCooldownTime can shorten it. SetHighlight changes interactability and, when
 * enabling, flashes the highlight image through StartFadeAlpha and OnTweenValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MovementEffects;
using System;

public class BattleSkillButton : MonoBehaviour {

    public Button button;
    public Image imageColddownMask;
    public Image imageHighlight;
    public Text textCoolDown;
    /// <summary>
    /// True only while StartColddown runs; SetTpCount and SetInteractable skip their changes during
    /// that time.
    /// </summary>
    public bool isCooldown = false;
    public GameObject goLock;
    public Text textUnlockLv;

    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    private const string MENUUI_SKILL_UNLOCKLV = "MENUUI_SKILL_UNLOCKLV";

    private bool isFadingHighlight = false;
    /// <summary>
    /// Looked up once and cached, so later calls with another skill id keep the first result.
    /// </summary>
    private SkillData firstSkillData;
    private SkillData skillData;
    private int tpCount = 0;
    /// <summary>
    /// While a skill chain is on, the button stays highlighted with the cooldown mask hidden,
    /// whatever its TP or cooldown.
    /// </summary>
    private bool isSkillChain = false;
    private float waitTime = 0.0f;
    private CoroutineHandle coroutineHandleColddown;
    private Color tmpHighlightColor = Color.white;

    private void OnDestroy() {
        Timing.KillCoroutines(coroutineHandleColddown);
    }

    public void SetFirstSkillData(int skillid) {
        // Picks the entry with rune_type none for the current character and skill id; such an
        // entry must exist, since its unlocklv is read right after.
        if (firstSkillData == null) {
            SkillTable table = TableManager.instance.GetLoadedTable<SkillTable>("skill");
            List<SkillData> dataList = table.GetSkillDataList(SeniaPlayerData.instance.CurrentCharacterID, skillid);
            firstSkillData = dataList.Find(x => x.rune_type == RuneType.none);
        }

        // 檢查是否為可使用
        if (SeniaPlayerData.instance.GetCurrentCharacterData().Level < firstSkillData.unlocklv) {
            // The localized text takes the unlock level as its format argument.
            textUnlockLv.text = string.Format(LocalizationManager.instance.GetString(MENUUI_SKILL_UNLOCKLV, false), firstSkillData.unlocklv);
            goLock.SetActive(true);
        }
        else {
            goLock.SetActive(false);
        }
    }

    public void SetSkillData(SkillData data) {
        this.skillData = data;
        SetFirstSkillData(skillData.skillid);
    }

    public void SetInteractable(bool enable) {
        // Does nothing until SetSkillData has run.
        if (skillData == null) return;
        if (!isCooldown) {
            if (enable) {
                // Passes highlight false, so enabling here changes interactability without the
                // flash.
                if (tpCount >= skillData.cost) {
                    SetHighlight(true, false);
                }
                else {
                    SetHighlight(false, true);
                }
            }
            else {
                SetHighlight(false, true);
            }
        }
    }

    public void SetTpCount(int count) {
        if (skillData == null) return;
        this.tpCount = count;
        // During a chain, TP changes do not change the button.
        if (!isCooldown && !isSkillChain) {
            if (tpCount >= skillData.cost) {
                SetHighlight(true, true);
            }
            else {
                SetHighlight(false, true);
            }
        }
    }

    public void EnableSkillChain(bool enable) {
        this.isSkillChain = enable;
        if (isSkillChain) {
            this.imageColddownMask.gameObject.SetActive(false);
            SetHighlight(true, true);
        }
        else {
            // Leaving a chain while the cooldown still runs restores the mask and disables the
            // button; otherwise the state is left as it is.
            if (isCooldown) {
                this.imageColddownMask.gameObject.SetActive(true);
                SetHighlight(false, true);
            }
        }
    }
    
    public void EnableCooldown() {
        this.coroutineHandleColddown = Timing.RunCoroutine(StartColddown());
    }

    public void SubCooldownTime(float sec) {
        // The countdown reads waitTime every frame, so cutting it to zero or below ends the
        // cooldown on the next pass.
        this.waitTime -= sec;
    }

    IEnumerator<float> StartColddown() {
        this.isCooldown = true;
        imageColddownMask.gameObject.SetActive(true);
        textCoolDown.gameObject.SetActive(true);
        SetHighlight(false, true);
        this.imageColddownMask.fillAmount = 1.0f;
        // Restarts from battleCd on each call, so a new cooldown always begins full.
        waitTime = skillData.battleCd;
        while (waitTime > 0f) {
            if (!isSkillChain)
                this.imageColddownMask.fillAmount = waitTime / skillData.battleCd;

            // At or above 1 second the time is rounded to a whole number (3.6 shows "4"); from 0.1
            // it shows one decimal (0.46 shows "0.5"); below that it shows "0.0".
            if (waitTime >= 1f) {
                this.textCoolDown.text = ((int)(waitTime + 0.5f)).ToString();
            }
            else if (waitTime >= 0.1f) {
                this.textCoolDown.text = Math.Round(waitTime, 1).ToString();
            }
            else {
                this.textCoolDown.text = "0.0";
            }

            waitTime -= Time.deltaTime;
            yield return Timing.WaitForOneFrame;
        }
        this.isCooldown = false;
        imageColddownMask.gameObject.SetActive(false);
        textCoolDown.gameObject.SetActive(false);
        // When the cooldown ends, the button becomes enabled if a chain is on or the TP covers the
        // cost.
        if (isSkillChain || tpCount >= skillData.cost) {
            SetHighlight(true, true); 
        }
        else {
            SetHighlight(false, true);
        }
    }

    private void SetHighlight(bool enable, bool highlight = true) {
        // Acts only when interactability really changes, and flashes only when enabling with
        // highlight true.
        if (button.interactable != enable) {
            button.interactable = enable;
            if (enable) {
                if (highlight) {
                    Timing.RunCoroutine(StartFadeAlpha(enable));
                }
            }
        }
    }

    IEnumerator<float> StartFadeAlpha(bool enable) {
        // A flash requested while one runs is dropped. Enabling fades in over 0.13s, holds until
        // 0.17s, then fades out; each wait slightly outlasts its tween.
        if (!isFadingHighlight) {
            isFadingHighlight = true;
            if (enable) {
                LeanTween.value(this.gameObject, OnTweenValue, 0.0f, 1.0f, 0.13f);
                yield return Timing.WaitForSeconds(0.17f);

                LeanTween.value(this.gameObject, OnTweenValue, 1.0f, 0.0f, 0.13f);
                yield return Timing.WaitForSeconds(0.131f);
            }
            else {
                LeanTween.value(this.gameObject, OnTweenValue, imageHighlight.color.a, 0.0f, 0.13f);
                yield return Timing.WaitForSeconds(0.131f);
            }
            isFadingHighlight = false;
        }
    }

    private void OnTweenValue(float value) {
        // Reuses one white color and changes only its alpha.
        tmpHighlightColor.a = value;
        imageHighlight.color = tmpHighlightColor;
    }

    /// <summary>
    /// The index is sent with the click event so listeners know which skill was pressed.
    /// </summary>
    public void OnClickSkillBtn(int index) {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiClickSkillBtn, index);
    }
}
