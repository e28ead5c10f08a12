/*
 * Builds small modal dialogs in the app's own window style for entering a name, picking an icon
 * from a grid and capturing a keyboard shortcut. It also provides shared interface colours: frozen
 * brushes cached by hex string, per-channel colour blending and frozen gradients. Voice photos are
 * loaded by a normalised file name and decoded width, and kept in one static cache together with a
 * blurred, cropped background rendered offscreen. The dashboard converter turns a category name
 * into a voice name and then into a photo brush through Photos.Get.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace VoiceLab
{
    /// <summary>
    /// Petites fenêtres de dialogue dans le style de l'interface.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Wraps the content in a fixed 400-wide window whose height follows its content and which
        /// is centred on the owner. The style is resolved through owner.FindResource, so the owner
        /// must be non-null and must reach a "DialogWindow" resource. The window is returned
        /// unshown so each caller can attach its handlers before calling ShowDialog.
        /// </summary>
        private static Window Make(Window owner, string title, StackPanel content)
        {
            content.Margin = new Thickness(22);
            var window = new Window
            {
                Title = title,
                Owner = owner,
                Content = content,
                Width = 400,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Style = (Style)owner.FindResource("DialogWindow"),
            };
            // La teinte doit être choisie avant l'affichage de la fenêtre.
            window.SourceInitialized += (s, e) => MainWindow.DarkTitle(window);
            return window;
        }

        /// <summary>
        /// Returns the trimmed text, or null when the dialog is cancelled, closed or left blank: "
        /// Rire  " gives "Rire" and "   " gives null. MaxLength limits typed input to max
        /// characters.
        /// </summary>
        public static string AskName(Window owner, string title, string label = "Nom", int max = 40)
        {
            var box = new TextBox { MaxLength = max, Margin = new Thickness(0, 8, 0, 16) };
            var ok = new Button { Content = "Enregistrer", IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = label });
            panel.Children.Add(box);
            panel.Children.Add(ok);
            var window = Make(owner, title, panel);
            // Setting DialogResult closes the modal window, and ShowDialog then returns that
            // value.
            ok.Click += (s, e) => window.DialogResult = true;
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape) window.DialogResult = false;
            };
            // Focus is requested after Loaded because the text box cannot take keyboard focus
            // before the window is shown.
            window.Loaded += (s, e) => box.Focus();
            return window.ShowDialog() == true && box.Text.Trim() != "" ? box.Text.Trim() : null;
        }

        /// <summary>
        /// Shows one button per entry in Icons.Names and returns the clicked name, or null after
        /// Escape or closing the window.
        /// </summary>
        public static string AskIcon(Window owner)
        {
            var wrap = new WrapPanel();
            var scroller = new ScrollViewer { Height = 380, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = wrap };
            var panel = new StackPanel();
            panel.Children.Add(scroller);
            var window = Make(owner, "Choisir un dessin", panel);
            window.Width = 560;
            string result = null;
            foreach (string name in Icons.Names)
            {
                // The background runs at 60 degrees from the base tone blended 10% toward white to
                // the same tone blended 35% toward a dark purple.
                var button = new Button
                {
                    Content = new IconView { Icon = name, Width = 36, Height = 36 },
                    Padding = new Thickness(8),
                    Background = Pencil.Gradient(Pencil.Mix("#A9B4CC", "#FFFFFF", 0.1), Pencil.Mix("#A9B4CC", "#241048", 0.35), 60),
                    Margin = new Thickness(0, 0, 6, 6),
                    ToolTip = name,
                };
                // The name is stored before DialogResult closes the window, so result is already
                // set when ShowDialog returns.
                button.Click += (s, e) => { result = name; window.DialogResult = true; };
                wrap.Children.Add(button);
            }
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape) window.DialogResult = false;
            };
            window.ShowDialog();
            return result;
        }

        /// <summary>
        /// Returns the first non-modifier key pressed together with the modifiers held at that
        /// moment, or null after Escape or closing the window.
        /// </summary>
        public static Shortcut AskShortcut(Window owner, string sound)
        {
            var hint = new TextBlock
            {
                Text = "Appuyez sur les touches pour « " + sound + " ».\n" +
                       "Exemples : Ctrl+Maj+K, F6, pavé numérique 4.\n" +
                       "Échap pour annuler.",
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 24,
            };
            var panel = new StackPanel();
            panel.Children.Add(hint);
            var window = Make(owner, "Choisir un raccourci", panel);
            Shortcut result = null;
            window.PreviewKeyDown += (s, e) =>
            {
                // Every key is marked handled, so the window does not act on any key press itself
                // while a shortcut is being captured.
                e.Handled = true;
                // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so
                // Alt+F6 arrives as System with SystemKey F6.
                Key key = e.Key == Key.System ? e.SystemKey : e.Key;
                if (key == Key.Escape)
                {
                    window.DialogResult = false;
                    return;
                }
                // A modifier pressed alone only returns and keeps the dialog waiting. For
                // Ctrl+Maj+K, the Ctrl and Shift presses are ignored, and the shortcut is read
                // when K goes down.
                if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift ||
                    key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin) return;
                var shortcut = new Shortcut { Key = key, Modifiers = Keyboard.Modifiers };
                // A rejected combination replaces the hint text and leaves the dialog open for
                // another try.
                if (!shortcut.Allowed)
                {
                    hint.Text = "Ajoutez Ctrl ou Alt à cette touche, sinon elle ne marcherait plus ailleurs dans Windows.";
                    return;
                }
                result = shortcut;
                window.DialogResult = true;
            };
            window.ShowDialog();
            return result;
        }
    }

    /// <summary>Les tons de l'interface : pinceaux partagés, mélanges et dégradés.</summary>
    public static class Pencil
    {
        public const string Ink = "#16232A";

        /// <summary>
        /// Entries are keyed by the exact string, so "#fff" and "#FFFFFF" are cached as two
        /// separate brushes.
        /// </summary>
        private static readonly Dictionary<string, Brush> brushes = new Dictionary<string, Brush>();

        /// <summary>
        /// Null gives null. A new string is parsed once, frozen so that a single instance can be
        /// shared by any number of elements, and then reused. A string BrushConverter cannot parse
        /// throws before anything is cached.
        /// </summary>
        public static Brush Color(string hex)
        {
            if (hex == null) return null;
            Brush brush;
            if (!brushes.TryGetValue(hex, out brush))
            {
                brush = (Brush)new BrushConverter().ConvertFromString(hex);
                brush.Freeze();
                brushes[hex] = brush;
            }
            return brush;
        }

        /// <summary>
        /// Blends each channel linearly, and the result is always opaque. Amount 0 gives from and 1
        /// gives to. Moving a channel from 100 toward 201 at 0.5 gives 150.5, and the byte cast
        /// truncates this to 150.
        /// </summary>
        public static Color Mix(string from, string to, double amount)
        {
            var a = (Color)ColorConverter.ConvertFromString(from);
            var b = (Color)ColorConverter.ConvertFromString(to);
            return System.Windows.Media.Color.FromRgb((byte)(a.R + (b.R - a.R) * amount),
                                 (byte)(a.G + (b.G - a.G) * amount),
                                 (byte)(a.B + (b.B - a.B) * amount));
        }

        /// <summary>
        /// The angle is in degrees, and 0 runs left to right. A new frozen brush is created on
        /// every call, and nothing is cached.
        /// </summary>
        public static Brush Gradient(Color from, Color to, double angle)
        {
            var brush = new LinearGradientBrush(from, to, angle);
            brush.Freeze();
            return brush;
        }
    }

    /// <summary>Les photos des voix. Le nom du fichier est la clé, et chaque
    /// image n'est chargée qu'une fois.</summary>
    public static class Photos
    {
        /// <summary>
        /// Known photo names without accents, spaces or punctuation. Each one matches a .jpg file
        /// under Photos in the application resources.
        /// </summary>
        private static readonly HashSet<string> Files = new HashSet<string>(
            "naturelle grave geant aigue bebe ecureuil robot cyborg alien insecte demon monstre zombie fantome vampire tremblante talkiewalkie telephone megaphone astronaute grotte cathedrale stade microcasse apocalypse chorale titan essaim radiopirate planetex".Split(' '));
        private static readonly Dictionary<string, ImageSource> Cache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// FormD decomposition splits "è" into "e" plus a combining mark. The filter then keeps
        /// only letters, and the result is lowercased. "Planète X" becomes "planetex" and
        /// "Écureuil" becomes "ecureuil". Null or unknown names become "naturelle".
        /// </summary>
        private static string FileOf(string voice)
        {
            // Sans accent ni espace : une voix qui s'appelle mal tombe sur la naturelle.
            string key = new string((voice ?? "").Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && char.IsLetter(c))
                .ToArray()).ToLowerInvariant();
            return Files.Contains(key) ? key : "naturelle";
        }

        public static ImageSource Get(string voice, int width)
        {
            // Width is part of the key, so "robot220" and "robot360" are separate cache entries.
            // Different voice names that normalise to the same file share one entry.
            string key = FileOf(voice) + width;
            ImageSource cached;
            if (Cache.TryGetValue(key, out cached)) return cached;
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri("pack://application:,,,/Photos/" + FileOf(voice) + ".jpg");
            image.DecodePixelWidth = width;
            // OnLoad decodes the whole file during EndInit, which allows the image to be frozen
            // and shared from the cache.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return Cache[key] = image;
        }

        /// <summary>La même photo, agrandie puis floutée : le fond de la scène.</summary>
        public static ImageSource Blurred(string voice)
        {
            // The "flou" suffix cannot clash with the numeric width keys used by Get.
            string key = FileOf(voice) + "flou";
            ImageSource cached;
            if (Cache.TryGetValue(key, out cached)) return cached;
            // On déborde volontairement pour effacer les bords du flou.
            const int W = 480, H = 270;
            // The 560x350 layer is placed at -40,-40 inside a 480x270 clipping canvas. The 40
            // extra units on every side, more than the blur radius of 34, hide the faded edges the
            // blur leaves.
            var layer = new System.Windows.Controls.Image
            {
                Source = Get(voice, 360),
                Stretch = Stretch.UniformToFill,
                Width = W + 80,
                Height = H + 80,
                Effect = new BlurEffect { Radius = 34 },
            };
            var surface = new Canvas { Width = W, Height = H, ClipToBounds = true };
            Canvas.SetLeft(layer, -40);
            Canvas.SetTop(layer, -40);
            surface.Children.Add(layer);
            // The canvas never joins a visual tree, so Measure and Arrange must run here. Without
            // them, the layer has no layout size when rendered.
            surface.Measure(new Size(W, H));
            surface.Arrange(new Rect(0, 0, W, H));
            // At 96 DPI one unit equals one pixel, so the bitmap is exactly 480x270 pixels.
            var bitmap = new RenderTargetBitmap(W, H, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(surface);
            bitmap.Freeze();
            return Cache[key] = bitmap;
        }
    }

    /// <summary>Une carte du tableau de bord prend la photo d'une voix.</summary>
    public class BoardPhoto : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Maps dashboard categories to voice display names. Photos.FileOf then normalises those
        /// names, so accents and spaces in them do no harm. "Réactions" and "Fêtes et soirées"
        /// share the Stade photo.
        /// </summary>
        private static readonly Dictionary<string, string> Map = new Dictionary<string, string>
        {
            { "Favoris", "Planète X" },
            { "Alarmes et klaxons", "Téléphone" },
            { "Jeux rétro", "Robot" },
            { "Armes et explosions", "Apocalypse" },
            { "Dessin animé", "Bébé" },
            { "Réactions", "Stade" },
            { "Animaux", "Écureuil" },
            { "Science-fiction", "Cyborg" },
            { "Horreur", "Démon" },
            { "Quotidien et nature", "Grotte" },
            { "Mélodies", "Cathédrale" },
            { "Percussions", "Grave" },
            { "Instruments", "Chorale" },
            { "Sport et télé", "Mégaphone" },
            { "Cuisine et maison", "Aiguë" },
            { "Magie et fantaisie", "Monstre" },
            { "Fêtes et soirées", "Stade" },
        };

        /// <summary>
        /// Expects the category name as a string. An unmapped name falls back to "Naturelle". Each
        /// call creates a new brush, but the 220-wide photo behind it comes from the shared cache.
        /// </summary>
        public object Convert(object value, Type target, object parameter, CultureInfo culture)
        {
            string voice;
            if (!Map.TryGetValue((string)value, out voice)) voice = "Naturelle";
            return new ImageBrush(Photos.Get(voice, 220)) { Stretch = Stretch.UniformToFill };
        }
        /// <summary>
        /// The converter only works in one direction, from category to brush.
        /// </summary>
        public object ConvertBack(object value, Type target, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }
}
