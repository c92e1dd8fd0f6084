// Stand-in for the game's ranking functions server (host functions.example): prodUpdateUserInfo
// stores a player's entry for the day, prodGetRanking answers a day's ranking computed from the
// stored entries. Entries are kept in functions_server.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameServer
{
    internal static class FunctionsServer
    {
        internal const string HostName = "functions.example";

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "functions_server.json"); } }

        /// <summary>Stored entries: local date ("yyyy-MM-dd") -> userId -> the entry as the game sent it.</summary>
        static JObject Load() { return File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject(); }

        internal static (int, string) Handle(string method, string pathAndQuery, string body)
        {
            int q = pathAndQuery.IndexOf('?');
            string path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
            var query = new Dictionary<string, string>();
            if (q >= 0)
                foreach (var pair in pathAndQuery.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            if (path == "/prodUpdateUserInfo" && method == "POST") return UpdateUserInfo(body);
            if (path == "/prodGetRanking" && method == "GET") return GetRanking(query);
            return (404, "Not Found");
        }

        static (int, string) UpdateUserInfo(string body)
        {
            JObject entry;
            try { entry = JObject.Parse(body ?? ""); }
            catch (JsonException) { return (400, "Bad Request"); }
            string userId = (string)entry["userId"];
            if (string.IsNullOrEmpty(userId)) return (400, "Bad Request: userId");
            var data = Load();
            string day = DateTime.Now.ToString("yyyy-MM-dd");
            var entries = data[day] as JObject;
            if (entries == null) data[day] = entries = new JObject();
            entries[userId] = entry;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, data.ToString(Formatting.Indented));
            return (200, "OK");
        }

        /// <summary>The ranking of the day dayOffset days back, by score (order desc or asc); a player marked cheater is answered a block.</summary>
        static (int, string) GetRanking(Dictionary<string, string> query)
        {
            string userId, order, offsetText;
            int dayOffset;
            if (!query.TryGetValue("userId", out userId) || !query.TryGetValue("order", out order) || (order != "desc" && order != "asc")
                || !query.TryGetValue("dayOffset", out offsetText) || !int.TryParse(offsetText, out dayOffset))
                return (400, "Bad Request");
            var entries = Load()[DateTime.Now.AddDays(-dayOffset).ToString("yyyy-MM-dd")] as JObject ?? new JObject();
            var own = entries[userId] as JObject;
            if (own != null && (bool?)own["cheater"] == true)
                return (200, JsonConvert.SerializeObject(new { block = "cheater" }));
            var list = entries.Properties().Select(p => (JObject)p.Value).Where(e => (bool?)e["cheater"] != true);
            list = order == "desc" ? list.OrderByDescending(e => (int?)e["score"] ?? 0) : list.OrderBy(e => (int?)e["score"] ?? 0);
            return (200, new JObject { { "rankGroup", "1" }, { "list", new JArray(list) } }.ToString(Formatting.None));
        }
    }
}
