using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public partial class BattleScene : MonoBehaviour
{
    // Counts chain casts, so delayed hits and events can tell whether a chain began after they started.
    private int skillChainSerial;

    private IEnumerator<float> State_SkillAttackMob(int skillBtnIndex)
    {
        ClearSkillAnimEvent();
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSkillCooldown, skillBtnIndex);
        // Button 2 is the fairy. Its data is read on its own below, so it never replaces
        // currentSkillData or the running skill's state.
        if (skillBtnIndex != 2) //序號2的技能是召喚妖精, 放在一個特別的地方
        {
            currentSkillData = skillTable.GetSkillData(currentPlayerCharacterData.CurrentSkillRuneList[skillBtnIndex]);
            //每次釋放技能時, 技能計算要還原數值再重算才會正確
            currentSkillData.RevertSkillData();
        }

        //開始釋放技能
        switch (skillBtnIndex)
        {
            case 0:
            {
                EventManager.instance.SendEvent(EventManager.EventID.BattleSkillStart, skillBtnIndex);
                // Blocks the mob's death check while hits are still landing. It is lifted at the
                // end, so an exit that leaves early keeps the block on.
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobBlockCheckDie, true); //阻止怪物死亡，作為發生exception時的保護機制
                characterControllerBase.AddSkillData(currentSkillData); //將技能施放的效果紀錄起來
                characterControllerBase.PlaySkill_01();
                break;
            }
            case 1:
            {
                EventManager.instance.SendEvent(EventManager.EventID.BattleSkillStart, skillBtnIndex);
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobBlockCheckDie, true); //阻止怪物死亡，作為發生exception時的保護機制
                // With the sustain_atk rune, a separate coroutine keeps the blade hitting after
                // the main skill. Its handle is kept so it can be stopped later.
                if (currentSkillData.rune_effect_type == RuneEffectType.sustain_atk)
                {
                    UnityEngine.Debug.LogWarning("發動後將留下迴旋刀刃，每0.5秒造成200%傷害，持續15秒; rune_value=" + currentSkillData.rune_value);
                    coroutineSkillEffectAttackMob = Timing.RunCoroutine(State_SkillEffectAttackMob(currentSkillData));
                }
                characterControllerBase.AddSkillData(currentSkillData); //將技能施放的效果紀錄起來
                characterControllerBase.PlaySkill_02();
                break;
            }
            case 2:
            {
                SkillData skillData = skillTable.GetSkillData(currentPlayerCharacterData.CurrentSkillRuneList[2]); //妖精技能資訊特別獨立出來
                // Waits for the fairy animation to finish before applying the potion. This path
                // sends no BattleSkillStart, death block, TP gain or mob skill record.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(fairyAnimController.StartSkill(skillData.anim)));
                switch (skillData.rune_effect_type)
                {
                    case RuneEffectType.fairy_full_mp:
                        UnityEngine.Debug.LogWarning("投擲魔力藥水，立即恢復所有MP，且每秒恢復 5 點MP，持續 10 秒。" + skillData.anim);
                        // Fills TP to the maximum first, refreshes the UI, and then starts the
                        // timed TP regen at rune_value per tick.
                        characterControllerBase.battleTP = characterControllerBase.MaxTp;
                        UpdateCharacterTpUI();
                        characterControllerBase.FairyRevertTp((int) skillData.rune_value);
                        break;
                    case RuneEffectType.fairy_def:
                        UnityEngine.Debug.LogWarning("投擲堅毅藥水，受到傷害減少 25%，持續 10 秒。");
                        characterControllerBase.FairyDef(skillData.rune_value);
                        break;
                    case RuneEffectType.fairy_cri:
                        UnityEngine.Debug.LogWarning("投擲爆擊藥水，爆擊率上升 10%，持續 10 秒。");
                        characterControllerBase.FairyCri((int) skillData.rune_value);
                        break;
                }
                yield break;
            }
            case 3:
            {
                EventManager.instance.SendEvent(EventManager.EventID.BattleSkillStart, skillBtnIndex);
                EventManager.instance.SendEvent(EventManager.EventID.BattleMobBlockCheckDie, true); //阻止怪物死亡，作為發生exception時的保護機制
                characterControllerBase.AddSkillData(currentSkillData); //將技能施放的效果紀錄起來
                // The cut-in UI plays first, and PlaySkill_04 runs only from its open callback, so
                // the animation starts after the cut-in.
                UIManager.instance.OpenUI<SeniaSkillCutinUI>("SkillCutin/skillcutin_senia", ui => characterControllerBase.PlaySkill_04(), UIManager.TransferEffect.NONE, true);
                break;
            }
            default:
            {
                Debug.LogError("State_SkillAttackMob沒有這個技能: skillBtnIndex=" + skillBtnIndex);
                isSkillAttackMob = false;
                currentSkillData = null;
                yield break;
            }
        }

        // Logged on the mob only after the switch, so the fairy and unknown index paths, which
        // both yield break, never record data here.
        currentBattleMobData.AddSkillData(currentSkillData); //將技能施放的效果紀錄起來
        CalculateTp(); //計算回MP

        // Upper bound, in seconds of accumulated deltaTime, for the event-driven wait in the
        // default branch.
        float waitTime = 15f;
        switch (skillBtnIndex)
        {
            case 0:
            {
                // The first hit is awaited, 0.45s at factor 1. A successful dodge in that window
                // adds a second full hit 0.05s later, and the dodge flag is reset for the next
                // cast.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.45f, 1f)));
                if (breakCurrentSkill)
                {
                    isDodgeSuccess = false;
                    break;
                }
                if (isDodgeSuccess)
                {
                    Timing.RunCoroutine(WaitAnimDelayHit(0.05f, 1f));
                }
                isDodgeSuccess = false;
                // This is fired, not awaited, so SkillCheckMobDie (at about 0.03s) lands before
                // SkillEnd (at about 0.033s).
                Timing.RunCoroutine(WaitAnimDelayEvent(0.03f, BattleAnimEvent.SkillCheckMobDie));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(0.033f, BattleAnimEvent.SkillEnd)));
                if (breakCurrentSkill)
                {
                    break;
                }
                ClearSkillAnimEvent();
                receivedAnimAtkEvent.Add(BattleAnimEvent.SkillEnd);
                break;
            }
            case 1:
            {
                // 27 hits run in parallel at 0.03s spacing from 0.3s to 1.11s, with 0.48s skipped,
                // each at factor 0.037 (about 1.0 in total). The delays are absolute from this
                // frame, not chained.
                Timing.RunCoroutine(WaitAnimDelayHit(0.3f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.33f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.36f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.39f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.42f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.45f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.51f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.54f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.57f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.6f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.63f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.66f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.69f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.72f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.75f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.78f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.81f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.84f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.87f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.9f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.93f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.96f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(0.99f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(1.02f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(1.05f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(1.08f, 0.037f));
                Timing.RunCoroutine(WaitAnimDelayHit(1.11f, 0.037f));
                // Started at the same time as the hits, so the death check fires at about 0.03s,
                // well before they land. The mob's death is still held by the block set above.
                Timing.RunCoroutine(WaitAnimDelayEvent(0.03f, BattleAnimEvent.SkillCheckMobDie));
                // Skill 2 ends about 1.3s after the start, past the last hit at 1.11s.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(1.3f, BattleAnimEvent.SkillEnd)));
                if (breakCurrentSkill)
                {
                    break;
                }
                ClearSkillAnimEvent();
                receivedAnimAtkEvent.Add(BattleAnimEvent.SkillEnd);
                break;
            }
            case 3:
            {
                // The first hit lands 2.4s in, leaving time for the cut-in. Then 22 hits run in
                // sequence, each delay counted from the previous hit, for 23 hits at 0.043 (about
                // 0.99 in total).
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(2.4f, 0.043f)));
                //大招後續連擊的間隔時間
                float[] hitDelays =
                {
                    0.067f, 0.067f, 0.133f, 0.067f, 0.067f, 0.067f, 0.067f, 0.067f, 0.15f, 0.067f, 0.067f,
                    0.15f, 0.067f, 0.067f, 0.067f, 0.78f, 0.067f, 0.067f, 0.067f, 0.067f, 0.067f, 0.067f
                };
                foreach (float hitDelay in hitDelays)
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(hitDelay, 0.043f)));
                }
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(0.03f, BattleAnimEvent.SkillCheckMobDie)));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(0.2f, BattleAnimEvent.SkillEnd)));
                ClearSkillAnimEvent();
                receivedAnimAtkEvent.Add(BattleAnimEvent.SkillEnd);
                // Appending SkillEnd after clearing the event set lets the final
                // WaitAnimEvent(SkillEnd) below return at once instead of waiting on the
                // animation.
                break;
            }
            default:
            {
                // Loops while a SkillMultiple hit is still pending or until SkillCheckMobDie is
                // removed, so every multi-hit is applied before the death check. It gives up after
                // about 15 seconds of frame time.
                while (receivedAnimAtkEvent.Contains(BattleAnimEvent.SkillMultiple) || !receivedAnimAtkEvent.Remove(BattleAnimEvent.SkillCheckMobDie))
                {
                    if (!isBattleScene)
                    {
                        UnityEngine.Debug.LogError("BattleScene is destroy");
                        yield break;
                    }

                    if (breakCurrentSkill)
                    {
                        breakCurrentSkill = false;
                        yield break;
                    }

                    if (currentSkillData == null)
                    {
                        UnityEngine.Debug.LogError("State_SkillAttackMob: currentSkillData 已經被清除");
                        isSkillAttackMob = false;
                        ClearSkillAnimEvent();
                        yield break;
                    }

                    if (receivedAnimAtkEvent.Remove(BattleAnimEvent.SkillMultiple))
                    {
                        CalculateMultipleSkillDamage(currentComboSkillFactor, forceSkillCri);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
                    }

                    waitTime -= Time.deltaTime;
                    if (waitTime <= 0f)
                    {
                        UnityEngine.Debug.LogError("State_SkillAttackMob: maxWaitTime, skillBtnIndex=" + skillBtnIndex);
                        break;
                    }

                    yield return Timing.WaitForOneFrame;
                }
                break;
            }
        }

        // A chained skill sets breakCurrentSkill. This coroutine then exits without sending
        // BattleSkillEnd or lifting the death block, because the chained coroutine sends both
        // itself.
        if (breakCurrentSkill)
        {
            UnityEngine.Debug.LogError("技能連鎖: 中斷目前技能");
            breakCurrentSkill = false;
            yield break;
        }

        currentSkillData = null;
        EventManager.instance.SendEvent(EventManager.EventID.BattleSkillEnd);
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobBlockCheckDie, false);
        // The HP check runs only after BattleMobBlockCheckDie is set to false, so the kill is
        // handled here once and not in the middle of the skill.
        if (currentBattleMobData.currentHp <= 0)
        {
            currentTapCombo = 1; //怪物死亡後直接設定普攻為第1下(因為阻止了第2下的普攻)
            if (!isShowMobDie)
            {
                //因為技能攻擊是非同步, 這裡可能會收到兩次擊殺事件, 因此要鎖定
                isShowMobDie = true;
                // The cast button index is cast straight to BattleMobDieType, so the enum values
                // must match the button order 0, 1 and 3. CancelWith stops the death sequence if
                // this object is destroyed.
                Timing.RunCoroutine(State_ShowMobDie((BattleMobDieType)skillBtnIndex).CancelWith(gameObject));
            }
            else
            {
                UnityEngine.Debug.LogError("State_SkillAttackMob: 怪物已死亡不需等待SkillEnd");
            }

            isSkillAttackMob = false;
        }
        else
        {
            // Live mob: waits up to 10s for SkillEnd before letting the next action start.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            isSkillAttackMob = false;
        }
    }

    private IEnumerator<float> State_SkillAttackMobChain(int skillBtnIndex)
    {
        UnityEngine.Debug.LogError("State_SkillAttackMobChain: skillBtnIndex=" + skillBtnIndex);
        skillChainSerial++;

        ClearSkillAnimEvent();
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSkillCooldown, skillBtnIndex);
        // Unlike the first cast, this does not block mob death or record the skill data again. It
        // relies on the block and record from the skill being interrupted.
        currentSkillData = skillTable.GetSkillData(currentPlayerCharacterData.CurrentSkillRuneList[skillBtnIndex]);
        //每次釋放技能時, 技能計算要還原數值再重算才會正確
        currentSkillData.RevertSkillData();

        //開始釋放技能
        switch (skillBtnIndex)
        {
            case 0:
            {
                UnityEngine.Debug.LogWarning("閃光連斬發動期間可以連鎖發動幻影突擊，連鎖後幻影突擊必定爆擊");
                EventManager.instance.SendEvent(EventManager.EventID.BattleSkillStart, skillBtnIndex);
                // Chaining from skill 1 into skill 0 forces crits until the end of this coroutine,
                // where the flag is reset.
                forceSkillCri = true;
                characterControllerBase.PlaySkill_01_Chain();
                break;
            }
            case 1:
            {
                UnityEngine.Debug.LogWarning("幻影突擊發動期間可以連鎖發動閃光連斬，連鎖後閃光連斬技能動作加速");
                EventManager.instance.SendEvent(EventManager.EventID.BattleSkillStart, skillBtnIndex);
                characterControllerBase.PlaySkill_02_Chain();
                break;
            }
            default:
            {
                UnityEngine.Debug.LogError("State_SkillAttackMobChain沒有這個技能: skillBtnIndex=" + skillBtnIndex);
                breakCurrentSkill = false;
                isSkillAttackMob = false;
                currentSkillData = null;
                yield break;
            }
        } //end switch(skillBtnIndex)

        //魔力恢復
        CalculateTp();

        float waitTime = 15f;
        switch (skillBtnIndex)
        {
            case 0:
            {
                // The chained version runs 7 sequential hits at factor 0.2857 (2.0 in total) at
                // 0.2s and then every 0.066s.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.2f, 0.2857f)));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f)));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f))); 
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f))); 
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f))); 
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f))); 
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayHit(0.066f, 0.2857f)));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(0.066f, BattleAnimEvent.SkillCheckMobDie)));
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimDelayEvent(0.4f, BattleAnimEvent.SkillEnd)));
                ClearSkillAnimEvent();
                receivedAnimAtkEvent.Add(BattleAnimEvent.SkillEnd);
                break;
            }
            default:
            {
                // Unlike the non-chain loop, this checks SkillCheckMobDie with Contains and leaves
                // it in the set. It also does not watch breakCurrentSkill or isBattleScene, so
                // only a null currentSkillData or the 15 second cap ends it early.
                while (receivedAnimAtkEvent.Contains(BattleAnimEvent.SkillMultiple) || !receivedAnimAtkEvent.Contains(BattleAnimEvent.SkillCheckMobDie))
                {
                    if (currentSkillData == null)
                    {
                        UnityEngine.Debug.LogError("State_SkillAttackMobChain: currentSkillData 已經被清除");
                        breakCurrentSkill = false;
                        isSkillAttackMob = false;
                        ClearSkillAnimEvent();
                        yield break;
                    }

                    if (receivedAnimAtkEvent.Remove(BattleAnimEvent.SkillMultiple))
                    {
                        CalculateMultipleSkillDamage(currentComboSkillFactor, forceSkillCri);
                        EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
                    }

                    waitTime -= Time.deltaTime;
                    if (waitTime <= 0f)
                    {
                        UnityEngine.Debug.LogError("State_SkillAttackMobChain: maxWaitTime");
                        break;
                    }

                    yield return Timing.WaitForOneFrame;
                }
                break;
            }
        }

        forceSkillCri = false;
        currentSkillData = null;
        EventManager.instance.SendEvent(EventManager.EventID.BattleSkillEnd);
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobBlockCheckDie, false);
        if (currentBattleMobData.currentHp <= 0)
        {
            currentTapCombo = 1; //怪物死亡後直接設定普攻為第1下(因為阻止了第2下的普攻)
            if (!isShowMobDie)
            {
                //因為技能攻擊是非同步, 這裡可能會收到兩次擊殺事件, 因此要鎖定
                isShowMobDie = true;
                Timing.RunCoroutine(State_ShowMobDie((BattleMobDieType)skillBtnIndex).CancelWith(gameObject));
            }
            else
            {
                UnityEngine.Debug.LogError("State_SkillAttackMobChain: 怪物已死亡不需等待SkillEnd");
            }

            isSkillAttackMob = false;
        }
        else
        {
            UnityEngine.Debug.LogError("State_SkillAttackMobChain: currentBattleMobData.currentHp=" + currentBattleMobData.currentHp);
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(WaitAnimEvent(BattleAnimEvent.SkillEnd, 10f)));
            isSkillAttackMob = false;
        }
    }

    //delay後要跑的散落函式
    private IEnumerator<float> WaitAnimDelayHit(float waitTime, float comboSkillFactor)
    {
        int chainSerial = skillChainSerial;
        // Subtracts the current frame's delta before the first wait, so a delay smaller than one
        // frame fires in the same frame it starts.
        waitTime -= Time.deltaTime;
        while (waitTime > 0f)
        {
            // Pending hits are dropped when a chain interrupts the skill. This is checked only
            // while waiting, so a hit whose delay has already run out still lands.
            if (breakCurrentSkill && chainSerial != skillChainSerial)
            {
                yield break;
            }
            yield return Timing.WaitForOneFrame;
            waitTime -= Time.deltaTime;
        }

        // If the skill state was already cleared, the hit is not applied and the attack flags and
        // events are reset.
        if (currentSkillData == null)
        {
            UnityEngine.Debug.LogError("WaitAnimDelayHit: currentSkillData 已經被清除");
            breakCurrentSkill = false;
            isSkillAttackMob = false;
            ClearSkillAnimEvent();
        }
        else
        {
            CalculateMultipleSkillDamage(comboSkillFactor, forceSkillCri);
            EventManager.instance.SendEvent(EventManager.EventID.BattleMobHit);
        }
    }

#if REPEAT
    /// <summary>
    /// The same timing as WaitAnimDelayHit, but it posts a fake anim event. The break check runs
    /// once the wait is over, so an event from an interrupted skill is not posted.
    /// </summary>
    private IEnumerator<float> WaitAnimDelayEvent(float waitTime, BattleAnimEvent animEvent)
    {
        int chainSerial = skillChainSerial;
        waitTime -= Time.deltaTime;
        while (waitTime > 0f)
        {
            yield return Timing.WaitForOneFrame;
            waitTime -= Time.deltaTime;
        }
        if (!breakCurrentSkill || chainSerial == skillChainSerial)
        {
            receivedAnimAtkEvent.Add(animEvent);
        }
    }
#endif
}
