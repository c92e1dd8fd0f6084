/*
 * Holds one battle monster's stats, HP and timed debuffs, and drives its hit and death animations
 * from events sent by the battle's EventManager. Setup copies and scales the data tables into the
 * fields, and CalculateDamage lowers currentHp. Each frame, Update sums the active debuffs and
 * decides whether to start a death clip. Skill, partner and die events set private flags that can
 * hold the death back until a skill's check signal. The public OnAnim methods send effect, camera
 * and time-scale events, and all but the sound and stop-particle ones are skipped while the
 * character-dodge flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleMobData : MonoBehaviour
{
    protected static readonly int HASH_IS_HIT = Animator.StringToHash("isHit");
    protected static readonly int HASH_IS_DIE = Animator.StringToHash("isDie");
    protected static readonly int HASH_MOB_DIE = Animator.StringToHash("die");
    protected static readonly int HASH_MOB_DIE_2 = Animator.StringToHash("anim_mob_die2");

    public int mobid;
    public int level;
    public string mobname;
    public string model;
    public int[] dropGroupId;
    public int[] dropGroupIdFirst;
    public float aspd;
    public int hp;
    public float defMod;
    public float sdefMod;
    public int exp;
    public int sp;
    public int sp_num;
    public int atk;
    public SeniaElement element;
    public int hpbarNum;

    public int currentHp;
    public List<SkillData> currentDeBuffList = new List<SkillData>();

    public Animator animator;
    public GameObject mob_offset;

    public float battleDeBuff;
    public MobHpBarType mobHpBarType;

    /// <summary>
    /// Set from the first argument of the mob-die event; a true value makes Update play the second
    /// death clip at once, without waiting for skill checks.
    /// </summary>
    protected bool isSkillKill;
    /// <summary>
    /// True from a skill or partner attack start until SkillEnd or PartnerAtkEnd; while set, a mob
    /// at zero HP waits for isShowMobDie.
    /// </summary>
    private bool isCheckMobDie;
    /// <summary>
    /// One-shot permission set by SkillCheckMobDie; Update clears it when it starts the death clip.
    /// </summary>
    private bool isShowMobDie;
    /// <summary>
    /// While true, Update starts no death clip at all, whatever the HP.
    /// </summary>
    private bool isBlockCheckDie;
    private bool isCharacterDodge;
    /// <summary>
    /// Latches once a death clip has started, so the clip is started only once and hit triggers
    /// stop.
    /// </summary>
    protected bool isDieAnimPlayed;

    /// <summary>
    /// Fields and currentHp are reset from the tables, so calling Setup again also refills HP.
    /// </summary>
    public virtual void Setup(MobData mobData, MobStatsData mobStatsData)
    {
        mobid = mobData.mobid;
        mobname = mobData.mobname;
        model = mobData.model;
        dropGroupId = mobData.dropGroupId;
        dropGroupIdFirst = mobData.dropGroupIdFirst;
        aspd = mobData.aspd;
        // The int casts truncate, e.g. stats hp 1000 with hpMod 1.25 gives 1250, and 999 with 1.5
        // gives 1498 (1498.5 truncated).
        hp = (int)(mobStatsData.hp * mobData.hpMod);
        atk = (int)(mobStatsData.atk * mobData.atkMod);
        defMod = mobData.defMod;
        sdefMod = mobData.sdefMod;
        exp = mobStatsData.exp;
        // Adding 0.5 before the cast rounds halves up, unlike the other scaled stats: sp 10 with
        // spMod 1.25 gives 12.5 + 0.5, which becomes 13.
        sp = (int)(mobStatsData.sp * mobData.spMod + 0.5f);
        sp_num = (int)(mobStatsData.sp_num * mobData.spNumMod);
        element = mobData.element;
        level = mobStatsData.level;
        currentHp = hp;
        mobHpBarType = mobData.hpbar;
        hpbarNum = mobData.hpbarNum;
    }

    public void AddSkillData(SkillData data)
    {
    }

    /// <summary>
    /// The full damage is subtracted with no lower bound, so currentHp can go negative; Update
    /// treats any value at or below zero as dead on its next frame.
    /// </summary>
    public virtual int CalculateDamage(int damage)
    {
        currentHp -= damage;
        return damage;
    }

    /// <summary>
    /// A disabled component gets no Update calls, so debuff timers and death checks pause along
    /// with the animator.
    /// </summary>
    public virtual void SetEnable(bool enable)
    {
        this.enabled = enable;
        this.animator.enabled = enable;
    }

    /// <summary>
    /// Handlers are delegates, not Unity messages, so they still run while the component is
    /// disabled; OnDestroy has to pass the same method groups to unregister them.
    /// </summary>
    public virtual void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobHit, OnBattleMobHitEvent);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobDie, OnBattleMobDieEvent);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobBlockCheckDie, BattleMobBlockCheckDie);

        EventManager.instance.RegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCharAnimEvent, OnCharAnimEvent);

        // A partner attack start raises the same death-check flag as a skill start.
        EventManager.instance.RegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnBattleSkillStart);
        // The mob's own MobShow and MobDie sends use this same event, but OnPartnerAnimEvent
        // reacts only to PartnerAtkEnd.
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnPartnerAnimEvent);

        EventManager.instance.RegisterEvent(EventManager.EventID.CharacterDodgeAtk, OnCharacterDodge);
    }

    public virtual void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobHit, OnBattleMobHitEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobDie, OnBattleMobDieEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobBlockCheckDie, BattleMobBlockCheckDie);

        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleSkillStart, OnBattleSkillStart);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattlePartnerAttackStart, OnBattleSkillStart);

        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCharAnimEvent, OnCharAnimEvent);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, OnPartnerAnimEvent);

        EventManager.instance.UnRegisterEvent(EventManager.EventID.CharacterDodgeAtk, OnCharacterDodge);
    }

    protected virtual void Update()
    {
        // Buff/Debuff 計算
        battleDeBuff = 0;
        // The local battleDeBuff hides the field of the same name, so the total is written through
        // this.battleDeBuff.
        for (int i = 0; i < currentDeBuffList.Count; i++)
        {
            var battleDeBuff = currentDeBuffList[i];
            // Each entry's remaining time drops by this frame's deltaTime; once it is at or below
            // zero the entry is removed and i steps back, so the element that moves into slot i is
            // not skipped.
            battleDeBuff.battleEffectTime -= Time.deltaTime;
            if (battleDeBuff.battleEffectTime <= 0)
            {
                currentDeBuffList.RemoveAt(i);
                i--;
            }
            else
            {
                // Only entries still running add their rune_value, so the field holds this frame's
                // total, e.g. two debuffs of 5 and 3 give 8.
                this.battleDeBuff += battleDeBuff.rune_value;
            }
        }

        if (!isDieAnimPlayed && !isBlockCheckDie)
        {
            // Example: currentHp 40 hit for 60 becomes -20, so the next unblocked Update starts a
            // death clip.
            if (currentHp <= 0)
            {
                if (isSkillKill)
                {
                    isDieAnimPlayed = true;
                    animator.Play(HASH_MOB_DIE_2, 0, 0f);
                }
                else
                {
                    // While a skill or partner attack is running, death waits for the skill's
                    // check signal; until it arrives, isDieAnimPlayed stays clear, so this
                    // death animation can still play on a later frame.
                    if (isCheckMobDie)
                    {
                        if (isShowMobDie)
                        {
                            isShowMobDie = false;
                            isDieAnimPlayed = true;
                            animator.Play(HASH_MOB_DIE, 0, 0f);
                        }
                    }
                    else
                    {
                        isDieAnimPlayed = true;
                        animator.Play(HASH_MOB_DIE, 0, 0f);
                    }
                }
            }
        }
    }

    protected virtual void OnBattleMobHitEvent(params object[] args)
    {
        if (!isDieAnimPlayed)
        {
            animator.SetTrigger(HASH_IS_HIT);
        }
    }

    protected virtual void OnBattleMobDieEvent(params object[] args)
    {
        // The first argument must be a bool; a missing or other-typed argument throws on the cast.
        isSkillKill = (bool)args[0];
    }

    protected virtual void BattleMobBlockCheckDie(params object[] args)
    {
        isBlockCheckDie = (bool)args[0];
    }

    protected virtual void OnBattleSkillStart(params object[] args)
    {
        isCheckMobDie = true;
    }

    protected virtual void OnCharAnimEvent(params object[] args)
    {
        var battleAnimEvent = (BattleAnimEvent)args[0];
        if (battleAnimEvent == BattleAnimEvent.SkillCheckMobDie)
        {
            isShowMobDie = true;
        }
        else if (battleAnimEvent == BattleAnimEvent.SkillEnd)
        {
            // Clearing isCheckMobDie lets a mob that reached zero HP without a check signal play
            // its death clip on the next frame.
            isCheckMobDie = false;
            isShowMobDie = false;
        }
    }

    protected virtual void OnPartnerAnimEvent(params object[] args)
    {
        var battleAnimEvent = (BattleAnimEvent)args[0];
        if (battleAnimEvent == BattleAnimEvent.PartnerAtkEnd)
        {
            isCheckMobDie = false;
            isShowMobDie = false;
        }
    }

    /// <summary>
    /// The flag stays as last sent and is not reset here when a skill ends.
    /// </summary>
    private void OnCharacterDodge(params object[] args)
    {
        isCharacterDodge = (bool)args[0];
    }


    #region 動畫事件Event
    /// <summary>
    /// Unlike the other sends here, show, die and stop-particle are never held back by the dodge
    /// flag.
    /// </summary>
    public virtual void OnAnimMobShow()
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.MobShow);
    }
    public void OnAnimMobDie()
    {
        EventManager.instance.SendEvent(EventManager.EventID.BattleMobAnimEvent, BattleAnimEvent.MobDie);
    }
    public void OnAnimShakeCamera(ShakeCameraParam shakeCameraParam)
    {
        if (!this.isCharacterDodge)
        {
            EventManager.instance.SendEvent(EventManager.EventID.BattleShakeCameraEvent, shakeCameraParam);
        }
    }
    public void OnAnimPlayParticle(string particleName)
    {
        if (!this.isCharacterDodge)
        {
            EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
        }
    }
    public void OnAnimStopParticle(string particleName)
    {
        EventManager.instance.SendEvent(EventManager.EventID.StopParticle, particleName);
    }
    /// <summary>
    /// Sends the same event as OnAnimPlayParticle under the same dodge guard.
    /// </summary>
    public void OnAnimInstantiateParticle(string particleName)
    {
        if (!this.isCharacterDodge)
        {
            EventManager.instance.SendEvent(EventManager.EventID.InstantiateParticle, particleName);
        }
    }
    public void OnAnimChangeTimeScale(string eventData)
    {
        if (!this.isCharacterDodge)
        {
            EventManager.instance.SendEvent(EventManager.EventID.ChangeTimeScale, eventData);
        }
    }
    public void OnAnimPlaySound(string soundName)
    {
        SoundManager.instance.PlaySound(soundName);
    }
    #endregion
}
