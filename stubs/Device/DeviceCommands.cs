// The device's commands (screen, tap, type, ime, item, menu, back, start, pick, push, net, wait, quit),
// callable in-process: Execute takes one command line and returns what the device prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Norritor.PPM.Device
{
    public sealed class DeviceCommands
    {
        const int SettleMillis = 200;
        readonly string dataFolder;

        public DeviceCommands(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        /// <summary>Prepares the data folder, creates the app's Application and starts its launcher activity.</summary>
        public void Start()
        {
            Host.Initialize(Assembly.Load("Norritor.PPM.Mobile.Android"), dataFolder);
            Host.Launch();
            Host.WaitIdle(SettleMillis, 30000);
        }

        public string Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0) { return string.Empty; }
            try
            {
                return Run(words[0].Text.ToLowerInvariant(), words.Skip(1).ToList());
            }
            catch (Exception e)
            {
                return "error: " + e.Message;
            }
        }

        string Run(string command, List<(string Text, bool Quoted)> args)
        {
            switch (command)
            {
                case "screen":
                    return Host.RunOnUi(Describe);
                case "tap":
                    Need(args, 1, "tap ID [N] | tap \"Text\"");
                    Host.RunOnUi(() =>
                    {
                        Screen.Layout();
                        var view = args[0].Quoted ? null : Screen.Find(args[0].Text, args.Count > 1 ? int.Parse(args[1].Text, CultureInfo.InvariantCulture) : 0);
                        if (view != null) { Screen.Tap(view); }
                        else if (!Screen.TapText(args[0].Text)) { throw new ArgumentException("nothing to tap: " + args[0].Text); }
                    });
                    return Settle();
                case "type":
                    Need(args, 2, "type ID [N \"TEXT\"] | type ID TEXT");
                    // type ID N "TEXT": the n-th field with that id (the text quoted, so a leading number stays text).
                    bool nth = args.Count == 3 && args[2].Quoted && int.TryParse(args[1].Text, out _);
                    Host.RunOnUi(() =>
                    {
                        Screen.Layout();
                        Screen.Type(nth ? FindOrThrow(args[0].Text, int.Parse(args[1].Text, CultureInfo.InvariantCulture)) : FindOrThrow(args[0].Text),
                            nth ? args[2].Text : string.Join(" ", args.Skip(1).Select(a => a.Text)));
                    });
                    return Settle();
                case "item":
                    Need(args, 2, "item ID N");
                    Host.RunOnUi(() =>
                    {
                        Screen.Layout();
                        Screen.Choose(FindOrThrow(args[0].Text), int.Parse(args[1].Text, CultureInfo.InvariantCulture));
                    });
                    return Settle();
                case "menu":
                    Need(args, 1, "menu ID");
                    Host.RunOnUi(() =>
                    {
                        Screen.Layout();
                        if (!Screen.Menu(args[0].Text)) { throw new ArgumentException("no menu item " + args[0].Text); }
                    });
                    return Settle();
                case "back":
                    Host.Back();
                    return Settle();
                case "ime":
                    Need(args, 1, "ime ID");
                    // The keyboard's action key pressed in the field: its imeOptions action, Done when none is set.
                    Host.RunOnUi(() =>
                    {
                        Screen.Layout();
                        var field = FindOrThrow(args[0].Text) as TextView ?? throw new ArgumentException(args[0].Text + " is not a text field");
                        field.OnEditorAction(field.ImeOptions == Android.Views.InputMethods.ImeAction.Unspecified ? Android.Views.InputMethods.ImeAction.Done : field.ImeOptions);
                    });
                    return Settle();
                case "start":
                    Need(args, 1, "start Activity [key=value…]");
                    Host.StartByName(args[0].Text, Pairs(args.Skip(1)));
                    return Settle();
                case "pick":
                    Need(args, 1, "pick PATH");
                    if (!Host.AnswerPick(args[0].Text)) { throw new InvalidOperationException("nothing asks for a file"); }
                    return Settle();
                case "push":
                    Host.Push(Pairs(args));
                    return Settle();
                case "net":
                    Need(args, 1, "net on|off");
                    Host.SetConnected(args[0].Text == "on");
                    return Settle();
                case "wait":
                    int ms = args.Count > 0 ? int.Parse(args[0].Text, CultureInfo.InvariantCulture) : 500;
                    return Host.WaitIdle(ms, Math.Max(60000, ms * 4)) ? string.Empty : "error: the app did not settle";
                case "quit":
                    return string.Empty;
                default:
                    throw new ArgumentException("unknown command " + command);
            }
        }

        static string Settle()
        {
            Host.WaitIdle(SettleMillis, 30000);
            return string.Empty;
        }

        static void Need(List<(string Text, bool Quoted)> args, int count, string usage)
        {
            if (args.Count < count) { throw new ArgumentException("usage: " + usage); }
        }

        static View FindOrThrow(string idName, int n = 0) => Screen.Find(idName, n) ?? throw new ArgumentException("no view " + idName + " on screen");

        static Dictionary<string, string> Pairs(IEnumerable<(string Text, bool Quoted)> args)
        {
            var pairs = new Dictionary<string, string>();
            foreach (var (text, _) in args)
            {
                int eq = text.IndexOf('=');
                if (eq <= 0) { throw new ArgumentException("expected key=value: " + text); }
                pairs[text.Substring(0, eq)] = text.Substring(eq + 1);
            }
            return pairs;
        }

        /// <summary>Words of a command line; "double quotes" keep spaces.</summary>
        static List<(string Text, bool Quoted)> Split(string line)
        {
            var words = new List<(string, bool)>();
            int i = 0;
            line = line ?? string.Empty;
            while (i < line.Length)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) { i++; }
                if (i >= line.Length) { break; }
                var sb = new StringBuilder();
                bool quoted = false;
                while (i < line.Length && !char.IsWhiteSpace(line[i]))
                {
                    if (line[i] == '"')
                    {
                        quoted = true;
                        i++;
                        while (i < line.Length && line[i] != '"') { sb.Append(line[i++]); }
                        i++;
                    }
                    else { sb.Append(line[i++]); }
                }
                words.Add((sb.ToString(), quoted));
            }
            return words;
        }

        // ---- screen ----

        static string Describe()
        {
            Screen.Layout();
            var sb = new StringBuilder();
            var activity = Host.CurrentActivity;
            if (activity == null) { sb.AppendLine("activity: (none)"); }
            else
            {
                sb.AppendLine("activity: " + activity.GetType().Name);
                sb.AppendLine("title: " + (activity.Title ?? ""));
                List(sb, activity.ContentRoot, "");
            }
            foreach (var d in Host.ShownDialogs)
            {
                sb.AppendLine("dialog: " + d.GetType().Name + (d.Title != null ? "  title: " + d.Title : ""));
                if (d is AlertDialog a)
                {
                    if (a.Message != null) { sb.AppendLine("  message: " + a.Message); }
                    if (a.Items != null) { for (int i = 0; i < a.Items.Length; i++) { sb.AppendLine("  " + i + ". " + a.Items[i]); } }
                    if (a.ButtonTexts.Any()) { sb.AppendLine("  buttons: " + string.Join(" | ", a.ButtonTexts.Select(t => "\"" + t + "\""))); }
                }
                List(sb, d.Content, "  ");
            }
            foreach (var t in Host.TakeToasts()) { sb.AppendLine("toast: " + t); }
            foreach (var i in Host.OutgoingIntents) { sb.AppendLine("intent: " + Describe(i)); }
            foreach (var r in Host.PendingRequests) { sb.AppendLine("pick: " + r.Intent.Action + (r.Intent.Type != null ? " " + r.Intent.Type : "")); }
            foreach (var n in Host.Notifications) { sb.AppendLine("notification: " + n); }
            foreach (var e in Host.TakeErrors()) { sb.AppendLine("app error: " + e); }
            return sb.ToString().TrimEnd('\n', '\r');
        }

        static string Describe(Android.Content.Intent intent)
        {
            if (intent.Action == Android.Content.Intent.ActionChooser && intent.GetParcelableExtra(Android.Content.Intent.ExtraIntent) is Android.Content.Intent target)
            {
                return "chooser \"" + intent.GetStringExtra(Android.Content.Intent.ExtraTitle) + "\" " + target;
            }
            return intent.ToString();
        }

        static void List(StringBuilder sb, View root, string indent)
        {
            Walk(sb, root, indent);
        }

        static void Walk(StringBuilder sb, View view, string indent)
        {
            if (view.Visibility != ViewStates.Visible) { return; }
            string childIndent = indent;
            if (view.ListItemPosition >= 0)
            {
                sb.AppendLine(indent + "[" + view.ListItemPosition + "]");
                childIndent = indent + "  ";
                indent = childIndent;
            }
            var line = Line(view);
            if (line != null)
            {
                sb.AppendLine(indent + line);
                if (IsList(view)) { childIndent = indent + "  "; }
            }
            if (view is ViewGroup g && !(view is Spinner))
            {
                foreach (var c in g.Children.ToList()) { Walk(sb, c, childIndent); }
            }
        }

        static bool IsList(View v) => v is AdapterView || v is AndroidX.RecyclerView.Widget.RecyclerView || v is Google.Android.Material.Tabs.TabLayout
            || v is Google.Android.Material.BottomNavigation.BottomNavigationMenuView;

        static string Line(View v)
        {
            string id = Screen.IdName(v);
            string detail = Detail(v);
            if (id == null && detail == null) { return null; }
            var s = (id ?? "-") + "  " + v.GetType().Name;
            if (detail != null) { s += "  " + detail; }
            if (v.Selected) { s += "  (selected)"; }
            if (!v.Enabled) { s += "  (disabled)"; }
            return s;
        }

        static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

        static string Detail(View v)
        {
            switch (v)
            {
                case CompoundButton c:
                    return (c.Checked ? "[x] " : "[ ] ") + Quote(c.Text ?? "");
                case Spinner s:
                    var selected = s.SelectedItemPosition >= 0 && s.SelectedItemPosition < s.Count ? s.GetItemAtPosition(s.SelectedItemPosition)?.ToString() : null;
                    var items = Enumerable.Range(0, s.Count).Select(i => s.GetItemAtPosition(i)?.ToString());
                    return "selected: " + Quote(selected ?? "") + "  items: " + string.Join(" | ", items);
                case EditText e:
                    return string.IsNullOrEmpty(e.Text) ? "hint: " + Quote(e.Hint ?? "") : Quote(e.Text);
                case TextView t:
                    if (!string.IsNullOrEmpty(t.Text)) { return Quote(t.Text); }
                    return string.IsNullOrEmpty(t.Hint) ? null : "hint: " + Quote(t.Hint);
                case ImageView i:
                    if (i.Source == null) { return i.Background?.Source?.StartsWith("drawable/") == true ? "background: " + i.Background.Source : null; }
                    return "image: " + i.Source;
                case Android.Webkit.WebView w:
                    return w.Html != null ? "html: " + Quote(w.Title ?? "") + " (" + w.Html.Length + " chars)" + (w.Url != null && w.Url != "about:blank" ? " url: " + w.Url : "") : (w.Url == null ? null : "url: " + w.Url);
                case Google.Android.Material.BottomNavigation.BottomNavigationItemView b:
                    return (b.ItemData.IsChecked ? "[x] " : "[ ] ") + Quote(b.ItemData.Title ?? "");
                case DatePicker d:
                    return "date: " + d.DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case ProgressBar p:
                    return p.Indeterminate ? "busy" : "progress: " + p.Progress + "/" + p.Max;
                default:
                    var path = v.GetType().GetProperty("LoadedFile")?.GetValue(v)?.ToString();
                    return path == null ? null : "file: " + path;
            }
        }
    }
}
