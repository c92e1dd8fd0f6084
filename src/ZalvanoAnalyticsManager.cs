/*
 * Holds event and parameter name constants for analytics, and a single manager object that
 * persists across scenes. Static entry points cover ad rewards, the prologue, chests, level-ups,
 * partners, the home top, skills, realms, areas, maps and tutorials. Generic LogEvent overloads
 * take one typed parameter or an array of Firebase Analytics Parameter values. The instance getter
 * creates the object on first access, and Awake keeps the first copy across scene loads.
 */
using Firebase.Analytics;
using UnityEngine;

public class ZalvanoAnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Private constants are event names. The public ones beside them are exposed so other classes
    /// can use them as values or parameter names.
    /// </summary>
    private const string ADS_REWARD = "ads_reward";
    public const string ADS_REWARD_VIOLET = "violet";
    public const string ADS_REWARD_SP5X = "sp5x";
    public const string ADS_REWARD_SP1X = "sp1x";

    private const string CLEAR_PROLOGUE = "clear_prologue";

    private const string GET_CHEST = "get_chest";
    private const string GET_CHEST_ITEMID = "item_id";

    private const string SET_PARTNER = "set_partner";
    private const string SET_PARTNER_PARTNERID = "partner_id";

    private const string HOMETOP = "hometop";
    public const string HOMETOP_INDEXSET_ID_CHARA = "chara";
    public const string HOMETOP_INDEXSET_ID_BG = "background";

    private const string SET_SKILL = "set_skill";
    public const string SET_SKILL_ID = "skill_id";

    private const string GOD_REALM = "god_realm";
    /// <summary>
    /// GOD_REALM and REALM use the same "enter" and "clear" values; only the event name tells them
    /// apart.
    /// </summary>
    public const string GOD_REALM_ENTER = "enter";
    public const string GOD_REALM_CLEAR = "clear";

    private const string REALM = "realm";
    public const string REALM_TRIGGER = "trigger";
    public const string REALM_ENTER = "enter";
    public const string REALM_CLEAR = "clear";

    private const string AREA_COMPLETE = "area_complete";
    public const string AREA_COMPLETE_AREAID = "area_id";
    public const string AREA_COMPLETE_MAPID = "map_id";

    private const string TUTORIAL = "tutorial";
    public const string TUTORIAL_BEGIN = "begin";
    public const string TUTORIAL_COMPLETE = "complete";

    private static ZalvanoAnalyticsManager m_instance;

    public static ZalvanoAnalyticsManager instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject instance = new GameObject("ZalvanoAnalyticsManager");
                m_instance = instance.AddComponent<ZalvanoAnalyticsManager>();
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        // A later copy logs a warning and destroys its game object, leaving the first instance in
        // place.
        if ((m_instance != null) && (m_instance != this))
        {
            Debug.LogWarning("ZalvanoAnalyticsManager has been instantiated.");
            GameObject.Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "ZalvanoAnalyticsManager";
    }

    public void LogTest(string parameterName)
    {

    }

    public static void LogAdsReward(string parameterValue)
    {

    }

    public static void LogAdsReward(string parameterName, int parameterValue)
    {

    }

    public static void LogClearPrologue(string parameterName)
    {
  
    }

    public static void LogGetChest(string parameterValue)
    {
  
    }

    public static void LogLevelup(int parameterValue)
    {

    }

    public static void LogSetPartner(string parameterValue)
    {
  
    }

    public static void LogHometop(string parameterName, string parameterValue)
    {

    }

    public static void LogSetSkill(string parameterValue)
    {
  
    }

    public static void LogGodRealm(string parameterName, string parameterValue)
    {

    }

    public static void LogRealm(string parameterName, string parameterValue)
    {

    }

    public static void LogArea(string parameterValue)
    {
   
    }
    public static void LogMap(string parameterValue)
    {

    }

    public static void LogTutorial(string parameterName, string parameterValue)
    {  
        
    }

    public static void LogEvent(string name)
    {

    }

    public static void LogEvent(string name, string parameterName, int parameterValue)
    {

    }

    public static void LogEvent(string name, string parameterName, long parameterValue)
    {

    }

    public static void LogEvent(string name, string parameterName, double parameterValue)
    {

    }

    public static void LogEvent(string name, string parameterName, string parameterValue)
    {

    }

    public static void LogEvent(string name, params Parameter[] parameters)
    {
 
    }

    /// <summary>
    /// Writes one name, parameter and value triple as a single warning line.
    /// </summary>
    private static void DebugLog(string name, string parameterName, object parameterValue)
    {
        Debug.LogWarningFormat("ZalvanoAnalyticsManager: name={0}, parameterName={1}, parameterValue={2}", name, parameterName, parameterValue);
    }

    /// <summary>
    /// The array is passed as one format argument, so the line shows the array's type name rather
    /// than its items.
    /// </summary>
    private static void DebugLog(string name, params Parameter[] parameters)
    {
        Debug.LogWarningFormat("ZalvanoAnalyticsManager: name={0}, parameters={1}", name, parameters);
    }
}
