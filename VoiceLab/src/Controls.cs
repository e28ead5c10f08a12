/*
 * Holds the custom WPF controls and small data types behind the voice-changer window. The level
 * meter, oscilloscope, mode preview, peak bars and icon view each draw themselves in OnRender and
 * redraw only when a setter or dependency property invalidates them. Dial replaces the slider's
 * look with a drawn knob, and Fader wraps one Dial with a label and a value readout. Edition
 * decides which voices, boards and features are open. Shortcut and SpotifyLook turn themselves
 * into short strings and back for saving.
 */
using System;
using System.Linq;

using System.Runtime.CompilerServices;

namespace VoiceLab
{
    /// <summary>
    /// Draws a row of rounded bars, 6 px wide on a 9 px pitch, lit from the left up to Level, with
    /// warmer colours toward the right end.
    /// </summary>
    public class LevelMeter : System.Windows.FrameworkElement
    {
        private double level;
        /// <summary>
        /// Clamps to 0..1 and skips redraws for changes under 0.004, so a fast stream of nearly
        /// equal levels does not redraw on every update.
        /// </summary>
        public double Level { set { double v = Math.Max(0, Math.Min(1, value)); if (Math.Abs(v - level) < 0.004) return; level = v; InvalidateVisual(); } }
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            // Bar count follows the width. At 90 px there are 10 bars, and a level of 0.5 lights
            // bars 0 to 4, since bar 5 starts exactly at 0.5 and the test is strict.
            int bars = (int)(ActualWidth / 9);
            for (int i = 0; i < bars; i++)
            {
                double on = (double)i / bars;
                // The colour depends on where a lit bar sits, not on the level: past 85% of the
                // width, past 65%, or below. Unlit bars all share the dim colour.
                string brush = on < level ? (on > 0.85 ? "#FF5468" : on > 0.65 ? "#FFC247" : "#5FE3CB") : "#33304A";
                dc.DrawRoundedRectangle(Pencil.Color(brush), null, new System.Windows.Rect(i * 9, 0, 6, ActualHeight), 2, 2);
            }
        }
    }
    /// <summary>
    /// Oscilloscope that draws half of Samples as a line with a soft glow, starting at a rising
    /// zero crossing so a steady tone stays still from frame to frame.
    /// </summary>
    public class ScopeView : System.Windows.FrameworkElement
    {
        public static readonly System.Windows.DependencyProperty StrokeProperty =
            System.Windows.DependencyProperty.Register("Stroke", typeof(System.Windows.Media.Brush), typeof(ScopeView),
                new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Brushes.White,
                    System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));
        public System.Windows.Media.Brush Stroke { get { return (System.Windows.Media.Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        /// <summary>
        /// Fixed at 2048 values that callers write into before invalidating. Values beyond ±1 are
        /// clamped when drawn, so they cannot leave the control.
        /// </summary>
        public readonly float[] Samples = new float[AudioEngine.ScopeSize];
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight, mid = h / 2;
            if (w < 10) return;
            int offset = 0;
            // Searches only the first half for a sample going from negative to zero or above. The
            // found offset is below 1024, so offset plus the 1024-sample span stays inside the
            // array. With no crossing, drawing starts at 0.
            for (int i = 1; i < Samples.Length / 2; i++) if (Samples[i - 1] < 0 && Samples[i] >= 0) { offset = i; break; }
            var v = new System.Windows.Media.StreamGeometry();
            using (var g = v.Open())
            {
                g.BeginFigure(new System.Windows.Point(0, mid - Clamp(Samples[offset]) * mid * 0.92), false, false);
                // Takes every second sample, and x = i * w / 1022 puts the last point, i = 1022,
                // exactly at the right edge.
                for (int i = 2; i < Samples.Length / 2; i += 2)
                    g.LineTo(new System.Windows.Point(i * w / (Samples.Length / 2 - 2), mid - Clamp(Samples[offset + i]) * mid * 0.92), true, true);
            }
            v.Freeze();
            dc.PushClip(new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(0, 0, w, h)));
            // The same geometry is stroked three times, wide and faint, then medium, then thin and
            // opaque, which gives the glow. Each opacity push is popped at once, and the final Pop
            // removes the clip.
            dc.PushOpacity(0.16); dc.DrawGeometry(null, new System.Windows.Media.Pen(Stroke, 11), v); dc.Pop();
            dc.PushOpacity(0.3); dc.DrawGeometry(null, new System.Windows.Media.Pen(Stroke, 6), v); dc.Pop();
            dc.DrawGeometry(null, new System.Windows.Media.Pen(Stroke, 2.2), v);
            dc.Pop();
        }
        private static double Clamp(float v) { return Math.Max(-1f, Math.Min(1f, v)); }
    }
    /// <summary>
    /// Feature gate for the three editions, all read from the single Current value. Free has ten
    /// voices and three boards. Standard adds ten voices, every board, importing and key
    /// assignment. Pro opens every voice plus saving and transcription.
    /// </summary>
    public static class Edition
    {
        public static readonly EditionLevel Current = EditionLevel.Gratuite;

        public static string Name => Current == EditionLevel.Gratuite ? "Voice Lab Gratuit"
            : Current == EditionLevel.Standard ? "Voice Lab" : "Voice Lab Pro";

        static readonly string[] FreeVoices = { "Naturelle", "Grave", "Aiguë", "Bébé", "Écureuil",
            "Robot", "Démon", "Fantôme", "Talkie-walkie", "Grotte" };
        static readonly string[] StandardVoices = FreeVoices.Concat(new[] { "Géant", "Cyborg", "Alien",
            "Insecte", "Monstre", "Zombie", "Vampire", "Téléphone", "Mégaphone", "Cathédrale" }).ToArray();
        static readonly string[] FreeBoards = { "Réactions", "Animaux", "Dessin animé" };

        /// <summary>
        /// Pro passes any name, even one on no list. The other editions need an exact,
        /// case-sensitive match in their list.
        /// </summary>
        public static bool HasVoice(string name) => Current == EditionLevel.Pro
            || (Current == EditionLevel.Standard ? StandardVoices : FreeVoices).Contains(name);

        public static bool HasBoard(string board) => Current != EditionLevel.Gratuite || FreeBoards.Contains(board);

        public static bool CanImport => Current != EditionLevel.Gratuite;
        public static bool CanAssignKeys => Current != EditionLevel.Gratuite;
        public static bool CanSaveVoices => Current == EditionLevel.Pro;
        public static bool CanTranscribe => Current == EditionLevel.Pro;
    }

    /// <summary>
    /// Slider drawn as a 58 px round knob. Dragging vertically, the mouse wheel and the keyboard
    /// change Value, and the ticks follow the inherited Foreground, taken from the Accent resource.
    /// </summary>
    public class Dial : System.Windows.Controls.Slider
    {
        private double startY, startValue;

        public Dial()
        {
            // Clearing the template drops the standard slider visuals, so only OnRender below
            // draws the control.
            Width = Height = 58; Template = null; Cursor = System.Windows.Input.Cursors.SizeNS;
            SetResourceReference(ForegroundProperty, "Accent");
        }
        protected override void OnValueChanged(double oldValue, double newValue) { base.OnValueChanged(oldValue, newValue); InvalidateVisual(); }
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double click is left unhandled so it bubbles up to the parent. Fader uses that to
            // reset to its origin.
            if (e.ClickCount > 1) return;
            Focus();
            startY = e.GetPosition(this).Y; startValue = Value; CaptureMouse(); e.Handled = true;
        }
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // Moving up raises the value, and 160 px of travel covers the whole range. For 0..100,
            // dragging up 16 px adds 10. Slider coercion keeps the result within Minimum and
            // Maximum.
            if (IsMouseCaptured) Value = startValue + (startY - e.GetPosition(this).Y) * (Maximum - Minimum) / 160;
        }
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) { ReleaseMouseCapture(); }
        /// <summary>
        /// One notch moves a fiftieth of the range but at least 1, so 0..100 steps by 2 and 0..10
        /// steps by 1.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e) { Value += Math.Sign(e.Delta) * Math.Max(1, (Maximum - Minimum) / 50); e.Handled = true; }
        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ForegroundProperty) InvalidateVisual();
        }
        /// <summary>
        /// Maps an angle in radians, measured clockwise from straight up, to a point at that radius
        /// from the knob centre (29, 29).
        /// </summary>
        private static System.Windows.Point At(double angle, double radius) =>
            new System.Windows.Point(29 + Math.Sin(angle) * radius, 29 - Math.Cos(angle) * radius);
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            double frac = (Value - Minimum) / (Maximum - Minimum);
            // The pointer sweeps from -2.35 to +2.35 rad, about 135° either side of the top.
            // Minimum points lower left and Maximum lower right.
            double angle = -2.35 + (2.35 * 2) * frac;
            // A transparent fill makes the whole square respond to the mouse, not only the painted
            // circles.
            dc.DrawRectangle(System.Windows.Media.Brushes.Transparent, null, new System.Windows.Rect(0, 0, 58, 58));

            for (int i = 0; i <= 10; i++)       // the graduations around the dial, lit up to the current value
            {
                double a = -2.35 + 4.7 * i / 10, lit = (double)i / 10;
                // Eleven ticks sit at tenths of the sweep. The 0.001 allowance lets a tick exactly
                // at the value light despite floating-point rounding, so at 30% ticks 0 to 3 are
                // lit.
                bool past = lit <= frac + 0.001;
                dc.DrawLine(new System.Windows.Media.Pen(past ? Foreground : Pencil.Color("#55506B"), past ? 2.6 : 1.8), At(a, 24.5), At(a, 28.5));
            }
            dc.DrawEllipse(Pencil.Color("#07080B"), null, new System.Windows.Point(29, 31), 20, 20);          // recessed shadow
            dc.DrawEllipse(Pencil.Color(IsKeyboardFocused ? "#5A6178" : "#3D3A50"),
                new System.Windows.Media.Pen(Pencil.Color(Pencil.Ink), 1.5), new System.Windows.Point(29, 29), 20, 20);
            dc.DrawEllipse(Pencil.Color("#2C2A3B"), null, new System.Windows.Point(29, 29), 13.5, 13.5);     // the cap
            dc.DrawLine(new System.Windows.Media.Pen(Pencil.Color("#F6F4EA"), 3) { StartLineCap = System.Windows.Media.PenLineCap.Round, EndLineCap = System.Windows.Media.PenLineCap.Round },
                At(angle, 8), At(angle, 17.5));       // the white pointer
        }
        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e) { base.OnGotKeyboardFocus(e); InvalidateVisual(); }
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e) { base.OnLostKeyboardFocus(e); InvalidateVisual(); }
    }
    /// <summary>
    /// Previews a saturation mode by drawing a fixed test wave after it has gone through
    /// VoiceEffects.Saturate with that mode and an amount of 1.
    /// </summary>
    public class ModeWave : System.Windows.FrameworkElement
    {
        public static readonly System.Windows.DependencyProperty StrokeProperty =
            System.Windows.DependencyProperty.Register("Stroke", typeof(System.Windows.Media.Brush), typeof(ModeWave),
                new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Brushes.White,
                    System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));
        public System.Windows.Media.Brush Stroke { get { return (System.Windows.Media.Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public SaturationMode Mode;
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            var path = new System.Windows.Media.StreamGeometry();
            using (var g = path.Open())
            {
                for (double x = 0; x <= w; x += 0.5)
                {
                    // The test wave is a sine of 19 rad across the width, shaped by a half-sine
                    // envelope that is quieter at both ends, plus a faint 47 rad ripple. Its peak
                    // stays near 0.42 before saturation.
                    double t = x / w, y = Math.Sin(t * 19) * (0.35 + 0.65 * Math.Sin(t * Math.PI)) * 0.36 + Math.Sin(t * 47) * 0.06;
                    float v = VoiceEffects.Saturate((float)y, Mode, 1f);
                    var p = new System.Windows.Point(x, h / 2 - v * h * 0.95);
                    if (x == 0) g.BeginFigure(p, false, false); else g.LineTo(p, true, true);
                }
            }
            path.Freeze();
            dc.DrawGeometry(null, new System.Windows.Media.Pen(Stroke, 1.8), path);
        }
    }
    /// <summary>
    /// Shows a sound as 30 vertical bars centred on the midline. Bars up to Progress use the Played
    /// brush and the rest use Idle.
    /// </summary>
    public class PeaksView : System.Windows.FrameworkElement
    {
        public System.Windows.Media.Brush Idle, Played;
        const int Bars = 30;
        double[] peaks;
        double progress;
        public double Progress { set { if (value != progress) { progress = value; InvalidateVisual(); } } }

        // always 30 heights, whatever the length of the data
        public static double[] Measure(float[] data)
        {
            double[] heights = new double[Bars];
            // Starting above zero avoids dividing by zero. Silent or empty data gives all-zero
            // heights.
            double max = 0.001;
            for (int bar = 0; bar < Bars; bar++)
            {
                // Bar slices come from long arithmetic so Length * bar cannot overflow. With 100
                // samples, bar 0 covers 0..2, bar 1 covers 3..5, and the last bar ends at sample
                // 99.
                int from = (int)((long)data.Length * bar / Bars);
                int to = (int)((long)data.Length * (bar + 1) / Bars);
                for (int i = from; i < to; i++) heights[bar] = Math.Max(heights[bar], Math.Abs(data[i]));
                max = Math.Max(max, heights[bar]);
            }
            for (int bar = 0; bar < Bars; bar++) heights[bar] /= max;       // the tallest bar touches the roof
            return heights;
        }
        public void SetPeaks(double[] value) { peaks = value; InvalidateVisual(); }
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            if (peaks == null) return;
            double w = ActualWidth / Bars;
            for (int i = 0; i < Bars; i++)
            {
                double h = Math.Max(2, peaks[i] * ActualHeight);
                // A progress of 0 keeps every bar idle, and any positive progress lights bar 0
                // first. Bars are 60% of their slot and at least 2 px tall.
                dc.DrawRectangle(progress > 0 && (double)i / Bars <= progress ? Played : Idle, null, new System.Windows.Rect(i * w, (ActualHeight - h) / 2, w * 0.6, h));
            }
        }
    }
    /// <summary>
    /// Key plus modifiers for a shortcut. Save writes two integers separated by a comma, Parse
    /// reads them back, and ToString gives the readable label.
    /// </summary>
    public class Shortcut
    {
        public System.Windows.Input.ModifierKeys Modifiers;
        public System.Windows.Input.Key Key;
        public override string ToString()
        {
            string text = "";
            if ((Modifiers & System.Windows.Input.ModifierKeys.Control) != 0) text += "Ctrl+";
            if ((Modifiers & System.Windows.Input.ModifierKeys.Alt) != 0) text += "Alt+";
            if ((Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) text += "Maj+";
            string name = "";
            // Subtracting the enum value of Key.D0 or Key.NumPad0 turns the digit keys into "0" to
            // "9". Any other key uses its enum name.
            if (Key >= System.Windows.Input.Key.D0 && Key <= System.Windows.Input.Key.D9) name = (Key - System.Windows.Input.Key.D0).ToString();
            else if (Key >= System.Windows.Input.Key.NumPad0 && Key <= System.Windows.Input.Key.NumPad9) name = "Pavé " + (Key - System.Windows.Input.Key.NumPad0).ToString();
            else name = Key.ToString();
            return text + name;
        }
        public string Save() { return ((int)Modifiers).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ((int)Key).ToString(); }
        /// <summary>
        /// Returns null unless there are exactly two comma-separated integers. The numbers are cast
        /// to the enums without a range check.
        /// </summary>
        public static Shortcut Parse(string text)
        {
            string[] part = (text ?? "").Split(',');
            if (part.Length != 2 || !int.TryParse(part[0], out int modifiers) || !int.TryParse(part[1], out int key)) return null;
            return new Shortcut { Modifiers = (System.Windows.Input.ModifierKeys)modifiers, Key = (System.Windows.Input.Key)key };
        }
        /// <summary>
        /// Accepted as a shortcut only with Ctrl or Alt held, or on an F key or numeric-pad digit.
        /// Shift alone with a letter does not count.
        /// </summary>
        public bool Allowed => (Modifiers & (System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Alt)) != 0
            || (Key >= System.Windows.Input.Key.F1 && Key <= System.Windows.Input.Key.F24)
            || (Key >= System.Windows.Input.Key.NumPad0 && Key <= System.Windows.Input.Key.NumPad9);
    }
    /// <summary>
    /// Draws the named Icon in a square the size of the smaller side, anchored top-left, and skips
    /// drawing when that side is 1 px or less.
    /// </summary>
    public class IconView : System.Windows.FrameworkElement
    {
        public string Icon;
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size > 1) Icons.Draw(dc, Icon, new System.Windows.Rect(0, 0, size, size));
        }
    }
    // A set of colours and effects to apply to the Spotify client
    public class SpotifyLook
    {
        public string Name, Back, Panel, Accent, Text;
        public bool Animated, Rounded, Glass, Glow;

        public static readonly SpotifyLook[] Presets =
        {
            new SpotifyLook { Name = "Voice Lab", Back = "#12111A", Panel = "#1F1D2B", Accent = "#5FE3CB", Text = "#F6F3EE", Rounded = true, Glow = true },
            new SpotifyLook { Name = "Néon", Back = "#07040F", Panel = "#160B2A", Accent = "#FF3FD8", Text = "#F4ECFF", Animated = true, Glow = true },
            new SpotifyLook { Name = "Coucher de soleil", Back = "#1A0B10", Panel = "#2B1418", Accent = "#FF8B45", Text = "#FFF1E6", Animated = true, Rounded = true },
            new SpotifyLook { Name = "Rouge sang", Back = "#0E0506", Panel = "#1E0B0D", Accent = "#FF3344", Text = "#FBEAEA", Glow = true },
            new SpotifyLook { Name = "Glace", Back = "#081421", Panel = "#10233A", Accent = "#7FD8FF", Text = "#EAF7FF", Glass = true, Rounded = true },
            new SpotifyLook { Name = "Forêt", Back = "#0A140D", Panel = "#142419", Accent = "#9DE05A", Text = "#EEF6E8", Rounded = true },
            new SpotifyLook { Name = "Or", Back = "#100D06", Panel = "#211B0E", Accent = "#FFC247", Text = "#FFF7E3", Glow = true },
            new SpotifyLook { Name = "Noir et blanc", Back = "#000000", Panel = "#141414", Accent = "#FFFFFF", Text = "#FFFFFF" }
        };

        public SpotifyLook Copy() { return (SpotifyLook)MemberwiseClone(); }

        /// <summary>
        /// Stores four colours and four flags as 1 or 0, separated by semicolons. Name is not
        /// stored, so Parse labels the result "Perso".
        /// </summary>
        public string Save()
        {
            return string.Join(";", new[] { Back, Panel, Accent, Text,
                Animated ? "1" : "0", Rounded ? "1" : "0", Glass ? "1" : "0", Glow ? "1" : "0" });
        }

        public static SpotifyLook Parse(string text)
        {
            string[] part = (text ?? "").Split(';');
            // Wrong field counts and bad colours fall back to a copy of the first preset, so edits
            // cannot reach the shared Presets array. Any flag text other than "1" reads as false.
            if (part.Length != 8 || part.Take(4).Any(c => !SpotifyTheme.IsColor(c))) return Presets[0].Copy();
            return new SpotifyLook { Name = "Perso", Back = part[0], Panel = part[1], Accent = part[2], Text = part[3],
                Animated = part[4] == "1", Rounded = part[5] == "1", Glass = part[6] == "1", Glow = part[7] == "1" };
        }
    }
    /// <summary>
    /// A Dial on the left with a label and a value readout on the right. Value is rounded to a
    /// whole number, and a double click anywhere on the row returns to Origin.
    /// </summary>
    public class Fader : System.Windows.Controls.Grid
    {
        private readonly System.Windows.Controls.TextBlock label = new System.Windows.Controls.TextBlock();
        private readonly System.Windows.Controls.TextBlock number = new System.Windows.Controls.TextBlock();
        private readonly Dial slider = new Dial { SmallChange = 1, LargeChange = 5 };
        private double origin;
        public event Action Changed;
        public string Unit { get; set; }

        public Fader()
        {
            Unit = " %";
            slider.Maximum = 100;
            Margin = new System.Windows.Thickness(0, 0, 0, 8);
            Background = System.Windows.Media.Brushes.Transparent;
            ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
            ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());

            var text = new System.Windows.Controls.StackPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(14, 0, 0, 0) };
            text.Children.Add(label);
            text.Children.Add(number);
            label.TextWrapping = System.Windows.TextWrapping.Wrap;
            label.FontWeight = System.Windows.FontWeights.SemiBold;
            number.FontSize = 20;
            number.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, "Dim");
            System.Windows.Controls.Grid.SetColumn(text, 1);
            Children.Add(slider);
            Children.Add(text);

            // Fires whenever the dial's value changes. That includes changes from setting Value or
            // Origin in code, not only user input.
            slider.ValueChanged += (s, e) => { Show(); if (Changed != null) Changed(); };
            MouseLeftButtonDown += (s, e) => { if (e.ClickCount == 2) Value = origin; };
            Show();
        }
        public string Label { get { return label.Text; } set { label.Text = value; System.Windows.Automation.AutomationProperties.SetName(slider, value); } }
        public double Minimum { get { return slider.Minimum; } set { slider.Minimum = value; } }
        public double Maximum { get { return slider.Maximum; } set { slider.Maximum = value; } }
        /// <summary>
        /// Sets both the reset target and the current value. The explicit Show covers the case
        /// where the value does not change and so no change event fires.
        /// </summary>
        public double Origin { get { return origin; } set { origin = value; slider.Value = value; Show(); } }
        public double Value { get { return Math.Round(slider.Value); } set { slider.Value = value; } }
        /// <summary>
        /// A "+" appears only when the range reaches below zero. With range -12..12 and value 3 the
        /// readout is "+3" followed by Unit.
        /// </summary>
        private void Show() { number.Text = (Minimum < 0 && Value > 0 ? "+" : "") + Value + Unit; }
    }
}
