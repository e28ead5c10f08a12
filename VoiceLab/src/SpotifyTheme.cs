/*
 * Themes the desktop Spotify client by rewriting its xpui.spa zip so that index.html loads an
 * extra stylesheet built from a SpotifyLook. Apply closes the player, keeps an untouched backup of
 * the archive, builds a new archive from that backup, swaps it in and restarts the player. Restore
 * copies the backup back. Whether a theme is in place is read from the presence of the marker
 * entry in the archive.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace VoiceLab
{
    public static class SpotifyTheme
    {
        public static bool Installed { get { return File.Exists(Exe) && File.Exists(Spa); } }
        public static string Version { get { return Installed ? FileVersionInfo.GetVersionInfo(Exe).ProductVersion : ""; } }
        /// <summary>
        /// Detection relies only on the marker entry inside the archive, not on the backup file.
        /// </summary>
        public static bool Applied { get { return Installed && Contains(Spa); } }
        public static bool Running { get { return Process.GetProcessesByName("Spotify").Any(); } }

        static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Spotify");
        static readonly string Exe = Path.Combine(Folder, "Spotify.exe");
        static readonly string Spa = Path.Combine(Folder, "Apps", "xpui.spa");
        static readonly string Backup = Spa + ".voicelab";
        const string Marker = "voicelab.css";

        public static bool IsColor(string c)
        {
            int rgb;
            return c != null && c.Length == 7 && c[0] == '#'
                && int.TryParse(c.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
        }

        static bool Contains(string spa)
        {
            // A file that is not a valid zip counts as not themed
            try
            {
                using (ZipArchive z = ZipFile.OpenRead(spa)) return z.GetEntry(Marker) != null;
            }
            catch (InvalidDataException) { return false; }
        }

        /// <summary>
        /// The player must be closed before the archive is replaced. Apply restarts it even if it
        /// was not running before.
        /// </summary>
        public static void Apply(SpotifyLook look)
        {
            if (!Installed) throw new InvalidOperationException("Spotify (version classique pour Windows) n'est pas installé sur ce PC.");
            Close();
            if (!Contains(Spa)) File.Copy(Spa, Backup, true);       // only the first time: the original is what gets restored
            // The new archive is built beside the original and copied over it only once complete,
            // so a build failure leaves the current archive in place.
            string brewed = Spa + ".tmp";
            Build(Backup, brewed, Css(look));
            File.Copy(brewed, Spa, true);
            File.Delete(brewed);
            Start();
        }

        /// <summary>
        /// Returns quietly when no backup exists or no theme is present. Unlike Apply, it restarts
        /// the player only if it was running.
        /// </summary>
        public static void Restore()
        {
            if (!File.Exists(Backup) || !Applied) return;
            bool wasRunning = Close();
            File.Copy(Backup, Spa, true);
            if (wasRunning) Start();
        }

        // The app is a zip of JavaScript and CSS; just add an entry and point the page at it
        public static void Build(string source, string target, string css)
        {
            // ZipFile.Open in Create mode fails on an existing file, so a leftover target from an
            // earlier attempt is removed first.
            if (File.Exists(target)) File.Delete(target);
            using (ZipArchive input = ZipFile.OpenRead(source))
            using (ZipArchive output = ZipFile.Open(target, ZipArchiveMode.Create))
            {
                foreach (ZipArchiveEntry entry in input.Entries)
                {
                    ZipArchiveEntry copy = output.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                    using (Stream from = entry.Open(), to = copy.Open())
                    {
                        // Every entry except the page is copied byte for byte and recompressed
                        // under the same name.
                        if (entry.FullName != "index.html") { from.CopyTo(to); continue; }
                        string page = new StreamReader(from, Encoding.UTF8).ReadToEnd();
                        int head = page.LastIndexOf("</head>", StringComparison.OrdinalIgnoreCase);
                        if (head < 0) throw new InvalidDataException("Cette version de Spotify n'est pas reconnue.");
                        // Inserting before the last closing head tag makes the added stylesheet
                        // load after the page's own. The root-relative link resolves to the Marker
                        // entry added below.
                        page = page.Insert(head, "<link rel=\"stylesheet\" href=\"/" + Marker + "\">");
                        // Writing without a byte-order mark keeps the page's first bytes as they
                        // were.
                        byte[] bytes = new UTF8Encoding(false).GetBytes(page);
                        to.Write(bytes, 0, bytes.Length);
                    }
                }
                // The CSS entry is added last. Because the source is always the backup, the output
                // holds exactly one marker entry.
                using (StreamWriter style = new StreamWriter(output.CreateEntry(Marker).Open(), new UTF8Encoding(false)))
                    style.Write(css);
            }
        }

        /// <summary>
        /// Asks each player window to close, waits 2.5 s, then kills what remains and waits up to 3
        /// s for each. Errors on single processes are ignored. It returns whether any player was
        /// running, and blocks the calling thread for at least 3 s when one was.
        /// </summary>
        static bool Close()
        {
            var running = Process.GetProcessesByName("Spotify");
            if (!running.Any()) return false;
            foreach (var player in running) { try { player.CloseMainWindow(); } catch (InvalidOperationException) { } }
            System.Threading.Thread.Sleep(2500);
            foreach (var player in Process.GetProcessesByName("Spotify"))
            {
                try { player.Kill(); player.WaitForExit(3000); } catch (Exception) { }
            }
            System.Threading.Thread.Sleep(500);         // give the files time to be released
            return true;
        }

        static void Start() { Process.Start(new ProcessStartInfo(Exe) { WorkingDirectory = Folder }); }

        /// <summary>
        /// Turns a hex colour into CSS rgba text. Invariant culture keeps the decimal point a dot
        /// in any locale: "#FF0000" with 0.4 gives "rgba(255,0,0,0.4)".
        /// </summary>
        static string Rgb(string hex, double alpha)
        {
            var c = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
            return String.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.##})", c.R, c.G, c.B, alpha);
        }

        /// <summary>
        /// Formats the colour from Pencil.Mix as uppercase #RRGGBB so it can go straight into the
        /// CSS.
        /// </summary>
        static string Mix(string a, string b, double k)
        {
            var c = Pencil.Mix(a, b, k);
            return String.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

        // The fine white on black of Spotify's own design language, transposed to the user's colours.
        // Variables it does not know are simply ignored, so a Spotify update cannot break this.
        public static string Css(SpotifyLook l)
        {
            // Animated and glass looks make the panel 72% opaque, so the moving background or blur
            // shows behind it. Other looks keep a solid panel.
            string panel = l.Animated || l.Glass ? Rgb(l.Panel, 0.72) : l.Panel;
            string onAccent = Mix(l.Back, "#000000", 0.4);          // text that has to sit on the accent colour
            var s = new StringBuilder();
            s.AppendLine("/* Habillage Voice Lab */");
            // The custom properties are set on the root and on each dark-theme set, all marked
            // !important, so the new values win over the client's own rules.
            s.AppendLine(":root, .encore-dark-theme, .encore-dark-theme .encore-base-set, " +
                ".encore-dark-theme .encore-muted-accent-set, .encore-dark-theme .encore-inverted-dark-set, " +
                ".encore-dark-theme .encore-over-media-set, .encore-layout-themes {");
            s.AppendLine("  --background-base: " + panel + " !important;");
            s.AppendLine("  --background-highlight: " + Mix(l.Panel, l.Text, 0.08) + " !important;");
            s.AppendLine("  --background-press: " + Mix(l.Panel, "#000000", 0.25) + " !important;");
            s.AppendLine("  --background-elevated-base: " + Mix(l.Panel, l.Text, 0.06) + " !important;");
            s.AppendLine("  --background-elevated-highlight: " + Mix(l.Panel, l.Text, 0.12) + " !important;");
            s.AppendLine("  --background-elevated-press: " + Mix(l.Panel, "#000000", 0.2) + " !important;");
            s.AppendLine("  --background-tinted-base: " + Rgb(l.Text, 0.07) + " !important;");
            s.AppendLine("  --background-tinted-highlight: " + Rgb(l.Text, 0.12) + " !important;");
            s.AppendLine("  --background-tinted-press: " + Rgb(l.Text, 0.04) + " !important;");
            s.AppendLine("  --text-base: " + l.Text + " !important;");
            s.AppendLine("  --text-subdued: " + Rgb(l.Text, 0.68) + " !important;");
            s.AppendLine("  --text-bright-accent: " + l.Accent + " !important;");
            s.AppendLine("  --text-positive: " + l.Accent + " !important;");
            s.AppendLine("  --essential-base: " + l.Text + " !important;");
            s.AppendLine("  --essential-subdued: " + Rgb(l.Text, 0.45) + " !important;");
            s.AppendLine("  --essential-bright-accent: " + l.Accent + " !important;");
            s.AppendLine("  --essential-positive: " + l.Accent + " !important;");
            s.AppendLine("  --decorative-base: " + l.Text + " !important;");
            s.AppendLine("  --decorative-subdued: " + Rgb(l.Text, 0.15) + " !important;");
            s.AppendLine("}");
            // Areas filled with the accent colour get their own background shades, and text and
            // icons on them use the darkened back colour.
            s.AppendLine(".encore-dark-theme .encore-bright-accent-set, .encore-bright-accent-set {");
            s.AppendLine("  --background-base: " + l.Accent + " !important; --background-highlight: " + Mix(l.Accent, "#FFFFFF", 0.15) + " !important;");
            s.AppendLine("  --background-press: " + Mix(l.Accent, "#000000", 0.15) + " !important; --text-base: " + onAccent + " !important; --essential-base: " + onAccent + " !important;");
            s.AppendLine("}");
            s.AppendLine("body, #main { background: " + l.Back + " !important; }");
            // The now-playing bar's containers become transparent, so the page background
            // continues under it.
            s.AppendLine("#main div:has([data-testid=\"now-playing-bar\"]), #main div:has(> [data-testid=\"now-playing-bar\"]) { background-color: transparent !important; }");
            s.AppendLine("[style*=\"--progress-bar-transform\"], [data-testid=\"progress-bar\"] { --fg-color: " + l.Accent + " !important; --progress-bar-active-fg-color: " + l.Accent + " !important; --bg-color: " + Rgb(l.Text, 0.25) + " !important; }");
            s.AppendLine("::selection { background: " + Rgb(l.Accent, 0.4) + "; }");
            s.AppendLine("[data-testid=\"playback-progressbar\"], [data-testid=\"volume-bar\"], .playback-bar, .volume-bar { --fg-color: " + l.Accent + " !important; --is-active-fg-color: " + l.Accent + " !important; }");

            // The gradient is four times the page size and drifts from one side to the other and
            // back over 22 s, repeating forever.
            if (l.Animated)
            {
                s.AppendLine("@keyframes voicelab-fond { 0% { background-position: 0% 50%; } 50% { background-position: 100% 50%; } 100% { background-position: 0% 50%; } }");
                s.AppendLine("body, #main { background: linear-gradient(120deg, " + l.Back + ", " + Mix(l.Back, l.Accent, 0.35) + ", " + l.Back + ", " + Mix(l.Back, l.Text, 0.12) + ") !important; background-size: 400% 400% !important; animation: voicelab-fond 22s ease infinite; }");
            }
            // Rounded, Glass and Glow each add one independent rule block. A look with none of
            // them, such as the black and white preset, gets only the colour rules.
            if (l.Rounded)
                s.AppendLine("#Desktop_LeftSidebar_Id, [class*=\"left-sidebar\"] > nav, .main-view-container, [class*=\"right-sidebar\"] aside, [data-testid=\"now-playing-bar\"], img, [data-encore-id=\"card\"] { border-radius: 16px !important; } button[data-encore-id=\"buttonPrimary\"] > span { border-radius: 999px !important; }");
            if (l.Glass)
                s.AppendLine("[data-testid=\"now-playing-bar\"], #Desktop_LeftSidebar_Id, .main-view-container, [class*=\"right-sidebar\"] aside, #global-nav-bar, [role=\"menu\"], [role=\"dialog\"] { backdrop-filter: blur(24px) saturate(1.4) !important; }");
            if (l.Glow)
            {
                s.AppendLine("[data-testid=\"control-button-playpause\"] { box-shadow: 0 0 22px " + Rgb(l.Accent, 0.75) + " !important; border-radius: 999px !important; }");
                s.AppendLine("[data-testid=\"playback-progressbar\"] div[style] { filter: drop-shadow(0 0 6px " + Rgb(l.Accent, 0.9) + "); }");
            }
            return s.ToString();
        }
    }
}
