using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MovementEffects;

/// <summary>
/// Persistent singleton that loads the game's tables. A table's text is the asset "Table/" + name
/// loaded through ResourceManager: CSV whose header row names the columns. Each row is keyed by its
/// first column and handed to the table's Setup, and the table is kept by name.
/// </summary>
public class TableManager : MonoBehaviour
{
    public enum TableID
    {
        item,
    }

    private const string PATH_TABLE = "Table/";

    private static TableManager m_instance;

    public static TableManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("TableManager").AddComponent<TableManager>();
            }
            return m_instance;
        }
    }

    private Dictionary<string, TableBase> dicLoadedTable = new Dictionary<string, TableBase>();
    private HashSet<string> loadingTableNames = new HashSet<string>();

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("TableManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "TableManager";
    }

    /// <summary>
    /// Loads the table once; a table that is already loaded, or being loaded, is not read again.
    /// </summary>
    public IEnumerator<float> StartLoadTable<T>(string tableName) where T : TableBase, new()
    {
        while (loadingTableNames.Contains(tableName))
        {
            yield return Timing.WaitForOneFrame;
        }
        if (dicLoadedTable.ContainsKey(tableName))
            yield break;

        loadingTableNames.Add(tableName);
        string text = null;
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(ResourceManager.instance.StartLoad(PATH_TABLE + tableName, (UnityEngine.Object obj) =>
        {
            TextAsset textAsset = obj as TextAsset;
            if (textAsset != null)
                text = textAsset.text;
        })));
        loadingTableNames.Remove(tableName);

        if (text == null)
        {
            Debug.LogError("StartLoadTable: can't load table, tableName=" + tableName);
            yield break;
        }

        T table = new T();
        table.Setup(ParseCsv(text));
        dicLoadedTable[tableName] = table;
    }

    /// <summary>
    /// Drops the loaded table and reads it again, so names localized in Setup follow the language.
    /// </summary>
    public IEnumerator<float> StartReloadTable<T>(string tableName) where T : TableBase, new()
    {
        dicLoadedTable.Remove(tableName);
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartLoadTable<T>(tableName)));
    }

    public void LoadTable<T>(string tableName, Action<string, T> onLoaded) where T : TableBase, new()
    {
        Timing.RunCoroutine(StartLoadTableWithCallback(tableName, onLoaded));
    }

    private IEnumerator<float> StartLoadTableWithCallback<T>(string tableName, Action<string, T> onLoaded) where T : TableBase, new()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartLoadTable<T>(tableName)));
        if (onLoaded != null)
            onLoaded(tableName, GetLoadedTable<T>(tableName));
    }

    public T GetLoadedTable<T>(string tableName) where T : TableBase
    {
        TableBase table;
        if (dicLoadedTable.TryGetValue(tableName, out table))
            return table as T;
        Debug.LogError("GetLoadedTable: table is not loaded, tableName=" + tableName);
        return null;
    }

    public T GetLoadedTable<T>(int tableId) where T : TableBase
    {
        return GetLoadedTable<T>(((TableID)tableId).ToString());
    }

    /// <summary>
    /// Rows keyed by their first column, each a map from column name to cell text. A quoted cell
    /// may hold commas, line breaks and doubled quotes.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString());
                cell.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\uFEFF') cell.Append(c);
        }
        row.Add(cell.ToString());
        rows.Add(row);

        Dictionary<string, Dictionary<string, string>> dicTableObj = new Dictionary<string, Dictionary<string, string>>();
        List<string> header = rows[0];
        for (int r = 1; r < rows.Count; r++)
        {
            if (rows[r].Count == 1 && rows[r][0].Length == 0)
                continue;
            Dictionary<string, string> obj = new Dictionary<string, string>();
            for (int c = 0; c < header.Count; c++)
            {
                obj[header[c]] = c < rows[r].Count ? rows[r][c] : "";
            }
            dicTableObj[rows[r][0]] = obj;
        }
        return dicTableObj;
    }
}
