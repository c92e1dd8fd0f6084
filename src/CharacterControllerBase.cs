/*
 * Tracks a player character's battle stats (attack, crit, HP, TP) and drives its Animator. Start
 * loads five data tables one after another, then UpdateCharacterData combines the character's
 * level row, equipped weapons, owned partners and skill runes into cached bonus fields that
 * UpdateAtk, UpdateCri and RevertHP turn into the public battle values. Registered events re-run
 * all or part of that recomputation. MEC Timing coroutines regenerate HP every 5 seconds and TP
 * every second. Timed buffs (rune defense, dodge, fairy defense and crit) set shared fields that
 * CalculateDamage and UpdateCri read until their timers reset them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class CharacterControllerBase : MonoBehaviour
{
    /// <summary>
    /// Initial cap for _maxTp. It is public so other code can restore the default cap through
    /// MaxTp.
    /// </summary>
    public static readonly int DEFAULT_MAX_TP = 20;

    /// <summary>
    /// State names are hashed once here so each Animator.Play call avoids hashing a string every
    /// time.
    /// </summary>
    private static readonly int HASH_IDLE = Animator.StringToHash("anim_idle");
    private static readonly int HASH_RUN = Animator.StringToHash("anim_run");
    private static readonly int HASH_ATK_1 = Animator.StringToHash("anim_atk_1");
    private static readonly int HASH_ATK_3 = Animator.StringToHash("anim_atk_3");
    private static readonly int HASH_TAPATK_DARK_1 = Animator.StringToHash("anim_senia_dark_tapatk_1");
    private static readonly int HASH_TAPATK_DARK_2 = Animator.StringToHash("anim_senia_dark_tapatk_2");
    private static readonly int HASH_TAPATK_DARK_3 = Animator.StringToHash("anim_senia_dark_tapatk_3");
    private static readonly int HASH_TAPATK_FIRE_1 = Animator.StringToHash("anim_senia_fire_tapatk_1");
    private static readonly int HASH_TAPATK_FIRE_2 = Animator.StringToHash("anim_senia_fire_tapatk_2");
    private static readonly int HASH_TAPATK_FIRE_3 = Animator.StringToHash("anim_senia_fire_tapatk_3");
    private static readonly int HASH_TAPATK_HOLY_1 = Animator.StringToHash("anim_senia_holy_tapatk_1");
    private static readonly int HASH_TAPATK_HOLY_2 = Animator.StringToHash("anim_senia_holy_tapatk_2");
    private static readonly int HASH_TAPATK_HOLY_3 = Animator.StringToHash("anim_senia_holy_tapatk_3");
    private static readonly int HASH_TAPATK_NONE_1 = Animator.StringToHash("anim_senia_none_tapatk_1");
    private static readonly int HASH_TAPATK_NONE_2 = Animator.StringToHash("anim_senia_none_tapatk_2");
    private static readonly int HASH_TAPATK_NONE_3 = Animator.StringToHash("anim_senia_none_tapatk_3");
    /// <summary>
    /// The WATER states are what the PlayTapAtk methods play for SeniaElement.ice. No state is
    /// named after ice.
    /// </summary>
    private static readonly int HASH_TAPATK_WATER_1 = Animator.StringToHash("anim_senia_water_tapatk_1");
    private static readonly int HASH_TAPATK_WATER_2 = Animator.StringToHash("anim_senia_water_tapatk_2");
    private static readonly int HASH_TAPATK_WATER_3 = Animator.StringToHash("anim_senia_water_tapatk_3");
    private static readonly int HASH_TAPATK_WIND_1 = Animator.StringToHash("anim_senia_wind_tapatk_1");
    private static readonly int HASH_TAPATK_WIND_2 = Animator.StringToHash("anim_senia_wind_tapatk_2");
    private static readonly int HASH_TAPATK_WIND_3 = Animator.StringToHash("anim_senia_wind_tapatk_3");
    private static readonly int HASH_SKILL01 = Animator.StringToHash("anim_skill01");
    private static readonly int HASH_SKILL01_1 = Animator.StringToHash("anim_senia_skill01_1");
    private static readonly int HASH_SKILL02 = Animator.StringToHash("anim_skill02");
    private static readonly int HASH_SKILL03 = Animator.StringToHash("anim_skill03");
    private static readonly int HASH_SKILL04 = Animator.StringToHash("anim_skill04");
    private static readonly int HASH_SKILL01_CHAIN = Animator.StringToHash("anim_senia_skill01_chain");
    private static readonly int HASH_SKILL01_SHADOW = Animator.StringToHash("anim_senia_skill01_shadow");
    private static readonly int HASH_SKILL02_CHAIN = Animator.StringToHash("anim_senia_skill02_chain");

    public Animator animator;

    [Header("Light effects")]
    public GameObject swordLight2;

    /// <summary>
    /// Public results of the stat recomputation. battleAtk is set by UpdateAtk, battleCri by
    /// UpdateCri, and battleHPMax by RevertHP.
    /// </summary>
    public int battleAtk;
    public int battleCri;
    public int battleHP;
    public int battleHPMax;
    /// <summary>
    /// Backing field that both the MaxTp and battleTP setters keep at or below _maxTp. Nothing
    /// clamps it from below.
    /// </summary>
    private int _battleTP;
    private int _maxTp = DEFAULT_MAX_TP;
    /// <summary>
    /// Multiplier for the main weapon's element. It is 1 when there is no element, or the product
    /// of the Element and Might sums for the matching element.
    /// </summary>
    public float battleWeaponElementBuff;
    public float battleWeaponElementDoubleAtkBuff;
    public float battlePartnerElementBuff;
    /// <summary>
    /// Set for the length of a dodge window by StartDodgeAddDamage. CalculateDamage clears it on
    /// the first hit it absorbs.
    /// </summary>
    public bool isDodgeAddDamage;

    public CharacterData characterData;
    private SeniaCharacterData seniaCharacterData;
    public SeniaElement element = SeniaElement.none;
    /// <summary>
    /// These lookups are null until StartCharacterController has loaded every table.
    /// </summary>
    private Dictionary<int, CharacterData> characterTable;
    private Dictionary<int, WeaponData> weaponTable;
    private Dictionary<int, WeaponStatData> weaponStatTable;
    private Dictionary<int, PartnerData> partnerTable;
    private Dictionary<int, SkillData> skillTable;

    /// <summary>
    /// Handles are kept so OnDisable can stop these coroutines.
    /// </summary>
    private CoroutineHandle coroutineStartAutoRevertHp;
    private CoroutineHandle coroutineStartAutoRevertTp;
    private CoroutineHandle coroutineStartAutoRevertTpFairy;
    private CoroutineHandle coroutineStartRemoveDefense;

    /// <summary>
    /// Holds defense-rune SkillData added by AddSkillData until StartRemoveDefense clears them.
    /// </summary>
    private List<SkillData> characterBuffList = new List<SkillData>();

    /// <summary>
    /// Cached sums, reset and rebuilt by the UpdateWeapon* and UpdatePartnerSkillBuff methods.
    /// Fractions such as 0.1 mean +10%.
    /// </summary>
    private int currentWeaponTotalAtk;
    private float currentWeaponSkillCri;
    private float currentWeaponSkillHP;
    private float currentWeaponSkillHitBreak;
    private float currentWeaponSkillHPReg;
    private float currentWeaponSkillHitTP;

    private float currentPartnerCri;
    private float currentPartnerHP;
    private float currentPartnerSP;
    private float currentPartnerAutoRevertHp;
    private float currentPartnerCardDrop;
    private float currentPartnerSkill01CD;
    private float currentPartnerSkill02CD;
    private float currentPartnerSkill03CD;
    private float currentPartnerSkill04CD;
    private float currentPartnerFairySP;

    /// <summary>
    /// One-shot flag set by AddSkillData and consumed by the next PlaySkill_01.
    /// </summary>
    private bool skill0Effect = false;

    /// <summary>
    /// Multiplier on incoming damage, where 1 means no reduction. fairyCri is a flat amount added
    /// to crit while a fairy crit buff lasts.
    /// </summary>
    private float fairyDefPercent = 1f;
    private int fairyCri;

    public int MaxTp
    {
        get => _maxTp;
        // Lowering the cap pulls current TP down with it. For example, TP 18 with MaxTp set to 15
        // becomes 15. Raising the cap leaves TP unchanged.
        set
        {
            _maxTp = value;
            _battleTP = _battleTP <= _maxTp ? _battleTP : _maxTp;
        }
    }

    public int battleTP
    {
        get => _battleTP;
        // Values above the cap are stored as the cap. For example, TP 19 + 5 with a cap of 20
        // stores 20.
        set => _battleTP = value <= _maxTp ? value : _maxTp;
    }

    private void Start()
    {
        Timing.RunCoroutine(StartCharacterController());
    }

    private IEnumerator<float> StartCharacterController()
    {
        // Each load waits for the previous one to finish, so all five tables are ready before the
        // dictionaries are read below.
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<CharacterTable>("character")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponTable>("weapon")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<WeaponStatTable>("weapon_stat")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<PartnerTable>("partner")));
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<SkillTable>("skill")));
        characterTable = TableManager.instance.GetLoadedTable<CharacterTable>("character").dicTableData;
        weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        weaponStatTable = TableManager.instance.GetLoadedTable<WeaponStatTable>("weapon_stat").dicTableData;
        partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner").dicTableData;
        skillTable = TableManager.instance.GetLoadedTable<SkillTable>("skill").dicTableData;
        // First stat computation. It needs every table cached above.
        UpdateCharacterData();
    }

    private void OnEnable()
    {
        // All three handlers recompute stats, either fully or for the partner-dependent part.
        EventManager.instance.RegisterEvent(EventManager.EventID.CharacterLevelup, OnCharacterLevelup);
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateCharacterData, OnUpdateCharacterData);
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, OnUpdatePartnerSkillBuff);

        // The regeneration loops start on every enable. OnDisable kills them, so disabling and
        // re-enabling restarts their timers.
        coroutineStartAutoRevertHp = Timing.RunCoroutine(StartAutoRevrtHp());
        coroutineStartAutoRevertTp = Timing.RunCoroutine(StartAutoRevrtTp());
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.CharacterLevelup, OnCharacterLevelup);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateCharacterData, OnUpdateCharacterData);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdatePartnerSkillBuff, OnUpdatePartnerSkillBuff);

        Timing.KillCoroutines(coroutineStartAutoRevertHp);
        Timing.KillCoroutines(coroutineStartAutoRevertTp);
        Timing.KillCoroutines(coroutineStartAutoRevertTpFairy);
        Timing.KillCoroutines(coroutineStartRemoveDefense);
    }

    public void EnableSwordLight2(bool enable)
    {
        swordLight2.SetActive(enable);
    }

    /// <summary>
    /// Order matters. UpdateWeaponElementBuff sets element before UpdatePartnerSkillBuff reads it
    /// for element-specific partner skills. The weapon and partner sums must exist before UpdateAtk
    /// and UpdateCri. RevertHP is not called here, so battleHPMax changes only on the next
    /// RevertHP.
    /// </summary>
    public void UpdateCharacterData()
    {
        seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
        // characterTable is keyed by character level.
        characterData = characterTable[seniaCharacterData.Level];

        UpdateWeaponTotalAtk();
        UpdateWeaponElementBuff();
        UpdateWeaponSkillBuff();
        UpdatePartnerSkillBuff();
        UpdateAtk();
        UpdateCri();
    }

    public void RevertHP(int value = -1)
    {
        // Max HP is the base hp times (1 + weapon HP + partner HP), rounded half up. For example,
        // hp 1000 with 0.1 and 0.05 gives 1150.
        battleHPMax = (int)(characterData.hp * (1 + currentWeaponSkillHP + currentPartnerHP) + 0.5f);

        // -1 is a sentinel meaning full heal. Any other value is added and clamped at the max.
        // Negative values other than -1 subtract with no lower clamp.
        if (value == -1)
        {
            battleHP = battleHPMax;
        }
        else
        {
            battleHP += value;
            if (battleHP > battleHPMax) battleHP = battleHPMax;
        }

        EventManager.instance.SendEvent(EventManager.EventID.UpdateHpSlider, battleHP, battleHPMax);
    }

    /// <summary>
    /// Partner SP, card drop and fairy SP are multipliers that start at 1 and grow by the partner
    /// skill values.
    /// </summary>
    public float PartnerSP => currentPartnerSP;

    public float PartnerCardDrop => currentPartnerCardDrop;

    public float PartnerFairySP => currentPartnerFairySP;

    /// <summary>
    /// Returns the damage actually applied after dodge, rune defense and fairy defense, each
    /// truncated to int. For example, 100 damage with rune_value 0.3 gives 70, and fairyDefPercent
    /// 0.8 then gives 56. HP is not clamped at zero.
    /// </summary>
    public int CalculateDamage(int damage)
    {
        //Dodge to no damage.
        if (isDodgeAddDamage)
        {
            isDodgeAddDamage = false;
            return 0;
        }

        //Add defense calculate.
        SkillData defenseBuffData = characterBuffList.Find(x => x.rune_effect_type == RuneEffectType.defense);
        if (defenseBuffData != null)
        {
            // Only the first defense entry in the list is used, so stacked defense runes do not
            // combine.
            damage = (int) (damage * (1 - defenseBuffData.rune_value));
            // The first hit taken under a defense buff starts a single 2-second removal timer.
            // Later hits do not extend it.
            if (!coroutineStartRemoveDefense.IsValid)
            {
                coroutineStartRemoveDefense = Timing.RunCoroutine(StartRemoveDefense());
            }
        }

        damage = (int) (damage * fairyDefPercent);

        battleHP -= damage;

        return damage;
    }

    private IEnumerator<float> StartRemoveDefense()
    {
        yield return Timing.WaitForSeconds(2);
        // The handle is cleared before removal so a later defense buff can start a fresh timer.
        // RemoveAll also drops defense entries added during the wait.
        coroutineStartRemoveDefense = default;
        characterBuffList.RemoveAll(x => x.rune_effect_type == RuneEffectType.defense);
    }

    private void UpdateAtk()
    {
        // Base attack from the level row plus the summed weapon attack.
        battleAtk = characterData.atk + currentWeaponTotalAtk;
    }

    private void UpdateCri()
    {
        // A base of 5 plus the weapon, partner and fairy crit amounts, truncated. For example, 5 +
        // 2.5 + 1.2 + 0 = 8.7 gives 8.
        battleCri = (int)(5f + currentWeaponSkillCri + currentPartnerCri + fairyCri);
    }

    private void UpdateWeaponTotalAtk()
    {
        currentWeaponTotalAtk = 0;
        // Only the first five equip slots count here, and a UID of 0 marks an empty slot. Each
        // weapon adds (level stat atk + bonusAtk) * atkMod, truncated per weapon. For example,
        // (100 + 20) * 1.5 adds 180.
        for (var i = 0; i < 5; i++)
        {
            var weaponUID = seniaCharacterData.CurrentEquipList[i];
            if (weaponUID == 0) continue;
            var equipData = SeniaPlayerData.instance.ListEquipData.Find(x => x.uid == weaponUID);
            var weaponData = weaponTable[equipData.id];
            currentWeaponTotalAtk += (int)((weaponStatTable[equipData.level].atk + weaponData.bonusAtk) * weaponData.atkMod);
        }
    }

    private void UpdateWeaponElementBuff()
    {
        battleWeaponElementBuff = 0;
        battleWeaponElementDoubleAtkBuff = 0;

        element = SeniaElement.none;
        // The element comes only from slot 0, the main weapon. An empty main slot leaves element
        // at none.
        var mainUID = SeniaPlayerData.instance.GetCurrentCharacterData().CurrentEquipList[0];
        if (mainUID != 0)
        {
            var equipData = SeniaPlayerData.instance.ListEquipData.Find(x => x.uid == mainUID);
            var weaponData = weaponTable[equipData.id];
            element = weaponData.element;
        }

        //None element is always 1
        if (element == SeniaElement.none)
        {
            // With no element the double-attack buff stays 0 and the multiplier is a neutral 1.
            battleWeaponElementBuff = 1;
            return;
        }

        // Index 0 sums Element-type skills and index 1 sums Might-type skills. The two are
        // multiplied, so fire 0.2 and 0.1 give 1.2 * 1.1 = 1.32.
        var fireElementBuff = new float[2] { 0, 0 };
        var iceElementBuff = new float[2] { 0, 0 };
        var windElementBuff = new float[2] { 0, 0 };
        var holyElementBuff = new float[2] { 0, 0 };
        var darkElementBuff = new float[2] { 0, 0 };

        var fireElementDoubleAtkBuff = 0f;
        var iceElementDoubleAtkBuff = 0f;
        var windElementDoubleAtkBuff = 0f;
        var holyElementDoubleAtkBuff = 0f;
        var darkElementDoubleAtkBuff = 0f;

        //Accumulate skill value
        for (var i = 0; i < seniaCharacterData.CurrentEquipList.Length; i++)
        {
            var weaponUID = seniaCharacterData.CurrentEquipList[i];
            if (weaponUID == 0) continue;
            var equipData = SeniaPlayerData.instance.ListEquipData.Find(x => x.uid == weaponUID);
            var weaponData = weaponTable[equipData.id];
            switch (weaponData.skill1type)
            {
                case WeaponSkillType.WpnFireAtkElement:
                    fireElementBuff[0] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnFireAtkMight:
                    fireElementBuff[1] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnIceAtkElement:
                    iceElementBuff[0] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnIceAtkMight:
                    iceElementBuff[1] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnWindAtkElement:
                    windElementBuff[0] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnWindAtkMight:
                    windElementBuff[1] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnHolyAtkElement:
                    holyElementBuff[0] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnHolyAtkMight:
                    holyElementBuff[1] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnDarkAtkElement:
                    darkElementBuff[0] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnDarkAtkMight:
                    darkElementBuff[1] += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnFireDouble:
                    fireElementDoubleAtkBuff += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnIceDouble:
                    iceElementDoubleAtkBuff += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnWindDouble:
                    windElementDoubleAtkBuff += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnHolyDouble:
                    holyElementDoubleAtkBuff += weaponData.skill1value;
                    break;
                case WeaponSkillType.WpnDarkDouble:
                    darkElementDoubleAtkBuff += weaponData.skill1value;
                    break;
            }
        }

        //Treat main weapon element with unique calculate
        switch (element)
        {
            case SeniaElement.fire:
                battleWeaponElementBuff = (1f + fireElementBuff[0]) * (1f + fireElementBuff[1]);
                // The double-attack buff is a plain sum of matching Double skills, with no base of
                // 1.
                battleWeaponElementDoubleAtkBuff = fireElementDoubleAtkBuff;
                break;
            case SeniaElement.ice:
                battleWeaponElementBuff = (1f + iceElementBuff[0]) * (1f + iceElementBuff[1]);
                battleWeaponElementDoubleAtkBuff = iceElementDoubleAtkBuff;
                break;
            case SeniaElement.wind:
                battleWeaponElementBuff = (1f + windElementBuff[0]) * (1f + windElementBuff[1]);
                battleWeaponElementDoubleAtkBuff = windElementDoubleAtkBuff;
                break;
            case SeniaElement.holy:
                battleWeaponElementBuff = (1f + holyElementBuff[0]) * (1f + holyElementBuff[1]);
                battleWeaponElementDoubleAtkBuff = holyElementDoubleAtkBuff;
                break;
            case SeniaElement.dark:
                battleWeaponElementBuff = (1f + darkElementBuff[0]) * (1f + darkElementBuff[1]);
                battleWeaponElementDoubleAtkBuff = darkElementDoubleAtkBuff;
                break;
            // Any element value not listed above gets a neutral multiplier of 1.
            default:
                battleWeaponElementBuff = 1;
                break;
        }
    }

    /// <summary>
    /// 計算武器 技能 裝備加成
    /// </summary>
    private void UpdateWeaponSkillBuff()
    {
        // Only skill2type is read here, separate from the element skills in skill1type. The summed
        // fractions feed RevertHP and UpdateCri.
        currentWeaponSkillCri = 0;
        currentWeaponSkillHP = 0;
        currentWeaponSkillHitBreak = 0;
        currentWeaponSkillHPReg = 0;
        currentWeaponSkillHitTP = 0;

        //Accumulate skill value
        for (var i = 0; i < seniaCharacterData.CurrentEquipList.Length; i++)
        {
            var weaponUID = seniaCharacterData.CurrentEquipList[i];
            if (weaponUID == 0) continue;
            var equipData = SeniaPlayerData.instance.ListEquipData.Find(x => x.uid == weaponUID);
            var weaponData = weaponTable[equipData.id];
            switch (weaponData.skill2type)
            {
                case WeaponSkillType.Cri1:
                    currentWeaponSkillCri += weaponData.skill2value;
                    break;
                case WeaponSkillType.HP:
                    currentWeaponSkillHP += weaponData.skill2value;
                    break;
                case WeaponSkillType.hit_break:
                    currentWeaponSkillHitBreak += weaponData.skill2value;
                    break;
                case WeaponSkillType.skill_Hpreg:
                    currentWeaponSkillHPReg += weaponData.skill2value;
                    break;
                case WeaponSkillType.hit_tp:
                    currentWeaponSkillHitTP += weaponData.skill2value;
                    break;
            }
        }
    }

    private void UpdatePartnerSkillBuff()
    {
        // Additive bonuses reset to 0, and multiplier-style ones (SP, card drop, fairy SP, partner
        // element) reset to 1.
        currentPartnerCri = 0;
        currentPartnerHP = 0;
        currentPartnerSP = 1;
        currentPartnerAutoRevertHp = 0;
        currentPartnerCardDrop = 1;
        currentPartnerSkill01CD = 0;
        currentPartnerSkill02CD = 0;
        currentPartnerSkill03CD = 0;
        currentPartnerSkill04CD = 0;
        currentPartnerFairySP = 1;

        battlePartnerElementBuff = 1;

        // Every owned partner adds its skill1 and skill2 once its rank reaches that skill's unlock
        // rank. For example, rank 3 with getrank 1 and 5 adds only skill1.
        for (var i = 0; i < SeniaPlayerData.instance.ListPartnerData.Count; i++)
        {
            var data = SeniaPlayerData.instance.ListPartnerData[i];
            var tableData = partnerTable[data.id];

            if (data.rank >= tableData.skill1getrank)
            {
                UpdateSkillValue(tableData.skill1type, tableData.skill1value);
            }
            if (data.rank >= tableData.skill2getrank)
            {
                UpdateSkillValue(tableData.skill2type, tableData.skill2value);
            }
        }

        // Pushes the cooldown sums into the SkillData entries of the equipped runes.
        UpdatePartnerSkillCD();
    }

    /// <summary>
    /// Routes one partner skill value into its accumulator. Element-attack skills count only when
    /// they match element, so element must be set before this runs.
    /// </summary>
    private void UpdateSkillValue(PartnerSkillType partnerSkillType, float skillValue)
    {
        switch (partnerSkillType)
        {
            case PartnerSkillType.PartnerHP:
                currentPartnerHP += skillValue;
                break;
            case PartnerSkillType.PartnerSP:
                currentPartnerSP += skillValue;
                break;
            case PartnerSkillType.PartnerCri:
                currentPartnerCri += skillValue;
                break;
            case PartnerSkillType.PartnerReg:
                currentPartnerAutoRevertHp += skillValue;
                break;
            case PartnerSkillType.PartnerCardDrop:
                currentPartnerCardDrop += skillValue;
                break;

            case PartnerSkillType.PartnerFireAtk:
                if (element == SeniaElement.fire)
                {
                    battlePartnerElementBuff += skillValue;
                }
                break;
            case PartnerSkillType.PartnerIceAtk:
                if (element == SeniaElement.ice)
                {
                    battlePartnerElementBuff += skillValue;
                }
                break;
            case PartnerSkillType.PartnerWindAtk:
                if (element == SeniaElement.wind)
                {
                    battlePartnerElementBuff += skillValue;
                }
                break;
            case PartnerSkillType.PartnerHolyAtk:
                if (element == SeniaElement.holy)
                {
                    battlePartnerElementBuff += skillValue;
                }
                break;
            case PartnerSkillType.PartnerDarkAtk:
                if (element == SeniaElement.dark)
                {
                    battlePartnerElementBuff += skillValue;
                }
                break;

            case PartnerSkillType.PartnerSkill01CD:
                currentPartnerSkill01CD += skillValue;
                break;
            case PartnerSkillType.PartnerSkill02CD:
                currentPartnerSkill02CD += skillValue;
                break;
            case PartnerSkillType.PartnerSkill03CD:
                currentPartnerSkill03CD += skillValue;
                break;
            case PartnerSkillType.PartnerSkill04CD:
                currentPartnerSkill04CD += skillValue;
                break;
            case PartnerSkillType.PartnerFairySP:
                currentPartnerFairySP += skillValue;
                break;
            case PartnerSkillType.PartnerBP:
                // PartnerBP ignores skillValue and asks the player data to recompute its BP cap.
                SeniaPlayerData.instance.UpdateBpMax();
                break;
        }
    }

    private void UpdatePartnerSkillCD()
    {
        // Rune slots 0 to 3 map to the Skill01 to Skill04 cooldown sums, and an ID of 0 means an
        // empty slot. The shared SkillData objects held in skillTable are what get updated.
        for (int i = 0; i < 4; ++i)
        {
            var skillID = seniaCharacterData.CurrentSkillRuneList[i];
            if (skillID == 0) continue;

            var data = skillTable[skillID];

            switch (i)
            {
                case 0:
                    data.SetPartnerSkillCD(currentPartnerSkill01CD);
                    break;
                case 1:
                    data.SetPartnerSkillCD(currentPartnerSkill02CD);
                    break;
                case 2:
                    data.SetPartnerSkillCD(currentPartnerSkill03CD);
                    break;
                case 3:
                    data.SetPartnerSkillCD(currentPartnerSkill04CD);
                    break;
            }
        }
    }

    /// <summary>
    /// 主動技能Buff效果
    /// </summary>
    /// <param name="data">技能表格資料</param>
    public void AddSkillData(SkillData data)
    {
        // Rune effect types other than these three are ignored.
        switch (data.rune_effect_type)
        {
            // Skill 0 buff effect
            case RuneEffectType.add_damage_add_cooldown:
                skill0Effect = true;
                break;
            //Dodge to change tap_1;
            case RuneEffectType.dodge_add_damage:
                // rune_value is used as the dodge window length in seconds.
                Timing.RunCoroutine(StartDodgeAddDamage(data.rune_value));
                break;
            //Defense check.
            case RuneEffectType.defense:
                // The entry stays until 2 seconds after the first hit that CalculateDamage reduces
                // with it.
                characterBuffList.Add(data);
                break;
        }
    }

    public void SetEnableAnimator(bool enable)
    {
        animator.enabled = enable;
    }

    public void SetSpeed(float speed)
    {
        animator.speed = speed;
    }

    public bool IsAnimatorIdleState()
    {
        // Checks layer 0 by state name rather than by hash.
        return animator.GetCurrentAnimatorStateInfo(0).IsName("anim_idle");
    }

    public void PlayIdle()
    {
        // Layer 0 at normalized time 0 restarts the state from the beginning, even if it is
        // already playing.
        animator.Play(HASH_IDLE, 0, 0);
    }

    public void PlayRun()
    {
        animator.Play(HASH_RUN, 0, 0);
    }

    public void PlayTapAtk_1()
    {
        // element is the main weapon's element as last set by UpdateWeaponElementBuff. Ice plays
        // the WATER state and none plays the NONE state.
        switch (element)
        {
            case SeniaElement.fire:
                animator.Play(HASH_TAPATK_FIRE_1, 0, 0);
                break;
            case SeniaElement.ice:
                animator.Play(HASH_TAPATK_WATER_1, 0, 0);
                break;
            case SeniaElement.wind:
                animator.Play(HASH_TAPATK_WIND_1, 0, 0);
                break;
            case SeniaElement.holy:
                animator.Play(HASH_TAPATK_HOLY_1, 0, 0);
                break;
            case SeniaElement.dark:
                animator.Play(HASH_TAPATK_DARK_1, 0, 0);
                break;
            default:
                animator.Play(HASH_TAPATK_NONE_1, 0, 0);
                break;
        }
    }

    public void PlayTapAtk_2()
    {
        switch (element)
        {
            case SeniaElement.fire:
                animator.Play(HASH_TAPATK_FIRE_2, 0, 0);
                break;
            case SeniaElement.ice:
                animator.Play(HASH_TAPATK_WATER_2, 0, 0);
                break;
            case SeniaElement.wind:
                animator.Play(HASH_TAPATK_WIND_2, 0, 0);
                break;
            case SeniaElement.holy:
                animator.Play(HASH_TAPATK_HOLY_2, 0, 0);
                break;
            case SeniaElement.dark:
                animator.Play(HASH_TAPATK_DARK_2, 0, 0);
                break;
            default:
                animator.Play(HASH_TAPATK_NONE_2, 0, 0);
                break;
        }
    }

    public void PlayTapAtk_3()
    {
        switch (element)
        {
            case SeniaElement.fire:
                animator.Play(HASH_TAPATK_FIRE_3, 0, 0);
                break;
            case SeniaElement.ice:
                animator.Play(HASH_TAPATK_WATER_3, 0, 0);
                break;
            case SeniaElement.wind:
                animator.Play(HASH_TAPATK_WIND_3, 0, 0);
                break;
            case SeniaElement.holy:
                animator.Play(HASH_TAPATK_HOLY_3, 0, 0);
                break;
            case SeniaElement.dark:
                animator.Play(HASH_TAPATK_DARK_3, 0, 0);
                break;
            default:
                animator.Play(HASH_TAPATK_NONE_3, 0, 0);
                break;
        }
    }

    public void PlaySkill_01()
    {
        // The flag is cleared here, so the alternate state plays for only one use after each
        // add_damage_add_cooldown rune.
        if (skill0Effect)
        {
            skill0Effect = false;
            animator.Play(HASH_SKILL01_1, 0, 0);
        }
        else
        {
            animator.Play(HASH_SKILL01, 0, 0);
        }
    }

    public void PlaySkill_01_Chain()
    {
        animator.Play(HASH_SKILL01_CHAIN, 0, 0);
    }

    public void PlaySkill_02_Chain()
    {
        animator.Play(HASH_SKILL02_CHAIN, 0, 0);
    }

    public void PlaySkill_01_Shadow()
    {
        animator.Play(HASH_SKILL01_SHADOW, 0, 0);
    }

    public void PlaySkill_02()
    {
        animator.Play(HASH_SKILL02, 0, 0);
    }

    public void PlaySkill_03()
    {
        Debug.LogError("fairy skill");
    }

    public void PlaySkill_04()
    {
        animator.Play(HASH_SKILL04, 0, 0);
    }

    /// <summary>
    /// 每秒回復 tp 十秒
    /// </summary>
    /// <param name="tpCount">回復量</param>
    public void FairyRevertTp(int tpCount)
    {
        // Keeps the latest handle so OnDisable can stop it.
        coroutineStartAutoRevertTpFairy = Timing.RunCoroutine(StartAutoRevrtTp(tpCount));
    }

    private IEnumerator<float> StartAutoRevrtTp(int tpCount)
    {
        // Ten ticks one second apart, with the first after a full second. tpCount 2 adds up to 20
        // TP over ten seconds, subject to the cap, and notifies the UI each tick.
        var count = 10;

        while (count > 0)
        {
            count--;
            yield return Timing.WaitForSeconds(1f);
            battleTP += tpCount;
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateTp, battleTP);
        }
    }

    /// <summary>
    /// 妖精技能，防 X% 十秒
    /// </summary>
    /// <param name="defPercent">X 百分比</param>
    public void FairyDef(float defPercent)
    {
        Timing.RunCoroutine(StartFairyDef(defPercent));
    }

    private IEnumerator<float> StartFairyDef(float defPercent)
    {
        // Converts the reduction into a damage multiplier, so 0.3 gives 0.7, which CalculateDamage
        // applies to every hit for ten seconds.
        fairyDefPercent = 1f - defPercent;

        yield return Timing.WaitForSeconds(10);

        fairyDefPercent = 1f;
    }

    /// <summary>
    /// 妖精技能，暴檊率 十秒
    /// </summary>
    /// <param name="cri">暴檊率</param>
    public void FairyCri(int cri)
    {
        Timing.RunCoroutine(StartFairyCri(cri));
    }

    private IEnumerator<float> StartFairyCri(int cri)
    {
        // Crit is recomputed immediately and again when the buff ends, so battleCri reflects
        // fairyCri only during the ten seconds.
        fairyCri = cri;
        UpdateCri();
        yield return Timing.WaitForSeconds(10);
        fairyCri = 0;
        UpdateCri();
    }

    private IEnumerator<float> StartDodgeAddDamage(float dodgeTime)
    {
        // The UI is told when the dodge window opens and closes. A hit inside the window is
        // absorbed by CalculateDamage.
        isDodgeAddDamage = true;
        EventManager.instance.SendEvent(EventManager.EventID.CharacterDodgeAtk, true);
        yield return Timing.WaitForSeconds(dodgeTime);
        isDodgeAddDamage = false;
        EventManager.instance.SendEvent(EventManager.EventID.CharacterDodgeAtk, false);
    }

    private void OnUpdatePartnerSkillBuff(params object[] args)
    {
        // element is refreshed first so partner element skills match the current weapon. RevertHP
        // then recomputes max HP and fully heals.
        UpdateWeaponElementBuff();
        UpdatePartnerSkillBuff();
        UpdateCri();
        RevertHP();
    }

    private void OnCharacterLevelup(params object[] args)
    {
        // Level-up and data-update events both run the full recomputation.
        UpdateCharacterData();
    }

    private void OnUpdateCharacterData(params object[] args)
    {
        UpdateCharacterData();
    }

    private IEnumerator<float> StartAutoRevrtHp()
    {
        while (true)
        {
            // Every 5 seconds, if the character is alive, heals 1% of max HP scaled by partner
            // regen. For example, max 1150 with regen 0.5 gives 17.
            yield return Timing.WaitForSeconds(5);

            if (battleHP > 0)
            {
                RevertHP((int)(battleHPMax * (1f + currentPartnerAutoRevertHp) * 0.01f));
            }
        }
    }

    private IEnumerator<float> StartAutoRevrtTp()
    {
        while (true)
        {
            // Every second, adds the player's auto TP regen through the capped setter and notifies
            // the UI. A regen of 0 or less does nothing.
            yield return Timing.WaitForSeconds(1);

            if (SeniaPlayerData.instance.characterAutoRevertTp > 0)
            {
                battleTP += SeniaPlayerData.instance.characterAutoRevertTp;
                EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateTp, battleTP);
            }
        }
    }
}
