// Stand-in for the app's API server: the store, seed tables from data/*.json plus what users send, kept in a JSON file.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PestAppServer
{
    public class Store
    {
        /// <summary>Tables filled by what the app sends; they live in the state file, not in the seed data.</summary>
        private static readonly string[] UserTables = { "users", "filters", "favourites", "treatments", "supportRequests", "ppmVideos", "devices", "notificationReads", "exceptions", "webJobs" };

        private readonly Dictionary<string, JsonArray> tables = new Dictionary<string, JsonArray>(StringComparer.OrdinalIgnoreCase);
        private readonly string statePath;
        private bool changed;

        public Store(string dataDir, string stateDir)
        {
            this.DataDir = dataDir;
            this.UploadDir = Path.Combine(stateDir, "uploads");
            Directory.CreateDirectory(this.UploadDir);
            foreach (var file in Directory.GetFiles(dataDir, "*.json"))
            {
                // Each seed file is {"About": "...", "Rows": [...]}; the table is named after the file.
                this.tables[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file))["Rows"].AsArray();
            }
            this.statePath = Path.Combine(stateDir, "state.json");
            if (File.Exists(this.statePath))
            {
                foreach (var table in JsonNode.Parse(File.ReadAllText(this.statePath)).AsObject())
                {
                    this.tables[table.Key] = table.Value.DeepClone().AsArray();
                }
            }
        }

        public string DataDir { get; }
        public string UploadDir { get; }

        public JsonArray Table(string name) => this.tables.TryGetValue(name, out var rows) ? rows : this.tables[name] = new JsonArray();

        public IEnumerable<JsonObject> Rows(string name) => this.Table(name).OfType<JsonObject>();

        public void Changed() => this.changed = true;

        public void SaveIfChanged()
        {
            if (!this.changed)
            {
                return;
            }
            var state = new JsonObject();
            foreach (var name in UserTables)
            {
                state[name] = this.Table(name).DeepClone();
            }
            // Written aside and moved in, so that a reader never sees a half-written file.
            File.WriteAllText(this.statePath + ".tmp", state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(this.statePath + ".tmp", this.statePath, true);
            this.changed = false;
        }

        /// <summary>Live rows of a table as the request's country sees them: rows naming another country are left out.</summary>
        public IEnumerable<JsonObject> Visible(string name, Ctx c)
        {
            var countryId = Int(c.Country?["Id"]);
            return this.Rows(name).Where(x => x["IsDeleted"]?.GetValue<bool>() != true
                && (countryId == null || Int(x["CountryId"]) == null || Int(x["CountryId"]) == countryId));
        }

        /// <summary>
        /// The "changes since" envelope: rows modified after lastUpdate (to the second) and the ids of every live row.
        /// </summary>
        public JsonObject Since(IEnumerable<JsonObject> rows, string key, string lastUpdate, bool single = false)
        {
            var since = ParseDate(lastUpdate);
            var list = rows.ToList();
            var result = list.Where(x => Date(x["ModifiedOn"]) > since).ToList();
            return new JsonObject
            {
                ["Result"] = single ? result.FirstOrDefault()?.DeepClone() : Json.Array(result),
                ["ActiveEntities"] = new JsonArray(list.Select(x => (JsonNode)Int(x[key])).ToArray())
            };
        }

        public int NextId(string name, string key = "Id") => this.Rows(name).Select(x => Int(x[key]) ?? 0).DefaultIfEmpty(0).Max() + 1;

        public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        public static int? Int(JsonNode node)
        {
            if (node is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out long l)) return (int)l;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            }
            return null;
        }

        public static bool Eq(JsonNode node, string text) => string.Equals(node?.ToString().Trim(), text?.Trim(), StringComparison.OrdinalIgnoreCase);

        public static DateTime Date(JsonNode node) => DateTime.TryParse(node?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d)
            ? d.AddTicks(-(d.Ticks % TimeSpan.TicksPerSecond)) : DateTime.MinValue;

        /// <summary>
        /// Reads the app's lastUpdate: "empty" or blank mean everything; else dd-MMM-yyyy HH:mm:ss in the device's
        /// culture, or any date form .NET reads.
        /// </summary>
        public static DateTime ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || text.Equals("empty", StringComparison.OrdinalIgnoreCase))
            {
                return DateTime.MinValue;
            }
            foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.CurrentCulture }.Concat(CultureInfo.GetCultures(CultureTypes.SpecificCultures)))
            {
                if (DateTime.TryParseExact(text, "dd-MMM-yyyy HH:mm:ss", culture, DateTimeStyles.None, out var d) || DateTime.TryParse(text, culture, DateTimeStyles.None, out d))
                {
                    return d;
                }
            }
            return DateTime.MinValue;
        }
    }
}
