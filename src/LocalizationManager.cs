/*
 * Holds the game's current language and looks up translated strings in the localization table. A
 * lazily created, persistent singleton resolves the language in Awake and starts a coroutine that
 * loads the table. IsInitialized turns true only once the table dictionary is non-null, and other
 * managers wait on that flag before using it. SetLanguage saves the choice in PlayerPrefs and
 * broadcasts UpdateLocalizationText so text components refresh.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MovementEffects;

public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager m_instance;
    private const string PLAYERPREFS_KEY_LANGUAGE = "LocalizationManager.language";

    public bool IsInitialized = false;

    public Language CurrentLanguage = Language.Default;
    /// <summary>
    /// Static dictionary keyed by localization id, filled once by StartLoadTable and shared by
    /// every lookup.
    /// </summary>
    private static Dictionary<string, LocalizationData> localizationTable;

    public static LocalizationManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("LocalizationManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "LocalizationManager";

        // The language is resolved before the table loads, so CurrentLanguage is usable while
        // GetString still returns raw ids.
        CurrentLanguage = GetSystemDefaultLanguage();

        Timing.RunCoroutine(StartLoadTable());
    }

    private IEnumerator<float> StartLoadTable()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartLoadTable<LocalizationTable>("localization")));

        localizationTable = TableManager.instance.GetLoadedTable<LocalizationTable>("localization").dicTableData;
        if(localizationTable != null)
            IsInitialized = true;
    }

    public void SetLanguage(Language lang)
    {
        CurrentLanguage = lang;
        // Saved under the same key that GetSystemDefaultLanguage reads on the next launch.
        PlayerPrefs.SetInt(PLAYERPREFS_KEY_LANGUAGE, (int)CurrentLanguage);

        EventManager.instance.SendEvent(EventManager.EventID.UpdateLocalizationText);
    }

    /// <summary>
    /// Returns the id itself when not initialized or when the id is missing, so untranslated keys
    /// show up as raw ids. Languages outside the five cases, such as Default, fall back to English.
    /// </summary>
    public string GetString(string id, bool formatted = false)
    {
        if(IsInitialized == false)
        {
            Debug.LogWarning("LocalizationManager is not initialized");
            return id;
        }

        LocalizationData data = null;
        if(localizationTable.TryGetValue(id,out data))
        {
            switch (CurrentLanguage)
            {
                case Language.Chinese_TW:
                    return FormatString(data.chinese_tw, formatted);
                case Language.Chinese_CN:
                    return FormatString(data.chinese_cn, formatted);
                case Language.Japanese:
                    return FormatString(data.japanese, formatted);
                case Language.English:
                    return FormatString(data.english, formatted);
                case Language.Korean:
                    return FormatString(data.korean, formatted);
            }
            return FormatString(data.english, formatted);
        }

        return id;
    }

    private string FormatString(string str, bool formatted)
    {
        // Turns the two-character sequence backslash-n stored in the table into a real newline,
        // e.g. "A\nB" as written in the data becomes two lines.
        if (formatted)
        {
            return str.Replace("\\n", "\n");
        }
        return str;
    }

    /// <summary>
    /// Priority: a language set in the inspector, then the saved PlayerPrefs value, then the device
    /// language. Plain Chinese maps to Chinese_TW and unsupported device languages map to English.
    /// </summary>
    private Language GetSystemDefaultLanguage()
    {
        if (CurrentLanguage != Language.Default)
        {
            Debug.Log("use specified language, currentLanguage=" + CurrentLanguage);
            return CurrentLanguage;
        }

        if (PlayerPrefs.HasKey(PLAYERPREFS_KEY_LANGUAGE))
        {
            CurrentLanguage = (Language)PlayerPrefs.GetInt(PLAYERPREFS_KEY_LANGUAGE);
            Debug.Log("use player setting language, currentLanguage=" + CurrentLanguage);
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.Chinese:
                    CurrentLanguage = Language.Chinese_TW;
                    break;
                case SystemLanguage.ChineseSimplified:
                    CurrentLanguage = Language.Chinese_CN;
                    break;
                case SystemLanguage.Japanese:
                    CurrentLanguage = Language.Japanese;
                    break;
                case SystemLanguage.English:
                    CurrentLanguage = Language.English;
                    break;
                case SystemLanguage.Korean:
                    CurrentLanguage = Language.Korean;
                    break;
                default:

                    CurrentLanguage = Language.English;

                    break;
            }

            Debug.Log("use system language, currentLanguage=" + CurrentLanguage);
        }
        return CurrentLanguage;
    }
}
