/*
 * Runs the audio engine, the voices, the saturation, the limiter, the microphone level, the synth
 * and the sound boards, recording and WAV reading through checks on the sound they actually
 * produce. Tone makes sine test signals that go to PlayVoice or PlaySound. Run drives the engine
 * in 441-sample blocks, and Frequency, Dominant and Peak measure what comes out. Each test builds
 * its own engine or effect objects, so nothing carries over between tests; inside
 * TheSynthsPiecesFollowTime, one Synth is reused for several renders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace VoiceLab.Tests
{
    public class AudioTests
    {
        const int Rate = 44100;

        /// <summary>
        /// The length is truncated from seconds × Rate: 0.5 s gives 22050 samples at level × sin.
        /// </summary>
        static float[] Tone(double freq, double seconds, double level = 0.4) =>
            Enumerable.Range(0, (int)(seconds * Rate)).Select(i => (float)(level * Math.Sin(2 * Math.PI * freq * i / Rate))).ToArray();

        // Renders whole 10 ms blocks, as the headphone device asks for them.
        static float[] Run(AudioEngine engine, int blocks)
        {
            var all = new List<float>();
            // 441 samples is 10 ms at 44.1 kHz. One buffer is reused, since AddRange copies each
            // block out before the next Render overwrites it.
            var block = new float[441];
            for (int i = 0; i < blocks; i++) { engine.Render(block); all.AddRange(block); }
            return all.ToArray();
        }

        static double Frequency(float[] data)
        {
            int rising = 0;
            // Counts the crossings from negative to zero or above, one per cycle, and divides by
            // the duration in seconds. 441 crossings in 44100 samples give 441 Hz.
            for (int i = 1; i < data.Length; i++) if (data[i - 1] < 0 && data[i] >= 0) rising++;
            return rising * (double)Rate / data.Length;
        }

        // The strongest frequency from 50 to 1000 Hz, in steps of 5.
        static double Dominant(float[] data)
        {
            double Power(double f)
            {
                // A single DFT bin: the correlation with a cosine and a sine at f, squared and
                // added, gives the power at f.
                double re = 0, im = 0;
                for (int n = 0; n < data.Length; n++) { re += data[n] * Math.Cos(2 * Math.PI * f * n / Rate); im += data[n] * Math.Sin(2 * Math.PI * f * n / Rate); }
                return re * re + im * im;
            }
            // k runs from 10 to 200, giving 50 to 1000 Hz. Because the grid holds exact multiples
            // of 5, tests can compare the result with 220 or 110 using Assert.Equal, and a tie
            // goes to the lower frequency because the sort is stable.
            return Enumerable.Range(10, 191).Select(k => k * 5.0).OrderByDescending(Power).First();
        }

        /// <summary>
        /// Enumerable.Max throws on an empty sequence, so callers always pass data.
        /// </summary>
        static float Peak(IEnumerable<float> data) => data.Max(Math.Abs);

        static double VoicePitch(string voice, float pitch = 0)
        {
            var engine = new AudioEngine { HearVoice = true };
            engine.Effects.Voice = voice;
            engine.Effects.Pitch = pitch;
            engine.PlayVoice(Tone(220, 1));
            // 100 blocks make one second. The first quarter second is dropped, so the start of the
            // output does not weigh on the measured pitch.
            return Dominant(Run(engine, 100).Skip(Rate / 4).ToArray());
        }

        [Fact]
        public void EveryVoiceIsARealEffectOnTheFilePlayedThroughIt()
        {
            Assert.Equal(30, VoiceEffects.Names.Length);
            var natural = new AudioEngine { HearVoice = true };
            natural.PlayVoice(Tone(220, 0.5));
            // The natural voice's output is the reference, which is why the loop skips Names[0],
            // the natural voice.
            var plain = Run(natural, 50);
            foreach (string voice in VoiceEffects.Names.Skip(1))
            {
                var engine = new AudioEngine { HearVoice = true };
                engine.Effects.Voice = voice;
                Assert.Equal(voice, engine.Effects.Voice);
                engine.PlayVoice(Tone(220, 0.5));
                var output = Run(engine, 50);
                Assert.All(output, v => Assert.True(float.IsFinite(v)));
                Assert.True(Peak(output) > 0.005, voice + " is silent");
                // Zip pairs the samples one to one; a voice passes if any sample differs from the
                // plain one by more than 0.01.
                Assert.True(output.Zip(plain, (a, b) => Math.Abs(a - b)).Max() > 0.01, voice + " changes nothing");
            }
        }

        [Fact]
        public void ShiftedVoicesMoveThePitchAndThePitchFaderAddsToThem()
        {
            Assert.Equal(220, VoicePitch("Naturelle"));
            Assert.Equal(440, VoicePitch("Écureuil"));          // an octave up
            Assert.Equal(110, VoicePitch("Titan"));             // an octave down
            // The voice's -5 semitones plus -7 from the fader make -12, an octave below 220 Hz.
            // TakesPitch is false both for a voice with no shifts and for a name that matches no
            // voice.
            Assert.Equal(110, VoicePitch("Grave", -7));         // -5 and -7 semitones
            Assert.True(VoiceEffects.TakesPitch("Grave"));
            Assert.False(VoiceEffects.TakesPitch("Téléphone"));
            Assert.False(VoiceEffects.TakesPitch("Inconnue"));
        }

        [Fact]
        public void AnUnknownVoiceFallsBackToTheNaturalOne()
        {
            var effects = new VoiceEffects { Voice = "Inconnue" };
            Assert.Equal("Naturelle", effects.Voice);
            // The natural voice has no stage, and the default mode Sans returns the sample as it
            // is, so 0.3 comes back exactly.
            Assert.Equal(0.3f, effects.Process(0.3f));
        }

        [Fact]
        public void SaturationModesShapeWithinHalfScaleAndSansLeavesTheSampleAlone()
        {
            Assert.Equal(0.9f, VoiceEffects.Saturate(0.9f, SaturationMode.Sans, 1));
            foreach (var mode in new[] { SaturationMode.Normal, SaturationMode.Sale, SaturationMode.Mort })
            {
                // Normal stays below 0.5 through tanh/2, Sale is clamped to -0.35…0.5, and Mort
                // can reach at most 3/6.
                for (float x = -1; x <= 1; x += 0.05f) Assert.InRange(VoiceEffects.Saturate(x, mode, 1), -0.5f, 0.5f);
                // More drive, more gain into the curve.
                Assert.True(Math.Abs(VoiceEffects.Saturate(0.05f, mode, 1)) > Math.Abs(VoiceEffects.Saturate(0.05f, mode, 0)), mode.ToString());
            }
            // With drive 0 the gain is 1, so -1 × 1.5 = -1.5 is clamped at -0.35.
            Assert.Equal(-0.35f, VoiceEffects.Saturate(-1, SaturationMode.Sale, 0));
            // Mort cuts the curve into steps of a sixth.
            float step = VoiceEffects.Saturate(0.03f, SaturationMode.Mort, 0.5f) * 6;
            // Drive 0.5 gives a gain of 4.5, so tanh(0.03 × 4.5 × 4 = 0.54) ≈ 0.493. Times 3 that
            // is 1.48, which rounds to 1, giving 1/6; times 6, the step is exactly 1.
            Assert.Equal(Math.Round(step), step, 4);
        }

        [Fact]
        public void SaturateSoundsRunsTheSoundsThroughTheVoiceMode()
        {
            float[] Play(bool saturate)
            {
                var engine = new AudioEngine { SaturateSounds = saturate, HeadphoneVolume = 1 };
                engine.Effects.Mode = SaturationMode.Sale;
                engine.Effects.Drive = 1;
                // The last argument is the loop flag; false plays the clip once.
                engine.PlaySound("a", Tone(440, 0.2, 0.9), 1, false);
                return Run(engine, 10);
            }
            Assert.InRange(Peak(Play(false)), 0.6, 0.65);     // 0.9 × SoundVolume 0.7
            // At drive 1 the gain is 8, so 0.9 × 8 × 1.5 = 10.8 and the positive peaks are clamped
            // at 0.5.
            Assert.InRange(Peak(Play(true)), 0.34, 0.36);     // clipped at 0.5, then × 0.7
        }

        [Fact]
        public void HeadphonesHearTheVoiceOnlyWhenAskedButTheCableAlwaysCarriesIt()
        {
            var engine = new AudioEngine { HearVoice = false };
            engine.PlayVoice(Tone(220, 0.2));
            // With HearVoice off, the headphones stay silent, while the scope and Peak still show
            // the voice.
            Assert.Equal(0, Peak(Run(engine, 10)));
            var scope = new float[AudioEngine.ScopeSize];
            engine.CopyScope(scope);
            Assert.InRange(Peak(scope), 0.3, 0.33);          // 0.4 × VoiceVolume 0.8
            Assert.InRange(engine.Peak, 0.3, 0.33);

            engine = new AudioEngine { HearVoice = true, HeadphoneVolume = 0.25f };
            engine.PlayVoice(Tone(220, 0.2));
            // 0.32 × 0.25 = 0.08 on the headphones.
            Assert.InRange(Peak(Run(engine, 10)), 0.075, 0.085);
        }

        [Fact]
        public void TheLimiterKeepsALoudMixUnderFullScaleAndLetsGo()
        {
            var engine = new AudioEngine { HeadphoneVolume = 1, SoundVolume = 1 };
            engine.PlaySound("a", Tone(100, 0.5, 1), 1, false);
            engine.PlaySound("b", Tone(150, 0.5, 1), 1, false);
            // Two full-scale tones add up to nearly 2, and the limiter holds the mix under its
            // 0.98 ceiling, with a small margin for float rounding.
            Assert.InRange(Peak(Run(engine, 20)), 0.9, 0.9801);

            var limiter = new Limiter();
            // An input of 2 sets the gain to 0.49, so the output is 0.98.
            Assert.Equal(0.98f, limiter.Process(2f), 4);
            // After a second of silence, the remaining gap of 0.51 shrinks by a factor of
            // 0.9998^44100 ≈ 0.00015, so the gain is back at about 1.
            for (int i = 0; i < Rate; i++) limiter.Process(0);
            Assert.Equal(0.5f, limiter.Process(0.5f), 2);
        }

        [Fact]
        public void MicLevelGatesLevelsAndHearsHowling()
        {
            var mic = new MicLevel();
            var random = new Random(1);
            var block = new float[441];
            // Steady faint noise: the gate closes after its hold.
            for (int b = 0; b < 200; b++)
            {
                for (int i = 0; i < block.Length; i++) block[i] = (float)(random.NextDouble() - 0.5) * 0.002f;
                // Process changes the block in place, so block holds the output after each call.
                // 200 blocks make two seconds.
                mic.Process(block, block.Length);
            }
            Assert.True(Peak(block) < 0.001);
            // Speech opens it and is brought up toward half scale, never past the soft clip.
            for (int b = 0; b < 150; b++)
            {
                // The phase runs on from block to block through b × 441 + i, so the 150 blocks
                // form one unbroken 1.5 s tone.
                for (int i = 0; i < block.Length; i++) block[i] = (float)(0.05 * Math.Sin(2 * Math.PI * 200 * (b * 441 + i) / Rate));
                mic.Process(block, block.Length);
            }
            Assert.InRange(Peak(block), 0.3, 1.0);
            Assert.False(mic.Howling);
            // Two seconds loud without a break is howling.
            for (int b = 0; b < 201; b++)
            {
                for (int i = 0; i < block.Length; i++) block[i] = (float)(0.5 * Math.Sin(2 * Math.PI * 300 * (b * 441 + i) / Rate));
                mic.Process(block, block.Length);
            }
            Assert.True(mic.Howling);
            mic.Reset();
            Assert.False(mic.Howling);
        }

        [Fact]
        public void TheBoardsHoldTheirSynthesizedSounds()
        {
            // Boards is indexed and has Key and Value, so the order of the boards and of the pads
            // within them is what these checks rely on.
            Assert.Equal(new[] { "Dessin animé", "Réactions", "Animaux" }, SoundPack.Boards.Select(b => b.Key).Take(3));
            Assert.All(SoundPack.Boards.Take(3), b => Assert.Equal(21, b.Value.Count));
            var boing = SoundPack.Boards[0].Value[0];
            Assert.Equal("Boing", boing.Name);
            Assert.Equal("saut", boing.Icon);
            Assert.Equal("chat", SoundPack.Boards[2].Value[1].Icon);
            foreach (var sound in SoundPack.Boards.Take(3).SelectMany(b => b.Value))
            {
                var data = sound.Samples;
                // Render makes (int)(Seconds × Rate) samples.
                Assert.Equal((int)(sound.Seconds * Rate), data.Length);
                Assert.InRange(Peak(data), 0.5f, 0.9001f);
                Assert.Same(data, sound.Samples);                  // rendered once
                // The fade's edge factor is 0 at the first and last index, so both ends come out
                // as zero.
                Assert.True(Math.Abs(data[0]) < 1e-6 && Math.Abs(data[^1]) < 1e-6, sound.Name + " clicks");
            }
        }

        [Fact]
        public void TheSynthsPiecesFollowTime()
        {
            var s = new Synth();
            var arc = s.Render(x => x.Arc(0.5), 1);
            // At 0.25 s, Arc(0.5) is sin(π/2) = 1; at 0.75 s it has ended.
            Assert.Equal(1, arc[Rate / 4], 3);
            Assert.Equal(0, arc[Rate * 3 / 4]);
            var glide = s.Render(x => x.Glide(100, 400, 0.5), 1);
            // Glide(100, 400, 0.5) at 0.25 s gives 100 × 4^0.5 = 200.
            Assert.Equal(200, glide[Rate / 4], 1);                  // halfway is an octave
            Assert.Equal(400, glide[Rate * 3 / 4], 1);
            var hit = s.Render(x => x.Hit(0.5, 2), 1);
            Assert.Equal(0, hit[Rate / 4]);
            // Hit(0.5, 2) at 0.75 s gives exp(-2 × 0.25) = exp(-0.5).
            Assert.Equal(Math.Exp(-0.5), hit[Rate * 3 / 4], 3);
            var gate = s.Render(x => x.Gate(0.2, 0.4) + x.On(0.1, 0.5) * 10, 1);
            // At 0.32 s, Gate's edge is min(0.12, 0.08), which clamps to 1. On's position is 0.02
            // and min(0.02, 0.03) also clamps to 1, so 1 + 10 = 11.
            Assert.Equal(11, gate[(int)(0.32 * Rate)], 3);          // inside both
            // At 0.58 s, Gate's edge is min(0.38, -0.18) and On's is min(0.08, -0.03), so both
            // clamp to 0.
            Assert.Equal(0, gate[(int)(0.58 * Rate)], 3);           // after the gate, in an off half
            var seq = s.Render(x => x.Seq(0.1, 1, 2, 3), 1);
            // Steps of 0.1 s place the first three reads at indexes 0, 1 and 2. The last sample,
            // at index 9, is capped at the final value.
            Assert.Equal(new float[] { 1, 2, 3, 3 }, new[] { seq[100], seq[Rate / 10 + 100], seq[Rate / 5 + 100], seq[Rate - 1] });
            // A slot's oscillator keeps its own phase: 441 Hz for a second crosses zero 441 times.
            Assert.InRange(Frequency(s.Render(x => x.Sin(0, 441) + 0 * x.Sin(1, 1000), 1)), 440, 442);
        }

        [Fact]
        public void PadsPlayStopAndReportProgress()
        {
            var engine = new AudioEngine();
            var clip = Tone(300, 0.1);
            engine.PlaySound("Animaux|Chat", clip, 1, false);
            Assert.True(engine.IsPlaying("Animaux|Chat"));
            Run(engine, 5);
            // The clip is 4410 samples, and 5 blocks are 2205 of them, so it is half done.
            Assert.Equal(0.5, engine.Progress()["Animaux|Chat"], 3);
            engine.StopSound("Animaux|Chat");
            Assert.False(engine.IsPlaying("Animaux|Chat"));
            Assert.Empty(engine.Progress());
            // The fade lasts a few ms, then the clip is gone.
            var tail = Run(engine, 2);
            Assert.True(Math.Abs(tail[0]) > 0);
            // Of the 882 samples, the first is still sounding and everything from 400 on (about 9
            // ms) is silent.
            Assert.Equal(0, Peak(tail.Skip(400)));

            engine.PlaySound("x", clip, 1, true);
            engine.PlaySound("y", clip, 1, false);
            // An empty clip never counts as playing.
            engine.PlaySound("z", new float[0], 1, false);
            Assert.False(engine.IsPlaying("z"));
            // 15 blocks are 6615 samples, longer than the 4410 of the clip, so the one-shot has
            // ended and the looping one goes on.
            Run(engine, 15);
            Assert.True(engine.IsPlaying("x"));                   // looping
            Assert.False(engine.IsPlaying("y"));                  // ended
            engine.PlayVoice(clip);
            engine.StopSounds();
            Assert.False(engine.IsPlaying("x"));
            Run(engine, 2);
            // The first Run lets the fades from StopSounds finish; the two blocks after it must be
            // silent.
            Assert.Equal(0, Peak(Run(engine, 2)));
        }

        [Fact]
        public void RecordingWritesTheCableMixToAWavThatReadsBack()
        {
            // A Guid keeps the temporary path unique for each run.
            string path = Path.Combine(Path.GetTempPath(), "voicelab-test-" + Guid.NewGuid() + ".wav");
            try
            {
                var engine = new AudioEngine();
                engine.PlayVoice(Tone(220, 0.2));
                engine.StartRecording(path);
                Assert.True(engine.Recording);
                Run(engine, 10);
                var scope = new float[AudioEngine.ScopeSize];
                engine.CopyScope(scope);
                engine.StopRecording();
                Assert.False(engine.Recording);

                var back = WavWriter.Read(path);
                Assert.Equal(4410, back.Length);
                // A 44-byte header plus 2 bytes per sample shows that StopRecording put the real
                // sizes in.
                Assert.Equal(44 + 4410 * 2, new FileInfo(path).Length);
                // The scope holds the newest ScopeSize samples of the cable mix, which must match
                // the end of the file. The 0.0001 tolerance covers 16-bit rounding, whose step is
                // about 0.00003.
                for (int i = 0; i < scope.Length; i++) Assert.Equal(scope[i], back[4410 - scope.Length + i], 0.0001f);

                // The file played through the voice comes out as it went in.
                var player = new AudioEngine { HearVoice = true, VoiceVolume = 1, HeadphoneVolume = 1 };
                player.PlayVoice(back);
                // With the natural voice and both volumes at 1, sample 1000 passes through
                // unchanged to within 4 digits.
                Assert.Equal(back[1000], Run(player, 10)[1000], 4);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void RecordingFailuresAreReported()
        {
            var engine = new AudioEngine();
            // A missing directory throws DirectoryNotFoundException, a subclass of IOException,
            // which ThrowsAny accepts.
            Assert.ThrowsAny<IOException>(() => engine.StartRecording(Path.Combine(Path.GetTempPath(), "nowhere-" + Guid.NewGuid(), "a.wav")));
            Assert.False(engine.Recording);

            // /dev/full exists only on Linux-like systems, where every write to it fails;
            // elsewhere the rest of the test is skipped.
            if (!File.Exists("/dev/full")) return;
            var messages = new List<string>();
            engine.Failed += messages.Add;
            // The open succeeds and the writes fail later, while the blocks render. The single
            // message shows the failure is reported once, even though many blocks follow it.
            engine.StartRecording("/dev/full");
            Run(engine, 20);
            Assert.False(engine.Recording);
            Assert.Single(messages);
            Assert.StartsWith("Enregistrement interrompu", messages[0]);
            // The failed file is closed, not left open.
            Assert.DoesNotContain(Directory.GetFiles("/proc/self/fd"), fd => new FileInfo(fd).LinkTarget == "/dev/full");
        }

        [Fact]
        public void ReadingAWavMixesItsChannelsResamplesAndRefusesOtherFormats()
        {
            string path = Path.GetTempFileName();
            try
            {
                // 22.05 kHz stereo 16-bit with an extra chunk before the data.
                using (var w = new BinaryWriter(File.Create(path)))
                {
                    // Write(char[]) writes the characters as single bytes here; a RIFF size of 0
                    // passes because Read ignores it.
                    w.Write("RIFF".ToCharArray()); w.Write(0); w.Write("WAVEfmt ".ToCharArray());
                    w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(22050); w.Write(22050 * 4); w.Write((short)4); w.Write((short)16);
                    // An odd chunk size of 3 makes Read skip 3 bytes plus a pad byte, which
                    // matches the 4 bytes written.
                    w.Write("LIST".ToCharArray()); w.Write(3); w.Write(new byte[4]);
                    w.Write("data".ToCharArray()); w.Write(400);
                    // Each frame is left 16384 (0.5) and right 0, which mix to 0.25. The 100
                    // frames at 22050 Hz resample to 200.
                    for (int i = 0; i < 100; i++) { w.Write((short)16384); w.Write((short)0); }
                }
                var data = WavWriter.Read(path);
                Assert.Equal(200, data.Length);
                Assert.All(data, v => Assert.Equal(0.25f, v, 3));

                // "AVI " where "WAVE" should be fails the second header check.
                File.WriteAllBytes(path, new byte[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F', 0, 0, 0, 0, (byte)'A', (byte)'V', (byte)'I', (byte)' ' });
                Assert.Throws<InvalidDataException>(() => WavWriter.Read(path));
            }
            finally { File.Delete(path); }
        }
    }
}
