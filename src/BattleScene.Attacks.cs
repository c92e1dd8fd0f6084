/*
 * Coroutines for the battle scene's attack flow, run through MovementEffects' Timing scheduler,
 * where each yield sets how long to wait before the next step. Tap, skill-effect and partner
 * attacks deal damage to currentBattleMobData, refresh the UI, and start State_ShowMobDie when the
 * mob's HP reaches zero. The shared isShowMobDie flag is checked and set before each such start,
 * so a kill seen by several coroutines in turn begins the death sequence once and logs an error
 * for the later ones. The remaining coroutines handle TP regeneration, scene loading, a timed fade
 * image and the countdown to an ads chest.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using NRandom = System.Random;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public partial class BattleScene : MonoBehaviour
{
    public IEnumerator<float> WaitAnimDelayEvent(float waitTime, BattleAnimEvent animEvent)
    {
        // The current frame's time counts toward the delay, so a delay shorter than one frame
        // sends the event without waiting.
        waitTime -= Time.deltaTime;
        while (waitTime > 0f)
        {
            // Stops the wait without sending the event once the current skill has been cut short.
            if (breakCurrentSkill)
            {
                yield break;
            }

            yield return Timing.WaitForOneFrame;
            waitTime -= Time.deltaTime;
        }
        // The skill may end while this waits; rather than send an event for missing skill data,
        // the skill flags and queued animation events are reset.
        if (currentSkillData == null)
        {
            Debug.LogError("WaitAnimDelayEvent: currentSkillData 已經被清除");
            breakCurrentSkill = false;
            isSkillAttackMob = false;
            ClearSkillAnimEvent();
            yield break;
        }
        EventManager.instance.SendEvent(EventManager.EventID.BattleCharAnimEvent, new object[]
        {
            animEvent
        });
        yield break;
    }

    private IEnumerator<float> State_TapAttackMob()
    {
        characterControllerBase.PlayIdle();
        // Each branch picks the next combo step from the other two, so a step never repeats: from
        // 1, Range(2, 4) gives 2 or 3; from 2, Range(2, 4) % 3 + 1 maps 2 to 3 and 3 to 1; from 3,
        // Range(1, 3) gives 1 or 2.
        switch (currentTapCombo)
        {
            case 1:
                characterControllerBase.PlayTapAtk_1();
                currentTapCombo = Random.Range(2, 4);
                break;
            case 2:
                characterControllerBase.PlayTapAtk_2();
                currentTapCombo = Random.Range(2, 4) % 3 + 1;
                break;
            case 3:
                characterControllerBase.PlayTapAtk_3();
                currentTapCombo = Random.Range(1, 3);
                break;
            default:
                Debug.LogError("error currentTapCombo=" + currentTapCombo);
                break;
        }

        var damage = 0;
        // Once the death sequence has started, no further damage is calculated, so damage stays 0
        // and the bonus hit below is skipped.
        if (!isShowMobDie)
        {
            damage = CalculateAtkDamage();
            if (damage > 0)
            {
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
            }

            UpdateCharacterTpUI();
        }

        yield return Timing.WaitForSeconds(SeniaDefineScriptableObject.instance.battleCharacterAtkTime);
        if (damage > 0 && !isShowMobDie)
        {
            var battleWeaponElementDoubleAtkBuff = characterControllerBase.battleWeaponElementDoubleAtkBuff;
            // A roll of up to battleWeaponElementDoubleAtkBuff triggers an extra hit; for example,
            // a buff of 0.25 succeeds on about a quarter of hits that did damage.
            var num = Random.Range(0f, 1f);
            var flag = num <= battleWeaponElementDoubleAtkBuff;
            if (flag)
            {
                var damage2 = currentBattleMobData.CalculateDamage(damage);
                ShowBattleDamageEffect(damage, false, false);
                UpdateMobHpBar(true);
            }
        }

        if (currentBattleMobData != null && currentBattleMobData.currentHp <= 0)
        {
            // After a kill the combo goes back to its first step for the next mob.
            currentTapCombo = 1;
            if (!isShowMobDie)
            {
                isShowMobDie = true;
                Timing
                    .RunCoroutine(State_ShowMobDie(BattleMobDieType.Normal)
                        .CancelWith(base.gameObject));
            }
            else
            {
                Debug.LogError("State_TapAttackMob  State_ShowMobDie: BattleMobDieType=Normal");
            }
        }

        // Clears the flag after the attack delay, letting the next tap attack begin.
        isTapAttackMob = false;

        yield break;
    }

    public IEnumerator<float> State_SkillEffectAttackMob(SkillData skillData)
    {
        yield return Timing.WaitForSeconds(1.2f);
        // Runs for 15 seconds in ticks of 0.125 seconds, which is 120 damage ticks, using one
        // damage value worked out before the loop.
        var num = 15f;
        var damage = BattleFormula.CalculateSkillDamage(characterControllerBase, skillData, currentBattleMobData);
        var num2 = 0.125f;
        characterControllerBase.EnableSwordLight2(true);
        while (num > 0f)
        {
            num -= num2;
            // Ticks still pass while the mob can't be hit or is dead, so the sword light stays on
            // for the whole duration.
            if (canAttackMob && currentBattleMobData != null && currentBattleMobData.currentHp > 0)
            {
                var damage2 = currentBattleMobData.CalculateDamage(damage);
                ShowBattleDamageEffect(damage2, false, false);
                if (damage2 > 0)
                {
                    EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
                }

                UpdateMobHpBar(true);
                if (currentBattleMobData.currentHp <= 0)
                {
                    if (!isShowMobDie)
                    {
                        isShowMobDie = true;
                        Timing.RunCoroutine(State_ShowMobDie(BattleMobDieType.SkillEffect)
                            .CancelWith(base.gameObject));
                    }
                    else
                    {
                        Debug.LogError("State_SkillEffectAttackMob  State_ShowMobDie: BattleMobDieType=Normal 2");
                    }
                }
            }

            yield return Timing.WaitForSeconds(num2);
        }

        characterControllerBase.EnableSwordLight2(false);
        yield break;
    }

    public IEnumerator<float> State_PartnerBuffAttackMob()
    {
        while (true)
        {
            if (currentPartnerData == null)
            {
                yield return Timing.WaitForOneFrame;
                continue;
            }

            // The partner attacks every atkpen minus subAtkPen seconds; skipped rounds still wait
            // out this full interval before checking again.
            yield return Timing.WaitForSeconds(currentPartnerData.atkpen - subAtkPen);
            if (currentPartnerData == null || currentBattleMobData == null || currentBattleMobData.currentHp <= 0 ||
                currentPartnerAnimController == null || isShowNextPhaseMob || characterControllerBase.battleHP <= 0 ||
                isPause)
            {
                continue;
            }

            // Old multiple-hit and end events are removed before the attack starts, so leftovers
            // from an earlier attack can't end this one early or deal extra hits.
            receivedAnimAtkEvent.RemoveAll(delegate(BattleAnimEvent partnerEvent)
            {
                return partnerEvent == BattleAnimEvent.PartnerAtkMultiple ||
                       partnerEvent == BattleAnimEvent.PartnerAtkEnd;
            });
            currentPartnerAnimController.Attack();
            while (true)
            {
                // Each PartnerAtkMultiple event sent by the animation deals one hit scaled by
                // currentPartnerComboSkillFactor.
                if (receivedAnimAtkEvent.Remove(BattleAnimEvent.PartnerAtkMultiple))
                {
                    if (currentBattleMobData != null && currentBattleMobData.currentHp > 0 &&
                        CalculatePartnerAtkDamage(currentPartnerComboSkillFactor) > 0)
                    {
                        EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
                    }
                }

                // The loop also ends if the mob dies or the next phase begins, so it doesn't wait
                // for an end event that might never come.
                if (receivedAnimAtkEvent.Remove(BattleAnimEvent.PartnerAtkEnd) || isShowMobDie || isShowNextPhaseMob)
                {
                    break;
                }

                yield return Timing.WaitForOneFrame;
            }

            // The combo factor lasts for one partner attack only.
            currentPartnerComboSkillFactor = 1f;
            if (currentBattleMobData != null && currentBattleMobData.currentHp <= 0)
            {
                // While a skill is attacking the mob, the partner doesn't start the death sequence
                // itself.
                if (!isShowMobDie && !isSkillAttackMob)
                {
                    isShowMobDie = true;
                    Timing.RunCoroutine(State_ShowMobDie(BattleMobDieType.PartnerKill).CancelWith(base.gameObject));
                }
                else
                {
                    Debug.LogError("State_PartnerBuffAttackMob  isShowMobDie=" + isShowMobDie + "  isSkillAttackMob=" +
                                   isSkillAttackMob);
                }
            }
        }
    }

    private IEnumerator<float> Coroutine_StartQuest4Attack_TapToStart()
    {
        while (true)
        {
            yield return Timing.WaitForOneFrame;
            // Sends one tap attack every frame with no end; whoever started it must stop it.
            OnClickTapAttack();
        }
    }

    private IEnumerator<float> State_CharacterRevertMP(int revertMp)
    {
        var timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            // TP is added once per second; any time beyond a second is lost when the timer resets,
            // so at low frame rates it regenerates a little slower than once per second.
            if (timer >= 1)
            {
                timer = 0f;
                characterControllerBase.battleTP += revertMp;
                UpdateCharacterTpUI();
            }

            yield return Timing.WaitForOneFrame;
        }
    }

    private IEnumerator<float> ToChapterBattleSceneLoadingCoroutine(string sceneName)
    {
        // Waits until the loading screen is fully open, then clears cached pooled objects and
        // changes the scene.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI(false)));
        GameObjectPoolManager.instance.DestroyCachedGameObject();
        yield return Timing.WaitForSeconds(0.2f);
        SceneManager.instance.ChangeScene(sceneName, null, new object[0]);
        yield break;
    }

    private IEnumerator<float> StartImageFadeInOutEffect()
    {
        this.imageFadeinout.gameObject.SetActive(true);
        yield return Timing.WaitForSeconds(5.2f);
        this.imageFadeinout.gameObject.SetActive(false);
        yield break;
    }

    private IEnumerator<float> StartCountdownAdsChest()
    {
        // A saved wait time is used once, then deleted and saved so it isn't used again; otherwise
        // a new time is drawn between the configured x and y seconds.
        if (PlayerPrefs.HasKey(SENIA_ADS_WAITTIME))
        {
            this.currentAdsWaitTime = PlayerPrefs.GetFloat(SENIA_ADS_WAITTIME);
            PlayerPrefs.DeleteKey(SENIA_ADS_WAITTIME);
            PlayerPrefs.Save();
        }
        else
        {
            var adsRewardTime = SeniaDefineScriptableObject.instance.AdsRewardTime;
            this.currentAdsWaitTime = Random.Range(adsRewardTime.x, adsRewardTime.y);
        }

        Debug.Log("StartCountdownAdsChest: currentAdsWaitTime=" + this.currentAdsWaitTime);
        // Counts down in whole seconds, so a fractional time such as 12.4 ends after 13 waits.
        while (this.currentAdsWaitTime > 0f)
        {
            yield return Timing.WaitForSeconds(1f);
            this.currentAdsWaitTime -= 1f;
        }

        // At level 10 or above a chest drop is flagged; below that the countdown starts over.
        if (SeniaPlayerData.instance.GetCurrentCharacterData().Level >= 10)
        {
            this.dropAdsChest = true;
            // Clears the stored handle because this countdown has finished.
            this.coroutineStartCountdownAdsChest = default(CoroutineHandle);
        }
        else
        {
            // The saved key was already deleted, so the restarted countdown draws a new random
            // time.
            this.coroutineStartCountdownAdsChest = Timing.RunCoroutine(StartCountdownAdsChest());
        }

        yield break;
    }

}
