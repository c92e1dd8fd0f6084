/*
 * Runs a paid chest draw screen. Each draw picks one weighted entry from a chest table group,
 * credits it plus a fixed extra item, saves, and then has the player hit a chest creature three
 * times per level to reveal the reward's rank. Setup or HideLayout2AnimDone starts
 * OnStartSetupChestData, which ends in ActiveUI and the reward prefab load. The canTouch flag is
 * shared by touch, again and close, so only one of them acts at a time. ChestLevelUP, ActiveReward
 * and HideLayout2AnimDone are not called from inside this class.
 */
using System.Collections.Generic;
using System.Collections;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class ShopChestUI : ZalvanoUIBase
{
    UIManager.CloseComplete closeCb;
    /// <summary>
    /// Hashes are computed once per instance so Play and SetTrigger calls skip the string lookup.
    /// </summary>
    readonly int HASH_IS_HIT = Animator.StringToHash("isHit");
    readonly int HASH_IS_DIE = Animator.StringToHash("isDie");
    readonly int HASH_IS_HIDE = Animator.StringToHash("isHide");
    readonly int HASH_UI_CHEST_LAYOUT1 = Animator.StringToHash("anim_ui_chest_layout1");
    readonly int HASH_UI_CHEST_LAYOUT2 = Animator.StringToHash("anim_ui_chest_layout2");
    readonly int HASH_ANIM_PT_IDLE = Animator.StringToHash("anim_pt_idle");
    readonly int HASH_TRIGGER_IMAGE_LVUP = Animator.StringToHash("triggerImageLvup");

    /// <summary>
    /// Indexed by chestNowRank, so that value must stay within 0 to 4 while these arrays are used.
    /// </summary>
    readonly int[] HASH_CHEST_MOB_SHOW = {
        Animator.StringToHash("anim_chestShop_LV1_show"),
        Animator.StringToHash("anim_chestShop_LV2_show"),
        Animator.StringToHash("anim_chestShop_LV3_show"),
        Animator.StringToHash("anim_chestShop_LV4_show"),
        Animator.StringToHash("anim_chestShop_LV5_show"),
    };
    readonly int[] HASH_CHEST_MOB_LV_UP = {
        Animator.StringToHash("anim_chestShop_LV1_lvup"),
        Animator.StringToHash("anim_chestShop_LV2_lvup"),
        Animator.StringToHash("anim_chestShop_LV3_lvup"),
        Animator.StringToHash("anim_chestShop_LV4_lvup"),
        Animator.StringToHash("anim_chestShop_LV5_lvup"),
    };

    /// <summary>
    /// Number of hits the player must land before the chest either levels up or dies.
    /// </summary>
    const int chestHitCountMax = 3;

    const string UI_BATTLE_PARTNER = "BattlePartner/";

    /// <summary>
    /// Item credited once per draw, in addition to the drawn reward.
    /// </summary>
    const int extraItemId = 200;
    const int extraItemIdAmount = 1;

    /// <summary>
    /// Counts hits toward chestHitCountMax and is reset to zero once the level is resolved or
    /// skipped.
    /// </summary>
    private int chestHitCountNow = 0;
    public int ChestHitCountNow
    {
        get { return chestHitCountNow; }
    }

    private int groupId = 0;
    /// <summary>
    /// Zero-based visible level of the chest. It rises through ChestLevelUP and returns to zero on
    /// a repeat draw.
    /// </summary>
    private int chestNowRank = 0;
    /// <summary>
    /// Gate shared by touch, repeat and close handlers. Each handler returns early while it is
    /// false.
    /// </summary>
    private bool canTouch;
    public bool CanTouch { set { canTouch = value; } }

    private ChestData targetChestData;
    public Animator chestMobAnimator;
    public Animator chest_layout1;
    public Animator chest_layout2;
    public Animator animatorImageLvup;
    public Sprite[] auras;
    public GameObject[] stars;
    public GameObject touch;
    public Image aura1;
    public Image aura2;
    public Image RewardCopyBg_weapon;
    public Text rewardName;
    public Button gharaAgainBtn;
    public SpriteRenderer RewardCopyBg_partner;
    public Transform rewardPos;
    public Button btnSkip;
    public Text extraItemMsg;

    ChestTable chestTable;
    ItemTable itemTable;

    bool isTutorial = false;
    /// <summary>
    /// Set only by a tutorial draw. It keeps the repeat button disabled and starts the rating
    /// tutorial on close.
    /// </summary>
    bool OpenRating = false;

    /// <summary>
    /// Spawned reward prefab. It is destroyed before the next one loads, so at most one exists at a
    /// time.
    /// </summary>
    GameObject reward = null;

    public void Setup(bool p_isTutorial, int p_groupId, UIManager.CloseComplete p_cb)
    {
        transferEffect = UIManager.TransferEffect.FADE;
        isTutorial = p_isTutorial;
        btnSkip.gameObject.SetActive(!isTutorial);

        groupId = p_groupId;
        closeCb = p_cb;

        // A player who cannot afford the draw gets the screen closed instead; the cost check is
        // not repeated inside the draw. canTouch is forced on because the close handler ignores
        // the call otherwise.
        if (!isTutorial && SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.gachaCost)
        {
            canTouch = true;
            OnClickCloseBtn();
            return;
        }
        Timing.RunCoroutine(OnStartSetupChestData());
    }

    IEnumerator<float> OnStartSetupChestData()
    {
        Debug.Log("!$! ShopChestUI OnStartSetupChestData ====================");

        animatorImageLvup.gameObject.SetActive(false);
        // Tables are loaded only on the first draw and are reused for repeat draws.
        if (chestTable == null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ChestTable>("chest")));
            chestTable = TableManager.instance.GetLoadedTable<ChestTable>("chest");
        }
        if (itemTable == null)
        {
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<ItemTable>("item")));
            itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item");
        }

        List<ChestData> chestItemList = null;
        bool isProtectItem = false;

        if (isTutorial)
        {
            // The tutorial always draws from the protect list but leaves isProtectItem false.
            chestItemList = chestTable.GetChestGroupProtectList(groupId);
        }
        else
        {
            // A draw switches to the protect list once this draw would reach the threshold. For
            // example, with a threshold of 10 and 9 earlier draws, 9+1 >= 10 selects the protect
            // list.
            if (SeniaPlayerData.instance.GetChestConutByGroup(groupId) + 1 >= SeniaDefineScriptableObject.instance.chestCountProtect)
            {
                chestItemList = chestTable.GetChestGroupProtectList(groupId);
                isProtectItem = true;
            }
            else
            {
                chestItemList = chestTable.GetChestGroupList(groupId);
                isProtectItem = false;
            }
        }

        int i = 0;
        int weightNow = 0;
        int totalWeight = 0;
        for (i = 0; i < chestItemList.Count; i++)
        {
            totalWeight += chestItemList[i].weight;
        }
        // The draw uses cumulative weights. With weights 5, 3 and 2, the total is 10 and random
        // falls in 1 to 10. A roll of 7 passes 5, then stops at 8, so the second entry wins.
        int random = UnityEngine.Random.Range(1, totalWeight + 1);

        for (i = 0; i < chestItemList.Count; i++) 
        {
            weightNow += chestItemList[i].weight;
            if (weightNow >= random)
            {
                targetChestData = chestItemList[i];
                break;
            }
        }

        ZalvanoAnalyticsManager.LogGetChest(targetChestData.itemId.ToString());
        if (isTutorial)
        {
            // Only the first draw is free. Clearing the flag makes any repeat draw pay.
            isTutorial = false;
            OpenRating = true;
        }
        else
        {
            // The reward is credited and saved before any animation plays, so the result stands
            // whether the player hits through or skips.
            SeniaPlayerData.instance.Violet = SeniaPlayerData.instance.Violet - SeniaDefineScriptableObject.instance.gachaCost;
        }
        SeniaPlayerData.instance.AddItemCount(targetChestData.itemId, targetChestData.count);
        SeniaPlayerData.instance.AddItemCount(extraItemId, extraItemIdAmount);

        TipManager.instance.CheckPartnerCardState();

        // Passes whether this draw came from the protect list along with the group's count
        // increment.
        SeniaPlayerData.instance.UpdateChestConutByGroup(groupId, 1, isProtectItem);
        SeniaPlayerData.SaveToPlayerPrefs(true);

        ActiveUI();

        yield return Timing.WaitForSeconds(0.1f);

        // Started without waiting, so the prefab load can finish after this coroutine ends.
        Timing.RunCoroutine(OnStartLoadRewardLayout());
    }

    void ActiveUI()
    {
        canTouch = true;
        // The screen starts at the chestNowRank level, not at the reward's rank. The hit sequence
        // raises it later.
        aura1.sprite = auras[chestNowRank];
        aura2.sprite = auras[chestNowRank];

        if(targetChestData.count > 1)
        {
            rewardName.text = string.Format("{0} X {1}", itemTable.dicTableData[targetChestData.itemId].name, targetChestData.count);
        }
        else
        {
            rewardName.text = itemTable.dicTableData[targetChestData.itemId].name;
        }

        extraItemMsg.text = string.Format("+{0}x{1}", itemTable.dicTableData[extraItemId].name, extraItemIdAmount);

        // Shows as many stars as the rank. With rank 3 and five stars, indices 0 to 2 show because
        // 2 < i is false for them, while indices 3 and 4 are hidden.
        for (int i = 0; i < stars.Length; i++)
        {
            if (targetChestData.rank - 1 < i)
            {
                stars[i].SetActive(false);
            }
            else
            {
                stars[i].SetActive(true);
            }
        }

        // This only ever disables the button. Nothing here turns it back on.
        if (OpenRating || SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.gachaCost)
        {
            gharaAgainBtn.interactable = false;
        }

        chest_layout1.gameObject.SetActive(true);
        chestMobAnimator.Play(HASH_CHEST_MOB_SHOW[chestNowRank]);

        touch.SetActive(true);
    }

    public void ChestLevelUP()
    {
        // Each level-up shows the next show animation and aura, then reopens touch for another
        // round of hits.
        chestNowRank += 1;
        aura1.sprite = auras[chestNowRank];
        aura2.sprite = auras[chestNowRank];

        chestMobAnimator.Play(HASH_CHEST_MOB_SHOW[chestNowRank]);

        if (chestNowRank > 0)
        {
            animatorImageLvup.gameObject.SetActive(true);
            animatorImageLvup.SetTrigger(HASH_TRIGGER_IMAGE_LVUP);
        }

        touch.SetActive(true);
        canTouch = true;
    }

    IEnumerator<float> OnStartLoadRewardLayout()
    {
        RewardCopyBg_partner.sprite = null;
        RewardCopyBg_weapon.sprite = null;

        string battlePartner = string.Empty;

        if (reward != null)
        {
            Destroy(reward);
        }
        battlePartner = UI_BATTLE_PARTNER;

        // The prefab is loaded from the BattlePartner folder by the entry's prefab name, and the
        // callback runs when the object is ready.
        LoadGameObject<Transform>(battlePartner + targetChestData.prefab, (icon) =>
        {
            SpriteRenderer a = icon.GetComponent<SpriteRenderer>();
            // Starts behind the copy background. StartActiveReward later raises this to 2.
            a.sortingOrder = -1;

            icon.SetParent(rewardPos, false);
            SeniaUtility.SetAllGameObjectLayer(icon.gameObject, rewardPos.gameObject.layer);

            PartnerAnimController pAnim = icon.GetComponent<PartnerAnimController>();

            float[] calcScale = new float[2];
            // Scales rewardPos by the inverse of the icon's scale so the icon shows at unit size.
            // For example, an icon scale of 2 gives a rewardPos scale of 0.5.
            calcScale[0] = 1 / icon.localScale.x;
            calcScale[1] = 1 / icon.localScale.y;

            rewardPos.localScale = new Vector3(calcScale[0], calcScale[1], 1);
            // Cancels the icon's own local offset in the rescaled space, then adds the partner's
            // per-prefab shop offset.
            rewardPos.localPosition = new Vector3(pAnim.transform.localPosition.x * -calcScale[0], pAnim.transform.localPosition.y * -calcScale[1], 1) + pAnim.shopChestUiOffset;

            RewardCopyBg_weapon.enabled = false;
            RewardCopyBg_partner.enabled = true;
            // The copy background mirrors the icon's sprite, flip and transform so it overlaps it
            // exactly.
            RewardCopyBg_partner.transform.localScale = a.transform.localScale;
            RewardCopyBg_partner.transform.localPosition = icon.localPosition;
            RewardCopyBg_partner.transform.localRotation = icon.localRotation;
            RewardCopyBg_partner.sprite = a.sprite;
            RewardCopyBg_partner.flipX = a.flipX;

            reward = icon.gameObject;
            reward.SetActive(true);
        });

        yield return Timing.WaitForSeconds(0.1f);
    }

    public void ShowLayout2()
    {
        // Touch stays off after the layout switch. Repeat and close only work after something sets
        // CanTouch.
        canTouch = false;
        chest_layout1.gameObject.SetActive(false);
        chest_layout2.gameObject.SetActive(true);
        chest_layout2.Play(HASH_UI_CHEST_LAYOUT2);
    }

    public void ActiveReward()
    {
        // Does nothing if the prefab load has not completed yet.
        if (null != reward)
        {
            Timing.RunCoroutine(StartActiveReward());
        }
    }

    IEnumerator<float> StartActiveReward()
    {
        SpriteRenderer a = reward.GetComponent<SpriteRenderer>();

        if (a != null)
        {
            if (reward.GetComponent<Animator>())
            {
                reward.GetComponent<Animator>().Play(HASH_ANIM_PT_IDLE);
            }

            // The 0.2-second wait lets the idle animation start before the sprite moves in front.
            yield return Timing.WaitForSeconds(0.2f);

            a.sortingOrder = 2;
        }

        RewardCopyBg_partner.gameObject.SetActive(true);

        yield return Timing.WaitForOneFrame;
    }

    public void OnClickTouch()
    {
        if (!canTouch)
        {
            return;
        }
        // Touch is blocked until CheckHitCount decides, so rapid taps count at most once per 0.2
        // seconds.
        canTouch = false;
        chestHitCountNow++;
        chestMobAnimator.SetTrigger(HASH_IS_HIT);
        Timing.RunCoroutine(CheckHitCount());
    }

    IEnumerator<float> CheckHitCount()
    {
        yield return Timing.WaitForSeconds(0.2f);

        if (chestHitCountNow >= chestHitCountMax)
        {
            canTouch = false;
            chestHitCountNow = 0;

            // Levels up until the visible level reaches rank minus 1. For example, rank 3 levels
            // up at 0 and at 1, then dies at level 2.
            if (targetChestData.rank - 1 > chestNowRank)
            {
                chestMobAnimator.Play(HASH_CHEST_MOB_LV_UP[chestNowRank]);
            }
            else
            {
                chestMobAnimator.SetTrigger(HASH_IS_DIE);
            }
            touch.SetActive(false);
        }
        else
        {
            // Below three hits, touch simply reopens for the next hit.
            canTouch = true;
        }
    }

    public void OnClickGharaAgainBtn()
    {
        if (!canTouch)
        {
            return;
        }
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // Resets the visible level so the next draw starts its show animation from the first
        // level.
        chestNowRank = 0;
        extraItemMsg.gameObject.SetActive(false);
        chest_layout2.SetTrigger(HASH_IS_HIDE);
    }

    public void OnClickSkipBtn()
    {
        chestHitCountNow = 0;
        // Skipping shows the final rank's aura directly but leaves chestNowRank unchanged.
        aura1.sprite = auras[targetChestData.rank - 1];
        aura2.sprite = auras[targetChestData.rank - 1];
        ShowLayout2();
    }

    public void HideLayout2AnimDone()
    {
        // Affordability is checked again before each repeat draw, because the draw itself does not
        // check it.
        if (SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.gachaCost)
        {
            canTouch = true;
            OnClickCloseBtn();
            return;
        }
        chest_layout2.gameObject.SetActive(false);
        Timing.RunCoroutine(OnStartSetupChestData());
    }

    public override void OnClickCloseBtn()
    {
        // Every effect, including the close callback, is skipped while touch is blocked.
        if (canTouch)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattlePauseEvent, true);
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
            if (null != reward)
            {
                reward.SetActive(false);
            }
            if (closeCb != null)
            {
                closeCb();
                // The rating tutorial starts only when a close callback was supplied.
                if (OpenRating)
                {
                    Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.RATING));
                }
            }
            base.OnClickCloseBtn();
        }
    }

    public bool CanPlayStarSound(int idx)
    {
        // idx is compared directly with the rank, so indices 1 through rank return true.
        if (targetChestData.rank >= idx)
        {
            return true;
        }
        return false;
    }
}
