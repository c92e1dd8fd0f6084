// Stand-in for the game's payment log server (host payment-log.example): prodSavePaymentInfo stores
// each log it is sent in payment_log_server.json under Application.persistentDataPath and answers OK.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameServer
{
    internal static class PaymentLogServer
    {
        internal const string HostName = "payment-log.example";

        internal static (int, string) Handle(string method, string pathAndQuery, string body)
        {
            if (pathAndQuery != "/prodSavePaymentInfo") return (404, "Not Found");
            if (method != "POST") return (405, "Method Not Allowed");
            JObject entry;
            try { entry = JObject.Parse(body ?? ""); }
            catch (JsonException) { return (400, "Bad Request"); }
            string file = Path.Combine(Application.persistentDataPath, "payment_log_server.json");
            var logs = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
            logs.Add(entry);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, logs.ToString(Formatting.Indented));
            return (200, "OK");
        }
    }
}
