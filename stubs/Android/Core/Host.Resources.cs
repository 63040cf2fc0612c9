// Stand-in for the Android platform: the resource table (the app's generated Resource class read by
// reflection) and the values XML (strings, colours) under Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.StandIn
{
    public static class ResourceTable
    {
        static readonly object gate = new object();
        static Assembly app;
        static Dictionary<string, Dictionary<string, object>> byName;
        static Dictionary<int, (string Kind, string Name)> byId;
        static Dictionary<(string, string), XElement> values;

        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        public static string ResDir => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Reset(Assembly appAssembly)
        {
            lock (gate)
            {
                app = appAssembly;
                byName = null;
                byId = null;
                values = null;
            }
        }

        static Type FindResourceClass()
        {
            var candidates = new List<Assembly>();
            if (app != null) { candidates.Add(app); }
            candidates.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (var a in candidates)
            {
                var t = a.GetType("Norritor.PPM.Mobile.Android.Resource");
                if (t != null) { return t; }
            }
            return null;
        }

        static void Load()
        {
            lock (gate)
            {
                if (byName != null) { return; }
                var names = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
                var ids = new Dictionary<int, (string, string)>();
                var res = FindResourceClass();
                foreach (var nested in res?.GetNestedTypes() ?? Type.EmptyTypes)
                {
                    var map = new Dictionary<string, object>(StringComparer.Ordinal);
                    names[nested.Name] = map;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        var v = f.GetValue(null);
                        map[f.Name] = v;
                        // Aliases point at the same id: keep the first (lower-case, aapt's) name for the reverse lookup.
                        if (v is int i && nested.Name != "Styleable" && (!ids.TryGetValue(i, out var known) || (known.Item2 != known.Item2.ToLowerInvariant() && f.Name == f.Name.ToLowerInvariant())))
                        {
                            ids[i] = (nested.Name, f.Name);
                        }
                    }
                }
                byId = ids;
                byName = names;
            }
        }

        static string KindOf(string xmlKind)
        {
            switch (xmlKind)
            {
                case "+id": case "id": return "Id";
                case "attr": return "Attribute";
                case "dimen": return "Dimension";
                default: return char.ToUpperInvariant(xmlKind[0]) + xmlKind.Substring(1);
            }
        }

        /// <summary>The int of Resource.{kind}.{name}; 0 when there is none.</summary>
        public static int Id(string kind, string name)
        {
            Load();
            if (byName.TryGetValue(kind, out var map) || (kind == "Attribute" && byName.TryGetValue("Attr", out map)))
            {
                if (map.TryGetValue(name, out var v) && v is int i) { return i; }
                // Names also match here regardless of case, whereas Android matches resource names
                // case for case.
                var hit = map.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
                if (hit.Value is int j) { return j; }
            }
            return 0;
        }

        /// <summary>The int[] of Resource.Styleable.{name}, or null.</summary>
        public static int[] Styleable(string name)
        {
            Load();
            return byName.TryGetValue("Styleable", out var map) && map.TryGetValue(name, out var v) ? v as int[] : null;
        }

        /// <summary>Kind and name of a resource int, e.g. ("Id", "login_button"); null when unknown.</summary>
        public static (string Kind, string Name)? Lookup(int id)
        {
            Load();
            return byId.TryGetValue(id, out var r) ? r : ((string, string)?)null;
        }

        public static string Name(int id) => Lookup(id)?.Name;

        /// <summary>A reference like "@string/x" or "@+id/y": its kind and name; null for a literal.</summary>
        public static (string Kind, string Name)? ParseRef(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@' || !value.Contains('/')) { return null; }
            var slash = value.IndexOf('/');
            var kind = value.Substring(1, slash - 1);
            if (kind.StartsWith("android:")) { kind = kind.Substring(8); }
            return (KindOf(kind), value.Substring(slash + 1));
        }

        public static int Resolve(string reference)
        {
            var r = ParseRef(reference);
            return r == null ? 0 : Id(r.Value.Kind, r.Value.Name);
        }

        public static string LayoutPath(string name)
        {
            var path = Path.Combine(ResDir, "layout", name + ".xml");
            // A layout missing under its exact name is tried again in lower case, which Android's
            // resource lookup does not do.
            if (!File.Exists(path)) { path = Path.Combine(ResDir, "layout", name.ToLowerInvariant() + ".xml"); }
            return path;
        }

        public static string MenuPath(string name)
        {
            var path = Path.Combine(ResDir, "menu", name + ".xml");
            // Menus get the same lower-case retry as layouts.
            if (!File.Exists(path)) { path = Path.Combine(ResDir, "menu", name.ToLowerInvariant() + ".xml"); }
            return path;
        }

        static XElement Value(string kind, string name)
        {
            lock (gate)
            {
                if (values == null)
                {
                    values = new Dictionary<(string, string), XElement>();
                    var dir = Path.Combine(ResDir, "values");
                    if (Directory.Exists(dir))
                    {
                        foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                var n = (string)e.Attribute("name");
                                if (n == null) { continue; }
                                var k = e.Name.LocalName == "item" ? (string)e.Attribute("type") ?? "item" : e.Name.LocalName;
                                values[(KindOf(k), n)] = e;
                            }
                        }
                    }
                }
                return values.TryGetValue((kind, name), out var v) ? v : null;
            }
        }

        /// <summary>Resolves "@string/x" (and other value references) to text; a literal stays as it is.</summary>
        public static string Text(string value)
        {
            for (int depth = 0; depth < 8; depth++)
            {
                var r = ParseRef(value);
                if (r == null) { break; }
                var e = Value(r.Value.Kind, r.Value.Name);
                if (e == null) { return value; }
                value = Unescape(e.Value);
            }
            return value;
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') { s = s.Substring(1, s.Length - 2); }
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
        }

        public static string GetString(int id)
        {
            var r = Lookup(id);
            if (r == null) { throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x")); }
            var e = Value("String", r.Value.Name) ?? Value("String", r.Value.Name.ToLowerInvariant());
            // A known id with no string value gives the resource name itself, where Android throws
            // NotFoundException.
            return e == null ? r.Value.Name : Text(Unescape(e.Value));
        }

        /// <summary>The ARGB of a colour resource or literal ("#rgb", "#argb", "#rrggbb", "#aarrggbb", "@color/x").</summary>
        public static int Color(string value)
        {
            for (int depth = 0; depth < 8 && value != null && value.StartsWith("@"); depth++)
            {
                var r = ParseRef(value);
                if (r == null) { break; }
                // Any colour reference named white, black or transparent gives a fixed value here,
                // even the app's own @color/white from the values files, whereas Android reads an
                // app colour from its resources and fixes only the android: ones.
                if (r.Value.Name == "white") { return unchecked((int)0xFFFFFFFF); }
                if (r.Value.Name == "black") { return unchecked((int)0xFF000000); }
                if (r.Value.Name == "transparent") { return 0; }
                value = Value("Color", r.Value.Name)?.Value.Trim();
            }
            return ParseColor(value);
        }

        public static int ColorOf(int id)
        {
            var r = Lookup(id);
            return r == null ? 0 : Color("@color/" + r.Value.Name);
        }

        public static int ParseColor(string s)
        {
            if (string.IsNullOrEmpty(s) || s[0] != '#') { throw new ArgumentException("Unknown color " + s); }
            var hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) { hex = string.Concat(hex.Select(c => new string(c, 2))); }
            uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length == 6) { v |= 0xFF000000; }
            else if (hex.Length != 8) { throw new ArgumentException("Unknown color " + s); }
            return unchecked((int)v);
        }

        public static Stream OpenAsset(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", name));
        }
    }
}
