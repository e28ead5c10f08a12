/*
 * The voice effects, run sample by sample on the audio thread. Each of the 30 voices is a recipe:
 * pitch shifts, filters, ring modulation, crushing, wobble, echo and reverb, each stage used only
 * when the recipe sets it. Choosing a voice builds a fresh chain of state and swaps it in at once,
 * so the audio thread never sees a half-built one. Saturation comes last, with the chosen mode
 * and drive, and the sounds can share it through the static Saturate.
 */
using System;
using System.Linq;

namespace VoiceLab
{
    public class VoiceEffects
    {
        private const int Rate = 44100;

        /// <summary>
        /// Mode and Drive may be set from the UI at any time; Process reads them at each sample.
        /// </summary>
        public volatile SaturationMode Mode = SaturationMode.Sans;
        public volatile float Drive = 0.5f;
        /// <summary>Semitones added to the shift of the voices that take one.</summary>
        public volatile float Pitch;

        private volatile Chain chain = new Chain(Voices[0]);

        /// <summary>An unknown name gives the natural voice.</summary>
        public string Voice
        {
            get { return chain.Recipe.Name; }
            set { chain = new Chain(Voices.FirstOrDefault(v => v.Name == value) ?? Voices[0]); }
        }

        /// <summary>Whether the pitch fader means anything for a voice.</summary>
        public static bool TakesPitch(string voice) { return Voices.Any(v => v.Name == voice && v.Shifts.Length > 0); }

        public float Process(float x)
        {
            return Saturate(chain.Process(x, Pitch), Mode, Drive);
        }

        /// <summary>
        /// Shapes one sample. Drive 0 to 1 raises the gain 1 to 8 times before the curve; every
        /// mode but Sans keeps the result within ±0.5, the level the microphone is brought to.
        /// </summary>
        public static float Saturate(float x, SaturationMode mode, float drive)
        {
            float gain = 1 + drive * 7;
            switch (mode)
            {
                case SaturationMode.Normal: return (float)Math.Tanh(x * gain * 2) / 2;
                // Clipped harder on the negative side, which adds the rough even harmonics.
                case SaturationMode.Sale: return Math.Max(-0.35f, Math.Min(0.5f, x * gain * 1.5f));
                // Driven flat and then cut into a few coarse steps.
                case SaturationMode.Mort: return (float)Math.Round(Math.Tanh(x * gain * 4) * 3) / 6;
                default: return x;
            }
        }

        // ---- The voices ---------------------------------------------------

        private class Recipe
        {
            public string Name;
            public float[] Shifts = new float[0];      // semitones, one shifted copy each, mixed
            public float High, Low;                    // filter cutoffs in Hz, 0 for none
            public float Ring, RingMix = 1;            // ring modulator frequency in Hz
            public int Bits, Hold = 1;                 // crush to so many bits, holding each value Hold samples
            public float Fuzz;                         // gain into a soft clip
            public float Vibrato, Tremolo;             // wobble of the delay in ms at 6 Hz; level swing in Hz
            public float Echo, Feedback;               // echo delay in ms
            public float Room, Size = 1;               // reverb mix, and room size
            public bool Dropouts;                      // the sound cuts out now and then
        }

        private static readonly Recipe[] Voices =
        {
            new Recipe { Name = "Naturelle" },
            new Recipe { Name = "Grave", Shifts = new[] { -5f } },
            new Recipe { Name = "Géant", Shifts = new[] { -9f }, Low = 3000, Room = 0.2f, Size = 1.2f },
            new Recipe { Name = "Aiguë", Shifts = new[] { 5f } },
            new Recipe { Name = "Bébé", Shifts = new[] { 8f }, High = 250, Vibrato = 0.5f },
            new Recipe { Name = "Écureuil", Shifts = new[] { 12f } },
            new Recipe { Name = "Robot", Ring = 45, Echo = 8, Feedback = 0.6f },
            new Recipe { Name = "Cyborg", Shifts = new[] { -3f }, Echo = 6, Feedback = 0.55f, Bits = 6 },
            new Recipe { Name = "Alien", Shifts = new[] { 4f }, Ring = 400, RingMix = 0.5f, Vibrato = 1 },
            new Recipe { Name = "Insecte", Shifts = new[] { 7f }, Ring = 900, RingMix = 0.7f, High = 500 },
            new Recipe { Name = "Démon", Shifts = new[] { -7f, -12f }, Fuzz = 3, Room = 0.15f },
            new Recipe { Name = "Monstre", Shifts = new[] { -10f }, Fuzz = 4, Tremolo = 30 },
            new Recipe { Name = "Zombie", Shifts = new[] { -4f }, Low = 1200, Tremolo = 4 },
            new Recipe { Name = "Fantôme", Shifts = new[] { 2f }, High = 400, Vibrato = 2, Room = 0.5f, Size = 1.4f },
            new Recipe { Name = "Vampire", Shifts = new[] { -3f }, Room = 0.3f },
            new Recipe { Name = "Tremblante", Vibrato = 3, Tremolo = 7 },
            new Recipe { Name = "Talkie-walkie", High = 500, Low = 2500, Fuzz = 3, Bits = 8 },
            new Recipe { Name = "Téléphone", High = 300, Low = 3400 },
            new Recipe { Name = "Mégaphone", High = 600, Low = 3000, Fuzz = 6 },
            new Recipe { Name = "Astronaute", High = 400, Low = 3000, Bits = 10, Echo = 120, Feedback = 0.25f },
            new Recipe { Name = "Grotte", Echo = 260, Feedback = 0.45f, Room = 0.3f },
            new Recipe { Name = "Cathédrale", Room = 0.6f, Size = 1.6f },
            new Recipe { Name = "Stade", Echo = 420, Feedback = 0.3f, Room = 0.4f, Size = 1.3f },
            new Recipe { Name = "Micro cassé", Bits = 5, Hold = 3, Fuzz = 2, Dropouts = true },
            new Recipe { Name = "Apocalypse", Shifts = new[] { -8f }, Fuzz = 5, Room = 0.4f, Size = 1.5f },
            new Recipe { Name = "Chorale", Shifts = new[] { -0.1f, 3.9f, 7.1f }, Room = 0.45f, Size = 1.4f },
            new Recipe { Name = "Titan", Shifts = new[] { -12f }, Room = 0.35f, Size = 1.5f },
            new Recipe { Name = "Essaim", Shifts = new[] { 11.7f, 12.3f, 19f }, Ring = 60, RingMix = 0.4f },
            new Recipe { Name = "Radio pirate", High = 700, Low = 2800, Bits = 6, Hold = 2, Fuzz = 2.5f },
            new Recipe { Name = "Planète X", Shifts = new[] { 6f }, Ring = 220, RingMix = 0.5f, Echo = 180, Feedback = 0.4f },
        };

        /// <summary>The 30 voices, in the order of the photos.</summary>
        public static readonly string[] Names = Voices.Select(v => v.Name).ToArray();

        /// <summary>The running state of one voice.</summary>
        private class Chain
        {
            public readonly Recipe Recipe;
            private readonly Shifter[] shifters;
            private readonly Biquad high, low;
            private readonly Line echo = new Line(Rate), wobble = new Line(1024);
            private readonly Reverb reverb;
            private readonly Random random = new Random(3);
            private double time;
            private float held, dropGain = 1, dropTarget = 1;
            private int holdCount, dropCount;

            public Chain(Recipe recipe)
            {
                Recipe = recipe;
                shifters = recipe.Shifts.Select(s => new Shifter()).ToArray();
                if (recipe.High > 0) high = new Biquad(recipe.High, true);
                if (recipe.Low > 0) low = new Biquad(recipe.Low, false);
                if (recipe.Room > 0) reverb = new Reverb(recipe.Size);
            }

            public float Process(float x, float pitch)
            {
                var r = Recipe;
                time += 1.0 / Rate;
                float y = x;
                if (shifters.Length > 0)
                {
                    y = 0;
                    for (int i = 0; i < shifters.Length; i++)
                        y += shifters[i].Process(x, (float)Math.Pow(2, (r.Shifts[i] + pitch) / 12));
                    y /= (float)Math.Sqrt(shifters.Length);
                }
                if (high != null) y = high.Process(y);
                if (low != null) y = low.Process(y);
                if (r.Vibrato > 0)
                {
                    wobble.Write(y);
                    y = wobble.Read(2 + r.Vibrato * Rate / 1000 * (float)(1 + Math.Sin(2 * Math.PI * 6 * time)) / 2);
                }
                if (r.Ring > 0) y *= 1 - r.RingMix + r.RingMix * (float)Math.Sin(2 * Math.PI * r.Ring * time);
                if (r.Fuzz > 0) y = (float)Math.Tanh(y * r.Fuzz) / 2;
                if (r.Bits > 0 && ++holdCount >= r.Hold)
                {
                    holdCount = 0;
                    float steps = 1 << (r.Bits - 1);
                    held = (float)Math.Round(y * steps) / steps;
                }
                if (r.Bits > 0) y = held;
                if (r.Tremolo > 0) y *= 1 - 0.6f * (float)(1 + Math.Sin(2 * Math.PI * r.Tremolo * time)) / 2;
                if (r.Dropouts)
                {
                    // Every 50 ms, one chance in five that the next stretch drops out.
                    if (++dropCount >= Rate / 20) { dropCount = 0; dropTarget = random.NextDouble() < 0.2 ? 0.05f : 1f; }
                    dropGain += (dropTarget - dropGain) * 0.01f;
                    y *= dropGain;
                }
                if (r.Echo > 0)
                {
                    float back = echo.Read(r.Echo * Rate / 1000);
                    echo.Write(y + back * r.Feedback);
                    y += back * 0.5f;
                }
                if (reverb != null) y += reverb.Process(y) * r.Room;
                return y;
            }
        }

        /// <summary>
        /// Shifts the pitch by reading a delay line at a speed of ratio. When the tap runs too
        /// close to the newest sample, or too far behind it, it jumps by about 34 ms to the point
        /// whose recent samples best match its own, and fades across in 6 ms, so the waveform
        /// carries on without a beat.
        /// </summary>
        private class Shifter
        {
            private const int Fade = 256, Jump = 1500, Search = 400, Match = 128, Far = 3000;
            private readonly Line line = new Line(8192);
            private float delay = Jump, old;
            private int fading;

            public float Process(float x, float ratio)
            {
                line.Write(x);
                delay += 1 - ratio;
                old += 1 - ratio;
                if (fading == 0 && (delay < (ratio - 1) * Fade + 2 || delay > Far))
                {
                    old = delay;
                    delay = Best(delay, delay < Far ? 1 : -1);
                    fading = Fade;
                }
                if (fading == 0) return line.Read(delay);
                float t = (float)fading-- / Fade;
                return line.Read(old) * t + line.Read(delay) * (1 - t);
            }

            private float Best(float from, int direction)
            {
                float best = from + direction * Jump, score = float.MinValue;
                for (int jump = Jump - Search; jump <= Jump + Search; jump++)
                {
                    float to = from + direction * jump, dot = 0, energy = 1e-9f;
                    for (int k = 0; k < Match; k++)
                    {
                        float v = line.Read(to + k);
                        dot += line.Read(from + k) * v;
                        energy += v * v;
                    }
                    float match = dot / (float)Math.Sqrt(energy);
                    if (match > score) { score = match; best = to; }
                }
                return best;
            }
        }

        /// <summary>A delay line read at any fractional delay, in samples.</summary>
        private class Line
        {
            private readonly float[] data;
            private int write;

            public Line(int size) { data = new float[size]; }

            public void Write(float x) { data[write] = x; write = (write + 1) % data.Length; }

            /// <summary>A delay of 1 gives the sample written last.</summary>
            public float Read(float delay)
            {
                float pos = write - delay;
                if (pos < 0) pos += data.Length;
                int i = (int)pos;
                float f = pos - i;
                return data[i % data.Length] * (1 - f) + data[(i + 1) % data.Length] * f;
            }
        }

        /// <summary>Second-order low- or high-pass.</summary>
        private class Biquad
        {
            private readonly float b0, b1, b2, a1, a2;
            private float x1, x2, y1, y2;

            public Biquad(double freq, bool highPass)
            {
                double w = 2 * Math.PI * freq / Rate, cos = Math.Cos(w), alpha = Math.Sin(w) / (2 * 0.7071), a0 = 1 + alpha;
                b0 = b2 = (float)((highPass ? 1 + cos : 1 - cos) / 2 / a0);
                b1 = (float)((highPass ? -(1 + cos) : 1 - cos) / a0);
                a1 = (float)(-2 * cos / a0);
                a2 = (float)((1 - alpha) / a0);
            }

            public float Process(float x)
            {
                float y = b0 * x + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2;
                x2 = x1; x1 = x; y2 = y1; y1 = y;
                return y;
            }
        }

        /// <summary>Four damped combs in parallel, then two all-passes; size stretches them.</summary>
        private class Reverb
        {
            private readonly float[][] combs, passes;
            private readonly int[] combPos = new int[4], passPos = new int[2];
            private readonly float[] damped = new float[4];
            private readonly float feedback;

            public Reverb(float size)
            {
                combs = new[] { 1116, 1188, 1277, 1356 }.Select(n => new float[(int)(n * size)]).ToArray();
                passes = new[] { 556, 441 }.Select(n => new float[n]).ToArray();
                feedback = Math.Min(0.9f, 0.62f + 0.17f * size);
            }

            public float Process(float x)
            {
                float y = 0;
                for (int i = 0; i < 4; i++)
                {
                    float old = combs[i][combPos[i]];
                    damped[i] = old * 0.6f + damped[i] * 0.4f;
                    combs[i][combPos[i]] = x * 0.25f + damped[i] * feedback;
                    combPos[i] = (combPos[i] + 1) % combs[i].Length;
                    y += old;
                }
                for (int i = 0; i < 2; i++)
                {
                    float old = passes[i][passPos[i]];
                    passes[i][passPos[i]] = y + old * 0.5f;
                    passPos[i] = (passPos[i] + 1) % passes[i].Length;
                    y = old - y;
                }
                return y;
            }
        }
    }

    /// <summary>
    /// Keeps a signal within ±0.98: the gain drops at once to hold a peak and comes back to 1 over
    /// about a tenth of a second.
    /// </summary>
    public class Limiter
    {
        private const float Ceiling = 0.98f;
        private float gain = 1f;

        public float Process(float x)
        {
            if (Math.Abs(x) * gain > Ceiling) gain = Ceiling / Math.Abs(x);
            float y = x * gain;
            gain += (1 - gain) * 0.000_2f;
            return y;
        }
    }
}
