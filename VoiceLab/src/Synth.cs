/*
 * Synthesizes the soundboard's sounds from their recipes, one sample at a time at 44.1 kHz. A
 * recipe reads the time T and calls the oscillators, filters and envelopes below. Each oscillator
 * and filter keeps its own state in a numbered slot, so a recipe calls a given slot once per
 * sample. PackSound renders its recipe on first use and scales it to a common peak.
 */
using System;

namespace VoiceLab
{
    public class Synth
    {
        public const int Rate = 44100;
        private const int Slots = 4;

        // Phases (0..1) of each oscillator kind, one per slot.
        private readonly double[] sine = new double[Slots], triangle = new double[Slots], saw = new double[Slots], square = new double[Slots];
        private readonly double[] low = new double[Slots], high = new double[Slots];
        // Band-pass state x1, x2, y1, y2 per slot; the two slots past Slots belong to Voice.
        private readonly double[,] band = new double[Slots + 2, 4];
        private double voicePhase;
        // A fixed seed, so a sound renders the same every time.
        private readonly Random random = new Random(7);

        /// <summary>Seconds since the start of the sound.</summary>
        public double T { get; private set; }

        public float[] Render(Func<Synth, double> recipe, double seconds)
        {
            var data = new float[(int)(seconds * Rate)];
            for (int n = 0; n < data.Length; n++)
            {
                T = (double)n / Rate;
                data[n] = (float)recipe(this);
            }
            return data;
        }

        // ---- Oscillators -------------------------------------------------

        private static double Step(double[] phase, int slot, double freq)
        {
            double p = phase[slot];
            phase[slot] = (p + freq / Rate) % 1;
            if (phase[slot] < 0) phase[slot] += 1;
            return p;
        }

        public double Sin(int slot, double freq) { return Math.Sin(2 * Math.PI * Step(sine, slot, freq)); }
        public double Tri(int slot, double freq) { return 1 - 4 * Math.Abs(Step(triangle, slot, freq) - 0.5); }
        public double Saw(int slot, double freq) { return 2 * Step(saw, slot, freq) - 1; }
        public double Sq(int slot, double freq) { return Step(square, slot, freq) < 0.5 ? 1 : -1; }

        /// <summary>White noise, a new value from -1 to 1 at each read.</summary>
        public double Noise => random.NextDouble() * 2 - 1;

        /// <summary>A buzz at pitch through two formants, f1 and f2, like a vowel.</summary>
        public double Voice(double pitch, double f1, double f2)
        {
            voicePhase = (voicePhase + pitch / Rate) % 1;
            double source = 2 * voicePhase - 1 + 0.1 * Noise;
            return Res(Slots, source, f1, 0.15) + 0.6 * Res(Slots + 1, source, f2, 0.12);
        }

        // ---- Filters -----------------------------------------------------

        /// <summary>One-pole low-pass at cutoff Hz.</summary>
        public double Lp(int slot, double x, double cutoff)
        {
            return low[slot] += (1 - Math.Exp(-2 * Math.PI * cutoff / Rate)) * (x - low[slot]);
        }

        /// <summary>One-pole high-pass: what a low-pass at cutoff leaves out.</summary>
        public double Hp(int slot, double x, double cutoff)
        {
            high[slot] += (1 - Math.Exp(-2 * Math.PI * cutoff / Rate)) * (x - high[slot]);
            return x - high[slot];
        }

        /// <summary>Band-pass around freq; width is the band's width as a share of freq.</summary>
        public double Res(int slot, double x, double freq, double width)
        {
            double w = 2 * Math.PI * Math.Min(freq, Rate * 0.45) / Rate;
            double alpha = Math.Sin(w) * width / 2, a0 = 1 + alpha;
            double y = (alpha * x - alpha * band[slot, 1] + 2 * Math.Cos(w) * band[slot, 2] - (1 - alpha) * band[slot, 3]) / a0;
            band[slot, 1] = band[slot, 0]; band[slot, 0] = x;
            band[slot, 3] = band[slot, 2]; band[slot, 2] = y;
            return y;
        }

        // ---- Envelopes and movement --------------------------------------

        /// <summary>1 ± depth, swinging rate times a second.</summary>
        public double Wob(double rate, double depth) { return 1 + depth * Math.Sin(2 * Math.PI * rate * T); }

        /// <summary>Slides from one value to another in seconds, then holds it.</summary>
        public double Glide(double from, double to, double seconds) { return from * Math.Pow(to / from, Math.Min(1, T / seconds)); }

        public double Dec(double k) { return Math.Exp(-k * T); }

        /// <summary>A decay that starts again every period.</summary>
        public double Loop(double period, double k) { return Math.Exp(-k * (T % period)); }

        /// <summary>On for the first share of every period, with 2 ms edges.</summary>
        public double On(double period, double share)
        {
            double pos = T % period;
            return Edge(Math.Min(pos, period * share - pos));
        }

        /// <summary>A strike at a time, then a decay.</summary>
        public double Hit(double at, double k) { return T < at ? 0 : Math.Exp(-k * (T - at)); }

        /// <summary>Rises and falls as half a sine over the seconds given, then silence.</summary>
        public double Arc(double seconds) { return T < seconds ? Math.Sin(Math.PI * T / seconds) : 0; }

        /// <summary>1 between two times, with 2 ms edges.</summary>
        public double Gate(double from, double to) { return Edge(Math.Min(T - from, to - T)); }

        /// <summary>The values in turn, one per step; the last one stays.</summary>
        public double Seq(double step, params double[] values) { return values[Math.Min(values.Length - 1, (int)(T / step))]; }

        private static double Edge(double inside) { return Math.Max(0, Math.Min(1, inside / 0.002)); }
    }

    /// <summary>One pad of a board: its name, its drawing and what it plays.</summary>
    public class PackSound
    {
        public string Name, Icon;
        /// <summary>The embedded recording that replaces the recipe, when there is one.</summary>
        public string File;
        public double Seconds;
        public Func<Synth, double> Recipe;

        private float[] samples;

        /// <summary>
        /// The recipe rendered once, on first use, with its peak brought to 0.9 and 5 ms fades at
        /// both ends so it never clicks. An imported sound sets its samples directly.
        /// </summary>
        public float[] Samples
        {
            get
            {
                if (samples != null) return samples;
                var data = new Synth().Render(Recipe, Seconds);
                float peak = 0;
                foreach (float v in data) peak = Math.Max(peak, Math.Abs(v));
                int fade = Synth.Rate / 200;
                for (int i = 0; i < data.Length; i++)
                {
                    float edge = Math.Min(1f, Math.Min(i, data.Length - 1 - i) / (float)fade);
                    data[i] = peak > 0 ? data[i] / peak * 0.9f * edge : 0;
                }
                return samples = data;
            }
            set { samples = value; }
        }
    }
}
