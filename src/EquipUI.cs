/*
 * Drives the equipment-set screen, which has five weapon slots per set, buttons to pick a set, and
 * a background that can be dragged or arrow-stepped to the neighbouring set. SetupEquipData is the
 * single refresh path: it loads the weapon tables on first use, fills one slot per frame, and
 * totals attack. Each set change, whether from a button, an arrow or a drag past a threshold,
 * first tweens scrollBg sideways by 740 units. Its completion then runs OnStartSetEquip, which
 * moves CurrentEquipListIndex, refreshes and snaps the background back. The isPlay flag blocks new
 * transitions until that snap-back clears it.
 */
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipUI : MonoBehaviour
{
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";
    /// <summary>
    /// Hashed once so Close can pass the state hash to Animator.Play.
    /// </summary>
    private static readonly int HASH_CLOSE = Animator.StringToHash("close");
    public List<EquipItemUI> listEquipItemUI = new List<EquipItemUI>();
    public Animator animator;
    public Button[] listButtonSet;
    public Text textTotalAtk;
    public Transform imageElement;
    private Dictionary<int, WeaponData> weaponTable;
    private Dictionary<int, WeaponStatData> weaponStatTable;
    private GameObject tmpElementIcon;
    public RectTransform scrollBg;
    public RectTransform rectArrowL;
    public RectTransform rectArrowR;
    public ScrollRect scrollRect;
    public GameObject scrollItemInfo;
    /// <summary>
    /// Set while a set-change tween is in flight and cleared only by OnStartSetEquip, so clicks,
    /// arrows and drags are ignored until the background has snapped back.
    /// </summary>
    private bool isPlay;
    /// <summary>
    /// Thresholds on scrollBg's world x position beyond which OnScrollChange treats a drag as a
    /// request for the neighbouring set.
    /// </summary>
    private float moveValueMax = 0.08f;
    private float moveValueMin = -0.08f;

    private void OnEnable()
    {
        // Every handler registered here is unregistered in OnDisable with the same delegate, so
        // the two lists must be kept in step.
        EventManager.instance.RegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);
        EventManager.instance.RegisterEvent(EventManager.EventID.EnhanceWeapon, OnEnhanceWeapon);
        EventManager.instance.RegisterEvent(EventManager.EventID.EvoWeapon, OnEvoWeapon);
        EventManager.instance.RegisterEvent(EventManager.EventID.EquipUiDragingStop, OnDragingStop);
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateSp, UpdateEquipTipState);
        int i = 0;
        for (int length = this.listButtonSet.Length; i < length; i++)
        {
            Button button = this.listButtonSet[i];
            // Labels the set buttons 1..N from their array order, so listButtonSet order defines
            // the set numbering.
            button.gameObject.GetComponentsInChildren<Text>(true)[0].text = (i + 1).ToString();
        }
        Timing.RunCoroutine(SetupEquipData());
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.ChangeWeapon, OnEventChangeWeapon);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.EnhanceWeapon, OnEnhanceWeapon);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.EvoWeapon, OnEvoWeapon);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.EquipUiDragingStop, OnDragingStop);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateSp, UpdateEquipTipState);
    }

    /// <summary>
    /// Coroutine that redraws the whole screen from the current character's data; it is restarted
    /// by enable, every weapon event and every set change, so it must tolerate overlapping runs.
    /// </summary>
    private IEnumerator<float> SetupEquipData()
    {
        TipManager.instance.CheckWeaponTipState();
        EventManager.instance.SendEvent(EventManager.EventID.UpdateCharacterData, new object[0]);
        // Tables are loaded lazily and cached in fields, so only the first run waits on
        // TableManager.
        if (this.weaponTable == null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponTable>("weapon")));
            this.weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        }
        if (this.weaponStatTable == null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponStatTable>("weapon_stat")));
            this.weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;
        }
        SeniaCharacterData characterData = SeniaPlayerData.instance.GetCurrentCharacterData();
        int num = this.listButtonSet.Length;
        for (int i = 0; i < num; i++)
        {
            this.listButtonSet[i].interactable = true;
        }
        // The button of the active set is disabled so it cannot be reselected.
        this.listButtonSet[characterData.CurrentEquipListIndex].interactable = false;
        List<SeniaEquipData> equipDataList = characterData.GetEquipDataList();
        // Counts owned equipment not placed in this set: total owned minus non-empty slots. For
        // example, 7 owned with 3 slots filled leaves 4, and any spare weapon turns empty slots
        // red.
        int num2 = SeniaPlayerData.instance.ListEquipData.Count;
        for (int i = 0; i < equipDataList.Count; i++)
        {
            if (equipDataList[i].id != 0)
            {
                num2--;
            }
        }
        // The previous element icon is destroyed before a new one loads, so repeated refreshes
        // don't stack icons under imageElement.
        UnityEngine.Object.Destroy(this.tmpElementIcon);
        if (equipDataList[0].id != 0)
        {
            // The element icon follows the weapon in slot 0 only; an empty first slot shows the
            // "none" icon.
            ResourceManager.instance.LoadGameObject<Transform>("ElementIcon/" + this.weaponTable[equipDataList[0].id].element, delegate(Transform icon)
            {
                icon.SetParent(this.imageElement, false);
                this.tmpElementIcon = icon.gameObject;
                this.tmpElementIcon.layer = this.imageElement.gameObject.layer;
            }, null);
        }
        else
        {
            ResourceManager.instance.LoadGameObject<Transform>("ElementIcon/none", delegate(Transform icon)
            {
                icon.SetParent(this.imageElement, false);
                this.tmpElementIcon = icon.gameObject;
                this.tmpElementIcon.layer = this.imageElement.gameObject.layer;
            }, null);
        }
        // From here on, one slot is filled per frame, and the loop stops early if the screen was
        // deactivated meanwhile.
        yield return Timing.WaitForOneFrame;
        int num3 = 0;
        int index = 0;
        // Assumes exactly five slots: equipDataList and listEquipItemUI must each hold at least
        // five entries.
        while (index < 5)
        {
            if (!base.gameObject.activeSelf)
            {
                yield break;
            }
            TipManager.TipType tipType = TipManager.TipType.none;
            SeniaEquipData equipData = equipDataList[index];
            int id = equipData.id;
            if (id != 0)
            {
                WeaponData weaponData = this.weaponTable[id];
                int num5 = equipData.level;
                // Slot attack is (level stat atk + weapon bonusAtk) * atkMod, truncated to int;
                // for example, (100 + 20) * 1.5 gives 180.
                int num6 = (int)((this.weaponStatTable[num5].atk + weaponData.bonusAtk) * weaponData.atkMod);
                // A green tip marks a weapon below max level whose experience plus the player's SP
                // reaches the SP cost in the stat row for its current level.
                if (equipData.level < weaponData.maxlevel)
                {
                    WeaponStatData stat = this.weaponStatTable[num5];
                    if ((long)SeniaPlayerData.instance.SP + equipData.exp >= stat.sp)
                    {
                        tipType = TipManager.TipType.green;
                    }
                }
                this.listEquipItemUI[index].Setup(index, tipType, weaponData, num5, num6);
                num3 += num6;
            }
            else
            {
                if (num2 > 0)
                {
                    tipType = TipManager.TipType.red;
                }
                this.listEquipItemUI[index].Setup(index, tipType, null, 0, 0);
            }
            yield return Timing.WaitForOneFrame;
            index++;
        }
        // The total is written only after all five slots are done, so an early break leaves the
        // previous total shown.
        this.textTotalAtk.text = num3.ToString();
        // Signals the tutorial that the screen has finished building.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    private void OnEventChangeWeapon(params object[] args)
    {
        // Changing a weapon also records the weapon level-up tutorial step before refreshing.
        TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.WEAPON_LV_UP);
        Timing.RunCoroutine(SetupEquipData());
    }

    private void OnEnhanceWeapon(params object[] args)
    {
        Timing.RunCoroutine(SetupEquipData());
    }

    private void OnEvoWeapon(params object[] args)
    {
        Timing.RunCoroutine(SetupEquipData());
    }

    /// <summary>
    /// Button handler that jumps straight to set `index`. It is ignored during a tutorial or an
    /// ongoing transition, and otherwise slides the background toward the target and passes the
    /// signed offset on.
    /// </summary>
    public void OnClickSetBtn(int index)
    {
        GGManager.Log("OnClickSetBtn:" + index);
        if (TutorialManager.instance.IsDoingTutorial())
        {
            return;
        }
        if (isPlay)
        {
            return;
        }
        isPlay = true;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        int currentEquipListIndex = SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipListIndex;
        scrollItemInfo.SetActive(false);
        if (index > currentEquipListIndex)
        {
            // Target to the right slides left (-1). The third argument is the offset
            // OnStartSetEquip adds to the current index; for example, current 1 and target 3 give
            // +2, so the index becomes 3.
            TweenScrollLoop(index - currentEquipListIndex, -1, index - currentEquipListIndex);
        }
        else
        {
            TweenScrollLoop(currentEquipListIndex - index, 1, index - currentEquipListIndex);
        }
    }

    private void TweenScrollLoop(int time, int value, int nextIdx)
    {
        // Only the direction of `value` matters here: the background always moves one width of
        // 740, whatever the distance in sets.
        LeanTween.moveX(scrollBg, (float)(value * 740), 0.3f).setOnComplete(() =>
        {
            scrollItemInfo.SetActive(true);
            Timing.RunCoroutine(OnStartSetEquip(nextIdx));
        });
    }

    /// <summary>
    /// Applies a new active set: re-enables all set buttons except the chosen one, skipping that
    /// while a tutorial runs, stores the index on the character, and redraws.
    /// </summary>
    private void UpdateSetState(int index)
    {
        if (!TutorialManager.instance.IsDoingTutorial())
        {
            int i = 0;
            int length = this.listButtonSet.Length;
            while (i < length)
            {
                this.listButtonSet[i].interactable = true;
                i++;
            }
            this.listButtonSet[index].interactable = false;
        }
        SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipListIndex = index;
        Timing.RunCoroutine(SetupEquipData());
    }

    /// <summary>
    /// Arrow handler: index -1 or below steps to the previous set by sliding right; anything else
    /// steps to the next by sliding left.
    /// </summary>
    public void OnClickArrowBtn(int index)
    {
        if (isPlay == true)
        {
            return;
        }
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        if (index <= -1)
        {
            isPlay = true;
            LeanTween.moveX(scrollBg, 740f, 0.3f).setOnComplete(() =>
            {
                Timing.RunCoroutine(OnStartSetEquip(-1));
            });
        }
        else
        {
            isPlay = true;
            LeanTween.moveX(scrollBg, -740f, 0.3f).setOnComplete(() =>
            {
                Timing.RunCoroutine(OnStartSetEquip(1));
            });
        }
    }

    public void OnClickEquipSlotBtn(int index)
    {
        Debug.Log("OnClickEquipSlotBtn: index=" + index);
        SeniaCharacterData currentCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
        // An id of 0 in the set's equip list means an empty slot. Empty slots open the weapon
        // picker, or a notice when nothing is owned; filled slots open the weapon detail UI.
        if (currentCharacterData.CurrentEquipList[index] == 0L)
        {
            if (SeniaPlayerData.instance.ListEquipData.Count == 0)
            {
                UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
                {
                    ui.Setup(LocalizationManager.instance.GetString("EQUIPUI_NO_WEAPON", true), null, null, null);
                }, UIManager.TransferEffect.FADE, false);
            }
            else
            {
                UIManager.instance.OpenUI<WeaponChangeUI>("UI/ui_weaponchange", delegate (WeaponChangeUI ui)
                {
                    SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
                    ui.Setup(index);
                }, UIManager.TransferEffect.FADE, false);
            }
        }
        else
        {
            UIManager.instance.OpenUI<WeaponUI>("UI/ui_weapon", delegate (WeaponUI ui)
            {
                SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
                ui.Setup(index);
            }, UIManager.TransferEffect.FADE, false);
        }
    }

    public void Open()
    {
        base.gameObject.SetActive(true);
        // The arrows start 6 units outward and ping-pong to 0 indefinitely, with the right arrow
        // 0.1 s behind the left; Close cancels these loops.
        this.rectArrowL.gameObject.transform.localPosition = new Vector3(6f, 0f, 0f);
        this.rectArrowR.gameObject.transform.localPosition = new Vector3(-6f, 0f, 0f);
        LeanTween.moveX(rectArrowL, 0f, 0.8f).setLoopPingPong();
        LeanTween.moveX(rectArrowR, 0f, 0.8f).setLoopPingPong().delay = 0.1f;
    }

    public void Close()
    {
        if (!base.gameObject.activeSelf)
        {
            return;
        }
        // Close only starts the close animation; the object stays active until OnAnimClose runs.
        this.animator.Play(HASH_CLOSE);
        LeanTween.cancel(rectArrowL.gameObject);
        LeanTween.cancel(rectArrowR.gameObject);
    }

    public void OnAnimClose()
    {
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called while the background is being dragged. Once its world x passes ±0.08, it commits to a
    /// set change: dragging right goes to the previous set, dragging left to the next.
    /// </summary>
    public void OnScrollChange()
    {
        if (TutorialManager.instance.IsDoingTutorial())
        {
            return;
        }
        if (isPlay == true)
        {
            return;
        }
        Vector3 position = this.scrollBg.position;
        if (position.x >= moveValueMax)
        {
            isPlay = true;
            LeanTween.moveX(scrollBg, 740f, 0.3f).setOnComplete(() =>
            {
                Timing.RunCoroutine(OnStartSetEquip(-1));
            });
        }
        else if (scrollBg.position.x <= moveValueMin)
        {
            isPlay = true;
            LeanTween.moveX(scrollBg, -740f, 0.3f).setOnComplete(() =>
            {
                Timing.RunCoroutine(OnStartSetEquip(1));
            });
        }
    }

    public void UpdateEquipTipState(params object[] args)
    {
        // With no SP left, green tips are cleared; red tips, which mark empty slots with spare
        // weapons, are kept.
        if ((long)SeniaPlayerData.instance.SP <= 0L)
        {
            int i = 0;
            int count = this.listEquipItemUI.Count;
            while (i < count)
            {
                if (this.listEquipItemUI[i].currentTipType != TipManager.TipType.red)
                {
                    this.listEquipItemUI[i].UpdateTip(TipManager.TipType.none);
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Runs after a slide tween completes. It applies the offset with wraparound over sets 0..4
    /// (for example, 4 + 1 becomes 0 and 0 - 1 becomes 4), then snaps scrollBg back to centre and
    /// releases isPlay. An offset of 0 only does the reset.
    /// </summary>
    private IEnumerator<float> OnStartSetEquip(int p_add)
    {
        if (p_add != 0)
        {
            int nextIdx = SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipListIndex + p_add;
            if (nextIdx > 4)
            {
                nextIdx = 0;
            }
            else if (nextIdx < 0)
            {
                nextIdx = 4;
            }
            UpdateSetState(nextIdx);
        }
        yield return Timing.WaitForSeconds(0.1f);
        // The reset waits 0.1 s after UpdateSetState so the refreshed set is shown before the
        // background jumps back.
        this.scrollBg.localPosition = new Vector3(0, 0, 0);
        isPlay = false;
    }

    private IEnumerator<float> OnStartRevertBgPos(int time, int value, int nextIdx)
    {
        yield return Timing.WaitForSeconds(0.05f);
        this.scrollBg.localPosition = new Vector3(0, 0, 0);
        TweenScrollLoop(time, value, nextIdx);
    }

    /// <summary>
    /// On drag release without a committed transition, the background eases back to centre over 0.1
    /// s.
    /// </summary>
    public void OnDragingStop(params object[] args)
    {
        if (isPlay)
        {
            return;
        }
        LeanTween.moveX(scrollBg, 0, 0.1f);
    }

}
