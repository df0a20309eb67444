// Stand-in for the reports server that the game's bug and log reports are posted to: it keeps
// every report it receives, in memory, and answers that it took it.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Reports
{
    public class ReportsServer
    {
        public const string Host = "reports.example";

        public static readonly ReportsServer Default = new ReportsServer();

        /// <summary>The reports received, oldest first: each report's fields as posted.</summary>
        public readonly List<Dictionary<string, byte[]>> Received = new List<Dictionary<string, byte[]>>();

        /// <summary>A report posted to api/issue/add is kept and answered with a true result.</summary>
        public byte[] Answer(string path, WWWForm form)
        {
            if (path != "api/issue/add" || form == null || !form.fields.ContainsKey("title"))
                return null;
            lock (Received)
                Received.Add(form.fields.ToDictionary(field => field.Key, field => field.Value));
            return Encoding.UTF8.GetBytes("{\"result\": true}");
        }
    }
}
