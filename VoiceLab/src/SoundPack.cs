/*
 * Builds the ordered list of sound boards exposed as Boards. The static constructor opens each
 * board with Board and appends sounds to the most recently opened one with Add, so the order of
 * calls decides both grouping and each sound's icon index. Each sound stores a duration and a
 * recipe, a delegate that returns one sample value from a Synth. Tune turns a space-separated list
 * of note numbers into such a recipe. Once all boards are filled, UseRealRecordings attaches a
 * file name from RealFiles to each listed sound whose embedded resource is present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VoiceLab
{
    public static class SoundPack
    {
        // ------------------------------------------------------------------
        //  Board (planche de boutons)
        // ------------------------------------------------------------------

        public static readonly List<KeyValuePair<string, List<PackSound>>> Boards =
            new List<KeyValuePair<string, List<PackSound>>>();

        /// <summary>
        /// Opens a new, empty board at the end of Boards, and every later Add goes into it. Boards
        /// is a list of pairs, so it keeps insertion order, and a repeated name becomes a second
        /// board with the same key.
        /// </summary>
        private static void Board(string name)
        {
            Boards.Add(new KeyValuePair<string, List<PackSound>>(name, new List<PackSound>()));
        }

        private static void Add(string name, double seconds, Func<Synth, double> recipe)
        {
            // Appends to the last opened board, so if Board was never called, Boards.Last() throws
            // InvalidOperationException. The icon index is the board's count before the add: the
            // first sound of a board gets 0, the second gets 1, and so on.
            Boards.Last().Value.Add(new PackSound
            {
                Name = name,
                Icon = Icons.For(Boards.Last().Key, Boards.Last().Value.Count),
                Seconds = seconds,
                Recipe = recipe
            });
        }

        // A melody read as text: one token per 16th note, "-" holds previous.
        private static void Tune(string name, double step, Wave wave, string notes)
        {
            // One entry per token: onset[i] is the time the sounding note started and freq[i] is
            // its pitch, so the recipe can index a slot directly.
            var onset = new List<double>();
            var freq = new List<double>();
            int last = 0;
            double f = 0;
            // The split is on single spaces, so a double space or an empty string gives an empty
            // token, which int.Parse rejects with a FormatException.
            var tokens = notes.Split(' ');
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] != "-")
                {
                    // A number is a MIDI note: 69 gives 440 Hz and each unit is a semitone, so 60
                    // gives 440·2^(-9/12) ≈ 261.6 Hz. A "." is a rest with frequency 0, and it
                    // also moves the onset.
                    f = (tokens[i] == ".") ? 0
                                           : 440.0 * Math.Pow(2, (int.Parse(tokens[i], CultureInfo.InvariantCulture) - 69) / 12.0);
                    last = i;
                }
                // Trace with step 0.125 and "60 - 64 .": the onsets are 0, 0, 0.25 and 0.375, and
                // the frequencies are 261.6, 261.6, 329.6 and 0. The held slot keeps the first
                // note's onset, so that note's decay continues instead of restarting.
                onset.Add(last * step);
                freq.Add(f);
            }
            Add(name, tokens.Length * step + 0.35, delegate (Synth s)
            {
                // The duration runs 0.35 past the tokens (4 tokens give 0.85), so T/step can
                // exceed the last slot and is clamped to it. The last note therefore keeps
                // decaying through the tail. In the trace above, T = 0.2 gives slot 1 and T = 0.7
                // gives slot 3.
                int n = Math.Min(freq.Count - 1, (int)(s.T / step));
                double ff = freq[n], age = s.T - onset[n];
                if (ff == 0) return 0;
                // A linear ramp that reaches full level once age reaches 1/150, so a note does not
                // start at full level.
                double attack = Math.Min(1, age * 150);
                // The wave only chooses the partials and the decay rate. Cloche fades fastest
                // (exp(-5·age), about 37% after 0.2) and Orgue slowest. Flute has no case and uses
                // the default branch.
                switch (wave)
                {
                    case Wave.Cloche: return (s.Sin(0, ff) + 0.4 * s.Sin(1, ff * 3) + 0.2 * s.Sin(2, ff * 5)) * attack * Math.Exp(-5 * age);
                    case Wave.Carre: return s.Lp(0, s.Sq(0, ff), 5000) * attack * Math.Exp(-3 * age);
                    case Wave.Orgue: return (s.Sin(0, ff) + 0.6 * s.Sin(1, ff * 2) + 0.4 * s.Sin(2, ff / 2) + 0.3 * s.Sin(3, ff * 3)) * attack * Math.Exp(-0.8 * age);
                    default: return (s.Tri(0, ff * s.Wob(5, 0.006)) + 0.04 * s.Noise) * attack * Math.Exp(-1.5 * age);
                }
            });
        }

        private static double Boom(Synth s, double at, double k, double cutoff) { return s.Lp(0, s.Noise, cutoff) * s.Hit(at, k); }
        private enum Wave { Cloche, Carre, Orgue, Flute }

        /// <summary>
        /// Field initializers, including RealFiles, run before this body, so UseRealRecordings can
        /// read RealFiles even though it is declared further down.
        /// </summary>
        static SoundPack()
        {
            // ---- Cartoon sounds: bouncing, stretching, plops ----
            Board("Dessin animé");
            Add("Boing", 0.9, delegate (Synth s) { return s.Tri(0, 170 * s.Wob(11, 0.35) + 60 * s.T) * s.Dec(3.5); });
            Add("Ressort", 1.1, delegate (Synth s) { return s.Sin(0, 420 + 260 * Math.Sin(2 * Math.PI * (9 + 10 * s.T) * s.T)) * s.Dec(3); });
            Add("Glissade", 0.8, delegate (Synth s) { return s.Sin(0, s.Glide(1500, 250, 0.75)); });
            Add("Montée rapide", 0.7, delegate (Synth s) { return s.Sin(0, s.Glide(250, 1900, 0.65)); });
            Add("Pop", 0.15, delegate (Synth s) { return s.Sin(0, s.Glide(350, 1300, 0.06)) * s.Dec(35); });
            // T·9 % 1 ramps from 0 to 1 nine times per unit of T, so each bubble sweeps the pitch
            // from 420 up to about 1920, shifted by up to ±300.
            Add("Bulles", 1.4, delegate (Synth s) { return s.Sin(0, 420 + 1500 * (s.T * 9 % 1) + 300 * Math.Sin(s.T * 17)) * s.Loop(1.0 / 9, 22); });
            Add("Coup sur la tête", 0.9, delegate (Synth s) { return (s.Sin(0, 820) + 0.5 * s.Sin(1, 2170)) * s.Dec(9) + s.Lp(0, s.Noise, 900) * s.Dec(40); });
            Add("Petits oiseaux", 1.8, delegate (Synth s) { return s.Sin(0, 2600 + 800 * Math.Sin(11 * 2 * Math.PI * s.T)) * s.On(0.30, 0.6); });
            Add("Course sur place", 1.2, delegate (Synth s) { return s.Tri(0, 320 + 180 * (s.T * 16 % 1)) * s.Loop(1.0 / 16, 30); });
            Add("Freinage", 1.0, delegate (Synth s) { return (s.Saw(0, 1150 * s.Wob(33, 0.04)) + 0.6 * s.Noise) * s.Dec(1.6); });

            // ---- Farts and a burp ----
            Add("Pet court", 0.5, delegate (Synth s) { return s.Lp(0, s.Sq(0, 95 * s.Wob(17, 0.2) - 40 * s.T), 700) * s.Dec(3); });
            Add("Pet long", 1.9, delegate (Synth s) { return s.Lp(0, s.Saw(0, 78 * s.Wob(7, 0.25) * s.Wob(23, 0.15) - 12 * s.T), 800) * (0.6 + 0.4 * Math.Sin(s.T * 40)); });
            // T·19 % 1 < 0.6 keeps full level for 60% of each of the 19 cycles per unit of T and
            // drops to 0.2 for the rest.
            Add("Pet mouillé", 1.1, delegate (Synth s) { return s.Lp(0, s.Sq(0, 70 * s.Wob(13, 0.35)) + s.Noise * 1.2, 600) * (s.T * 19 % 1 < 0.6 ? 1 : 0.2); });
            Add("Rot", 1.0, delegate (Synth s) { return s.Voice(72 * s.Wob(21, 0.18), 420, 900) * s.Arc(1); });

            // ---- Kisses & candy ----
            Add("Bisou", 0.35, delegate (Synth s) { return s.Res(0, s.Noise, s.Glide(1200, 3800, 0.2), 0.12) * s.Arc(0.2) + s.Noise * s.Hit(0.2, 60); });
            Add("Croquer", 0.7, delegate (Synth s) { return s.Hp(0, s.Noise, 1200) * (s.Noise > 0.3 ? 1 : 0.1) * (s.Hit(0, 14) + s.Hit(0.35, 18)); });
            Add("Avaler", 0.9, delegate (Synth s) { return s.Sin(0, 260 + 380 * ((s.T % 0.28) / 0.28)) * s.Loop(0.28, 12); });
            Add("Canard en plastique", 0.5, delegate (Synth s) { return s.Res(0, s.Saw(0, 620 + 350 * s.Arc(0.25)), 1800, 0.2) * (s.Arc(0.25) + 0.7 * s.Gate(0.28, 0.45)); });
            Add("Idée", 1.0, delegate (Synth s) { return (s.Sin(0, 1568) + 0.5 * s.Sin(1, 3136)) * s.Dec(4.5); });
            // The tone is cut to 0 from T = 2.3. After that, only the noise term weighted by
            // Hit(2.32, 14) and scaled by 4 remains.
            Add("Chute interminable", 2.6, delegate (Synth s) { return s.Sin(0, s.Glide(1900, 180, 2.3) * s.Wob(6, 0.02)) * (s.T < 2.3 ? 0.6 : 0) + s.Lp(0, s.Noise, 500) * s.Hit(2.32, 14) * 4; });
            Add("Hoquet", 0.4, delegate (Synth s) { return s.Voice(s.Glide(260, 640, 0.15), 700, 1700) * s.Arc(0.17); });

            // ---- Reactions from games and shows ----
            Board("Réactions");
            Add("Ba dum tss", 1.8, delegate (Synth s) { return s.Sin(0, 190 * (1 + s.Hit(0, 20))) * s.Hit(0, 14) + s.Sin(1, 130) * s.Hit(0.2, 14) + s.Hp(0, s.Noise, 5000) * s.Hit(0.48, 3.5) * 0.8; });
            // The pitch takes four steps of 0.45 each: 233, 220, 208, then 196 from T = 1.35. At
            // that point Wob vibrato is applied and the envelope switches from On to Hit.
            Add("Trombone triste", 2.6, delegate (Synth s) { return s.Lp(0, s.Saw(0, (s.T < .45 ? 233 : s.T < .9 ? 220 : s.T < 1.35 ? 208 : 196) * (s.T > 1.35 ? s.Wob(6, .035) : 1)), 1300) * (s.T < 1.35 ? s.On(.45, .9) : s.Hit(1.35, 1)); });
            Add("Applaudissements", 2.8, delegate (Synth s) { return s.Res(0, s.Noise, 1400, 0.8) * (0.35 + Math.Pow(Math.Abs(s.Lp(1, s.Noise, 40)) * 9, 2)) * s.Arc(2.9); });
            Add("Foule en folie", 2.8, delegate (Synth s) { return (s.Res(0, s.Noise, 900 * s.Wob(1.3, 0.15), 0.35) + 0.6 * s.Res(1, s.Noise, 1900, 0.3)) * s.Arc(2.8); });
            Add("Foule déçue", 2.0, delegate (Synth s) { return (s.Res(0, s.Noise, s.Glide(800, 380, 1.8), 0.12) + 0.4 * s.Voice(s.Glide(190, 110, 1.8), 500, 850)) * s.Arc(2); });
            Add("Huées", 2.2, delegate (Synth s) { return (s.Voice(118 * s.Wob(3, 0.05), 330, 720) + s.Res(0, s.Noise, 380, 0.15)) * s.Arc(2.2); });
            Add("Rire de robot", 1.6, delegate (Synth s) { return s.Voice(230 - 40 * s.T, 750, 1250) * s.On(0.2, .55); });
            Add("Rire maléfique", 2.4, delegate (Synth s) { return s.Voice(105 - 14 * s.T, 620, 1050) * s.On(0.34, .6) + 0.1 * s.Sin(0, 52); });
            Add("Grillons", 2.6, delegate (Synth s) { return s.Sin(0, 4300) * s.On(0.033, .5) * s.On(.65, .45); });
            Add("Suspense", 1.8, delegate (Synth s) { return (s.Saw(0, 73) + s.Saw(1, 87) + s.Saw(2, 104) + s.Sin(3, 37)) * s.Dec(2); });
            Add("Révélation", 2.4, delegate (Synth s) { return s.Lp(0, s.Saw(0, 147) + s.Saw(1, 175) + s.Saw(2, 208), 1800) * (s.Gate(0, .25) + s.Gate(.35, .6) + s.Hit(.75, 1.6)); });
            Add("Bonne réponse", 0.8, delegate (Synth s) { return s.Sin(0, s.T < .14 ? 1047 : 1568) * (s.T < .14 ? 1 : s.Hit(.14, 5)); });
            Add("Caisse enregistreuse", 1.2, delegate (Synth s) { return s.Res(0, s.Noise, 3000, 0.4) * (s.Hit(0, 50) + s.Hit(0.1, 50)) + (s.Sin(0, 2093) + s.Sin(1, 2637)) * s.Hit(.22, 4.5); });
            Add("Magie", 1.8, delegate (Synth s) { return s.Sin(0, s.Seq(0.07, 1047, 1175, 1319, 1568, 1760, 2093, 2349, 2637, 3136, 3520, 4186)) * s.Loop(0.07, 8) * s.Dec(.8) + 0.2 * s.Sin(1, 4186) * s.Hit(.7, 4); });
            Add("Roulement de tambour", 2.2, delegate (Synth s) { return s.Lp(0, s.Noise, 3800) * s.Loop(0.042, 35) * (0.3 + 0.35 * s.T); });
            Add("Cymbale", 2.0, delegate (Synth s) { return (s.Hp(0, s.Noise, 5500) + 0.3 * s.Sq(0, 3170) * s.Sq(1, 4790)) * s.Dec(2.6); });
            Add("Bruit de disque", 0.6, delegate (Synth s) { return s.Res(0, s.Saw(0, 400 + 900 * Math.Abs(Math.Sin(s.T * 15))) + s.Noise, 600 + 2200 * Math.Abs(Math.Sin(s.T * 15)), 0.3) * s.Arc(.6); });
            // A plain 1000 tone with no envelope factor.
            Add("Censure", 0.9, delegate (Synth s) { return s.Sin(0, 1000); });
            Add("Ronflement", 2.4, delegate (Synth s) { return s.Lp(0, s.Saw(0, 48 * s.Wob(19, 0.2)) + s.Noise * 1.5, 550) * s.Arc(1.2) + s.Res(0, s.Noise, 1500, .4) * 0.4 * s.Gate(1.4, 2.3); });
            // The pitch is piecewise: it rises to 2080 at T = 0.45, holds 1300 until 0.6, climbs
            // to 2200 at 0.9 and falls to 975 by 1.25. The two Gates cover 0–0.45 and 0.6–1.25.
            Add("Sifflement admiratif", 1.3, delegate (Synth s) { return s.Sin(0, s.T < .45 ? 1000 + 2400 * s.T : s.T < .6 ? 1300 : s.T < .9 ? 1300 + 3000 * (s.T - .6) : 2200 - 3500 * (s.T - .9)) * (s.Gate(0, .45) + s.Gate(.6, 1.25)); });
            Add("Sifflet d'arbitre", 1.0, delegate (Synth s) { return (s.Sin(0, 2850) + s.Sin(1, 3010) + 0.2 * s.Noise) * s.Wob(42, .5) * (s.Gate(0, .18) + s.Gate(.27, .95)); });

            // ---- Voices: animals and their noises ----
            Board("Animaux");
            Add("Chat", 0.9, delegate (Synth s) { return s.Voice(520 + 280 * s.Arc(0.8), 700 + 900 * s.Arc(0.6), 2400) * s.Arc(.85); });
            Add("Chat fâché", 1.1, delegate (Synth s) { return s.Hp(0, s.Noise, 2600) * s.Arc(1.1) + 0.3 * s.Voice(390 * s.Wob(31, 0.1), 1100, 2600) * s.Arc(1.1); });
            // Two barks of 0.4 each, matching the Loop period. The first falls from 330 to 130,
            // and the second restarts at 310 at T = 0.4.
            Add("Chien", 0.8, delegate (Synth s) { return (s.Voice(s.T < .4 ? 330 - 500 * s.T : 310 - 500 * (s.T - .4), 850, 1500) + 0.4 * s.Res(0, s.Noise, 1000, 0.4)) * s.Loop(0.4, 13); });
            Add("Gros chien", 1.0, delegate (Synth s) { return (s.Voice(150 - 120 * (s.T % .5), 520, 980) + 0.6 * s.Res(0, s.Noise, 600, 0.4)) * s.Loop(0.5, 9); });
            Add("Loup", 2.6, delegate (Synth s) { return s.Voice(300 + 260 * Math.Min(1, s.T * 1.6) - 110 * Math.Max(0, s.T - 1.5), 560, 1100) * s.Arc(2.6); });
            Add("Vache", 1.7, delegate (Synth s) { return s.Voice(125 + 45 * s.Arc(1.6), 300 + 380 * s.Arc(1.6), 950) * s.Arc(1.7); });
            Add("Mouton", 1.1, delegate (Synth s) { return s.Voice(310 * s.Wob(13, 0.07), 750, 1650) * (0.6 + 0.4 * Math.Sin(s.T * 82)) * s.Arc(1.1); });
            Add("Chèvre", 1.3, delegate (Synth s) { return s.Voice(440 * s.Wob(9, 0.12), 950, 1900) * (0.5 + 0.5 * Math.Sin(s.T * 57)) * s.Arc(1.3); });
            Add("Cochon", 0.9, delegate (Synth s) { return s.Res(0, s.Saw(0, 85 * s.Wob(27, 0.3)) + s.Noise * 1.3, 900, 0.25) * (s.Gate(0, 0.25) + s.Gate(0.35, 0.85)); });
            Add("Canard", 0.9, delegate (Synth s) { return s.Res(0, s.Saw(0, 245 - 60 * (s.T % .3)), 1150, 0.16) * s.Loop(0.3, 9); });
            // Four pitch segments (560, 700, 640, then 900 falling 260 per unit from 0.75), each
            // paired with its own Gate window.
            Add("Coq", 2.0, delegate (Synth s) { return s.Voice(s.T < .25 ? 560 : s.T < .5 ? 700 : s.T < .75 ? 640 : 900 - 260 * (s.T - .75), 1000, 2300) * (s.Gate(0, .2) + s.Gate(.26, .45) + s.Gate(.51, .72) + s.Gate(.76, 1.9)); });
            // Clucks repeat every 0.22 until the factor zeroes them at 0.88. A single higher note
            // at 740 then plays inside the 0.9–1.25 Gate.
            Add("Poule", 1.3, delegate (Synth s) { return s.Voice(480 + (s.T > .9 ? 260 : 0), 900, 1900) * (s.Loop(0.22, 24) * (s.T < .88 ? 1 : 0) + s.Gate(.9, 1.25)); });
            Add("Corbeau", 1.2, delegate (Synth s) { return (s.Voice(360 * s.Wob(47, 0.15), 1250, 2000) + 0.5 * s.Res(0, s.Noise, 1500, 0.3)) * s.On(0.6, 0.65); });
            Add("Chouette", 1.8, delegate (Synth s) { return s.Sin(0, 390 - 30 * s.T) * (s.Gate(0, .3) + s.Gate(.55, .7) + s.Gate(.78, 1.7) * (0.7 + 0.3 * Math.Sin(s.T * 44))); });
            Add("Coucou", 1.2, delegate (Synth s) { return s.Sin(0, s.T < .4 ? 740 : 587) * (s.Gate(0, .28) + s.Gate(.42, 0.95)); });
            Add("Oiseau", 1.2, delegate (Synth s) { return s.Sin(0, 3300 + 1100 * Math.Sin(s.T * 61) + 500 * Math.Sin(s.T * 9)) * s.On(0.24, 0.6); });
            Add("Grenouille", 1.1, delegate (Synth s) { return s.Res(0, s.Sq(0, 70 + 55 * (s.T % .5)), 800, 0.15) * s.On(0.5, 0.65); });
            Add("Abeille", 1.8, delegate (Synth s) { return s.Lp(0, s.Saw(0, 225 * s.Wob(4, 0.08)) + s.Saw(1, 229), 2200) * s.Arc(1.8); });
            Add("Moustique", 1.8, delegate (Synth s) { return s.Saw(0, 640 * s.Wob(2.1, 0.12)) * s.Arc(1.8); });
            Add("Serpent", 1.5, delegate (Synth s) { return s.Hp(0, s.Noise, 4500) * s.Arc(1.5); });
            Add("Lion", 2.2, delegate (Synth s) { return (s.Voice(82 * s.Wob(24, 0.16), 480, 1000) + 1.1 * s.Res(0, s.Noise, 420, 0.4)) * s.Arc(2.2); });

            // This runs last so that every sound exists before file names are attached.
            UseRealRecordings();
        }

        // ---- Real recordings ------------------------------------------
        // A sound listed below plays its embedded MP3 ("Sons.<file>.mp3")
        // instead of its synthesized recipe when that resource exists.
        private static void UseRealRecordings()
        {
            // Resource names are read once and compared with exact string equality, so case
            // matters.
            var embedded = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
            foreach (var board in Boards)
                foreach (var s in board.Value)
                {
                    string file;
                    // The lookup is driven by the sounds in Boards. A sound with no entry, or
                    // whose resource is absent, keeps its File value. An entry naming a board and
                    // sound not in Boards is never read.
                    if (RealFiles.TryGetValue(board.Key + "|" + s.Name, out file)
                        && embedded.Contains("Sons." + file + ".mp3"))
                        s.File = file;
                }
        }

        // Board and sound name ("Board|Sound") to the recording's file name.
        private static readonly Dictionary<string, string> RealFiles = new Dictionary<string, string>
        {
            { "Réactions|Applaudissements", "applaudissements" }, { "Réactions|Foule en folie", "foule" },
            { "Animaux|Chat", "chat" }, { "Animaux|Chien", "chien" }, { "Animaux|Vache", "vache" },
            { "Animaux|Coq", "coq" }, { "Animaux|Loup", "loup" }, { "Dessin animé|Rot", "rot" },
            { "Horreur|Porte qui grince", "porte" }, { "Alarmes et klaxons|Klaxon de voiture", "klaxon" },
            { "Quotidien et nature|Verre brisé", "verre" }, { "Quotidien et nature|Toc toc", "toctoc" },
            { "Fêtes et soirées|Bouchon", "bouchon" },
        };
    }
}
