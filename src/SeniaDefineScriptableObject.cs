/*
 * A settings asset reached through a lazy static instance. The first get loads it from Resources
 * under the name below, and later gets reuse it. The fields have no initialisers, so every value
 * comes from the asset. If the asset is missing, the load returns null and each later get tries
 * again.
 */
using UnityEngine;

/// <summary>
/// The game's settings asset (Resources "SeniaDefine"): costs, limits, timings and the debug and
/// tutorial switches. Loaded once on first access.
/// </summary>
public class SeniaDefineScriptableObject : ScriptableObject
{
    private const string PATH_ASSET = "SeniaDefine";

    private static SeniaDefineScriptableObject m_instance;

    public static SeniaDefineScriptableObject instance
    {
        get
        {
            // Unity's null check is also true for a destroyed asset, so a destroyed asset is
            // loaded again.
            if (m_instance == null)
            {
                m_instance = Resources.Load<SeniaDefineScriptableObject>(PATH_ASSET);
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Header only adds a label in the inspector and does not change how the fields are saved.
    /// </summary>
    [Header("Debug")]
    public bool BattleSceneDebugMode;
    public bool BattleSceneDebugMode2;
    public bool RealmDebugReachAmount;
    public bool IgnoreTutorial;
    public bool DialogIgnoreMode;

    [Header("Tutorial")]
    public int Tutiroal_Attack_AreaID;
    public int Tutiroal_FreeGhara_AreaID;
    public int Tutiroal_FreeMoonMoon_AreaID;
    public int Tutiroal_Realm_AreaID;

    [Header("Battle")]
    public int battleAtkTp;
    public int battleCriTp;
    public float battleCharacterAtkTime;
    public Vector2 damageRandomRange;
    public float fairyAtkMultiplier;
    public Vector2 fairyRandomAppearTime;
    public Vector2 fairyRandomHideTime;
    public float QuestClearPauseTime;
    public Vector2 AdsRewardTime;
    public int continueCost;
    public int spSoundCounterMod;
    public Vector3 battleShakeCameraParamLow;
    public Vector3 battleShakeCameraParamMedium;
    public Vector3 battleShakeCameraParamHigh;

    /// <summary>
    /// Each cost pair here is a Vector2, set per field on the asset.
    /// </summary>
    [Header("Player")]
    public int bpMax;
    public int bpRecoverTime;
    public Vector2 bpRecovberCost;
    public int bagSpaceMAX;
    public Vector2 bagSpaceCost;

    [Header("Shop")]
    public int gachaCost;
    public int chestCountProtect;

    /// <summary>
    /// These three costs are long, while the costs above are int.
    /// </summary>
    [Header("Ranking")]
    public long rankChallengeCost;
    public long rankChangeFlagCost;
    public long rankChangeNameCost;
}
