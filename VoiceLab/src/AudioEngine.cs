/*
 * Runs the realtime audio on one background thread that owns the winmm devices. Each pass of the
 * loop reads finished microphone buffers into micQueue, then refills finished headphone buffers by
 * calling Render, which mixes voice, effects and sound clips sample by sample and also queues the
 * cable mix into castQueue for the broadcast output to drain. In the loop, Render is called only
 * through the headphone output, so the headphone device paces the whole mix. deviceLock guards
 * device handles and is never taken while mixLock is held; mixLock guards the mix state shared
 * with UI calls. Device events wake the loop, with a 20 ms poll as backstop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace VoiceLab
{
    /// <summary>
    /// The whole audio path, 44.1 kHz mono:
    /// microphone → voice effects → headphone monitor
    ///                            → sounds (mixed underneath) → virtual cable → Discord
    /// </summary>
    public class AudioEngine : IDisposable
    {
        private const int Rate = 44100;
        private const int Block = 441;        // 10 ms of audio per device buffer
        /// <summary>
        /// Six 10 ms output buffers queue about 60 ms ahead of the device; eight input buffers give
        /// the microphone 80 ms of slack.
        /// </summary>
        private const int OutBuffers = 6;
        private const int InBuffers = 8;
        public const int ScopeSize = 2048;
        private const int CallbackEvent = 0x00050000;  // CALLBACK_EVENT

        public readonly VoiceEffects Effects = new VoiceEffects();
        public readonly MicLevel Mic = new MicLevel();

        public volatile bool HearVoice;        // whether your own voice is heard in the headphones
        public volatile bool SaturateSounds;   // may be refreshed by the UI during playback
        public volatile float VoiceVolume = 0.8f;
        public volatile float SoundVolume = 0.7f;
        public volatile float HeadphoneVolume = 0.5f;
        /// <summary>
        /// Level for a meter, written by Render from the cable mix.
        /// </summary>
        public volatile float Peak;

        private readonly object deviceLock = new object();    // serializes device open/close/pump
        private readonly object mixLock = new object();       // guards the sound mix and queues
        /// <summary>
        /// Passed to winmm as the callback event, so a device finishing a buffer wakes the loop;
        /// the open methods also set it to pump at once.
        /// </summary>
        private readonly AutoResetEvent wake = new AutoResetEvent(false);

        /// <summary>
        /// Clips in play; a stopped clip stays here with Stopping set until its fade reaches zero,
        /// and Render removes it.
        /// </summary>
        private readonly List<Playing> sounds = new List<Playing>();
        /// <summary>
        /// micQueue carries microphone samples from ReadMic to Render, decoupling the input
        /// device's timing from the output's.
        /// </summary>
        private readonly Queue<float> micQueue = new Queue<float>();
        private readonly Queue<float> castQueue = new Queue<float>();
        private readonly Limiter headLimiter = new Limiter();
        private readonly Limiter castLimiter = new Limiter();
        /// <summary>
        /// Ring buffer for the oscilloscope; scopePos is the next slot to write, which is also the
        /// oldest sample.
        /// </summary>
        private readonly float[] scope = new float[ScopeSize];
        private int scopePos;
        /// <summary>
        /// Scratch block reused for each microphone buffer, so the audio thread allocates nothing
        /// per buffer.
        /// </summary>
        private readonly float[] micBlock = new float[Block];

        /// <summary>
        /// A voice clip is mixed into the voice path, so unlike sounds it goes through the effects
        /// and VoiceVolume.
        /// </summary>
        private Playing voiceFile;
        private WavWriter recorder;

        // Input
        private IntPtr inHandle;
        private Buffer[] inBuffers;

        // Outputs
        private readonly Output headphones = new Output();
        private readonly Output broadcast = new Output();

        private Thread thread;
        private volatile bool running;

        public event Action<string> Failed;

        public bool MicActive => inHandle != IntPtr.Zero;
        public bool Recording => recorder != null;
        public bool Broadcasting => broadcast.IsOpen;

        public void Start()
        {
            running = true;
            // Highest priority because the loop has to refill 10 ms buffers on time; as a
            // background thread it does not keep the process alive on exit.
            thread = new Thread(Loop) { IsBackground = true, Priority = ThreadPriority.Highest };
            thread.Start();
        }

        public void Dispose()
        {
            running = false;
            // Waits at most one second for the loop to finish its pass before the devices it may
            // be pumping are closed.
            if (thread != null) thread.Join(1000);

            CloseMic();
            lock (deviceLock)
            {
                headphones.Close();
                broadcast.Close();
            }
            StopRecording();
        }

        // ---- Sounds --------------------------------------------------------

        public void PlaySound(string key, float[] data, float volume, bool loop)
        {
            // An empty clip is ignored, since Render would read Data[0] on its first sample.
            if (data.Length == 0) return;
            lock (mixLock)
            {
                StopSound(key);    // a given sound never overlaps itself
                // The earlier instance, now marked Stopping, fades out while the new one starts
                // from position 0.
                sounds.Add(new Playing { Key = key, Data = data, Volume = volume, Loop = loop });
            }
        }

        public void StopSound(string key)
        {
            // Marks every instance with the key, so an older fading instance and the current one
            // both stop.
            lock (mixLock) foreach (var s in sounds) if (s.Key == key) s.Stopping = true;
        }

        public bool IsPlaying(string key)
        {
            // Fading instances count as stopped, so a replayed key reports only its new instance.
            lock (mixLock) return sounds.Exists(s => s.Key == key && !s.Stopping);
        }

        public void PlayVoice(float[] data)
        {
            if (data == null || data.Length == 0) return;
            // A new voice clip replaces any one still playing rather than mixing with it.
            lock (mixLock) voiceFile = new Playing { Data = data };
        }

        public void StopSounds()
        {
            lock (mixLock)
            {
                foreach (var s in sounds) s.Stopping = true;
                // The voice clip is cut at once, without the fade the sounds get.
                voiceFile = null;
            }
        }

        /// <summary>0–1 for each playing sound, for bars that fill in.</summary>
        public Dictionary<string, double> Progress()
        {
            var result = new Dictionary<string, double>();
            lock (mixLock)
                foreach (var s in sounds)
                    if (!s.Stopping) result[s.Key] = (double)s.Pos / s.Data.Length;
            return result;
        }

        /// <summary>The last ScopeSize mixed samples, oldest first.</summary>
        public void CopyScope(float[] target)
        {
            lock (mixLock)
                for (int i = 0; i < ScopeSize; i++) target[i] = scope[(scopePos + i) % ScopeSize];
        }

        public void StartRecording(string path)
        {
            // The file is opened before taking mixLock, so the audio thread is not blocked
            // meanwhile, and a failing constructor leaves recorder unchanged.
            var writer = new WavWriter(path, Rate);
            lock (mixLock) recorder = writer;
        }

        public void StopRecording()
        {
            WavWriter writer;
            // The writer is detached under the lock and disposed outside it, so Render stops
            // writing first and never waits on the file close.
            lock (mixLock) { writer = recorder; recorder = null; }
            if (writer != null) writer.Dispose();
        }

        // ---- The mix -------------------------------------------------------

        /// <summary>
        /// Produces exactly one block.
        /// </summary>
        public void Render(float[] output)
        {
            string fail = null;
            lock (mixLock)
            {
                float peak = 0;
                for (int n = 0; n < output.Length; n++)
                {
                    // An empty micQueue yields silence rather than waiting, so a late or closed
                    // microphone never stalls the outputs.
                    float voice = micQueue.Count > 0 ? micQueue.Dequeue() : 0f;

                    if (voiceFile != null)
                    {
                        voice += voiceFile.Data[voiceFile.Pos++];
                        // The voice clip ends after its last sample; it never loops.
                        if (voiceFile.Pos >= voiceFile.Data.Length) voiceFile = null;
                    }

                    voice = Effects.Process(voice) * VoiceVolume;

                    float sound = 0;
                    // Walking backwards lets RemoveAt drop finished clips without skipping the
                    // next one.
                    for (int i = sounds.Count - 1; i >= 0; i--)
                    {
                        var s = sounds[i];
                        sound += s.Data[s.Pos++] * s.Volume * s.Fade;

                        if (s.Stopping) s.Fade -= 0.003f;     // a few ms of fade so sounds never click
                        if (s.Pos >= s.Data.Length && s.Loop) s.Pos = 0;
                        // Fade falls 0.003 per sample, so a stopping clip goes silent after about
                        // 334 samples, some 7.6 ms. A looping clip has already wrapped above, so
                        // only one-shot clips end here at their last sample.
                        if (s.Pos >= s.Data.Length || s.Fade <= 0) sounds.RemoveAt(i);
                    }

                    // Sound clips reuse the voice effects' saturation mode and drive when
                    // SaturateSounds is set.
                    if (SaturateSounds) sound = VoiceEffects.Saturate(sound, Effects.Mode, Effects.Drive);
                    sound *= SoundVolume;
                    // The cable and the headphones each have their own limiter, so their gain
                    // states never affect each other.
                    float cast = castLimiter.Process(voice + sound);
                    peak = Math.Max(peak, Math.Abs(cast));

                    scope[scopePos] = cast;
                    scopePos = (scopePos + 1) % ScopeSize;

                    // Samples queue only while the cable is open; after the block, a backlog above
                    // Rate/10 = 4410 samples (100 ms) is cut from the oldest end down to Rate/25 =
                    // 1764 (40 ms).
                    if (broadcast.IsOpen) castQueue.Enqueue(cast);    // the cable always carries sounds

                    if (recorder != null)
                    {
                        // After an IO error the recorder is closed and dropped, so the failure is
                        // reported once and later samples are not written.
                        try { recorder.Write(cast); }
                        catch (IOException e)
                        {
                            try { recorder.Dispose(); } catch (IOException) { }
                            recorder = null; fail = "Enregistrement interrompu : " + e.Message;
                        }
                    }

                    // Headphones hear the voice only when HearVoice is set but always hear sounds;
                    // HeadphoneVolume is applied after the limiter.
                    output[n] = headLimiter.Process((HearVoice ? voice : 0f) + sound) * HeadphoneVolume;
                }

                // Never let the cable stream fall behind — it must not drift from Discord
                if (castQueue.Count > Rate / 10)
                    while (castQueue.Count > Rate / 25) castQueue.Dequeue();

                // Peak jumps to a louder block at once and otherwise decays 10% per block.
                Peak = Math.Max(peak, Peak * 0.9f);
            }
            // Raised after mixLock is released, so threads waiting on the mix are not held up by
            // the handler.
            if (fail != null) Fail(fail);
        }

        private void RenderBroadcast(float[] output)
        {
            // Drains the samples Render queued; when it runs dry it plays silence instead of
            // waiting.
            lock (mixLock)
                for (int n = 0; n < output.Length; n++)
                    output[n] = castQueue.Count > 0 ? castQueue.Dequeue() : 0f;
        }

        private void Fail(string message)
        {
            // From the loop this runs on the audio thread, so handlers that touch the UI need to
            // marshal to it.
            if (Failed != null) Failed(message);
        }

        // ---- Devices -------------------------------------------------------

        [DllImport("winmm.dll")] private static extern int waveInGetNumDevs();
        [DllImport("winmm.dll")] private static extern int waveOutGetNumDevs();
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int waveInGetDevCaps(IntPtr id, out WAVEINCAPS caps, int size);
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int waveOutGetDevCaps(IntPtr id, out WAVEOUTCAPS caps, int size);

        public static List<string> InputNames()
        {
            var names = new List<string>();
            // The list index is the device id that OpenMic takes.
            for (int i = 0; i < waveInGetNumDevs(); i++)
            {
                waveInGetDevCaps((IntPtr)i, out WAVEINCAPS caps, Marshal.SizeOf(typeof(WAVEINCAPS)));
                names.Add(caps.szPname);
            }
            return names;
        }

        public static List<string> OutputNames()
        {
            var names = new List<string>();
            for (int i = 0; i < waveOutGetNumDevs(); i++)
            {
                waveOutGetDevCaps((IntPtr)i, out WAVEOUTCAPS caps, Marshal.SizeOf(typeof(WAVEOUTCAPS)));
                names.Add(caps.szPname);
            }
            return names;
        }

        public void OpenHeadphones(int device)
        {
            // Setting wake makes the loop fill the new device's buffers right away instead of
            // after up to 20 ms.
            lock (deviceLock) headphones.Open(device, wake);
            wake.Set();
        }

        public void OpenBroadcast(int device)
        {
            // Stale cable samples are dropped before the new device starts.
            lock (mixLock) castQueue.Clear();
            lock (deviceLock) broadcast.Open(device, wake);
            wake.Set();
        }

        public void CloseBroadcast()
        {
            lock (deviceLock) broadcast.Close();
            lock (mixLock) castQueue.Clear();
        }

        public void OpenMic(int device)
        {
            lock (deviceLock)
            {
                CloseMic();
                Mic.Reset();   // a fresh noise-floor estimate; old automation state would hurt

                var format = Format();
                // Check resets the handle to zero and throws on a nonzero code, so MicActive stays
                // false after a failed open.
                Check(waveInOpen(out inHandle, device, ref format, wake.SafeWaitHandle.DangerousGetHandle(),
                    IntPtr.Zero, CallbackEvent), "le micro", ref inHandle);

                inBuffers = new Buffer[InBuffers];
                // All eight buffers are prepared and queued before waveInStart, so recording has
                // somewhere to land from the first sample.
                for (int i = 0; i < InBuffers; i++)
                {
                    inBuffers[i] = new Buffer(Block);
                    waveInPrepareHeader(inHandle, inBuffers[i].Header, Buffer.HeaderSize);
                    waveInAddBuffer(inHandle, inBuffers[i].Header, Buffer.HeaderSize);
                }

                int code = waveInStart(inHandle);
                if (code != 0)
                {
                    // CloseMic unprepares and frees the buffers already queued before the error is
                    // thrown.
                    CloseMic();
                    throw new InvalidOperationException("Impossible de démarrer le micro (code " + code + ").");
                }
            }
        }

        private static void Check(int code, string what, ref IntPtr handle)
        {
            if (code == 0) return;
            handle = IntPtr.Zero;
            throw new InvalidOperationException("Impossible d'ouvrir " + what + " (code " + code +
                "). Vérifiez qu'il est branché et autorisé dans Windows.");
        }

        public void CloseMic()
        {
            lock (deviceLock)
            {
                // Does nothing when no microphone is open, so it may be called repeatedly, as
                // OpenMic and Dispose do.
                if (inHandle == IntPtr.Zero) return;
                // waveInReset returns every queued buffer to the application first, so unpreparing
                // and freeing them afterwards does not race the driver.
                waveInReset(inHandle);
                foreach (var b in inBuffers)
                {
                    waveInUnprepareHeader(inHandle, b.Header, Buffer.HeaderSize);
                    b.Free();
                }
                waveInClose(inHandle);
                inHandle = IntPtr.Zero;
            }
            // Queued samples from the closed device are discarded so they are not played after a
            // new one opens.
            lock (mixLock) micQueue.Clear();
        }

        // ---- Realtime loop -------------------------------------------------

        private void Loop()
        {
            // Each pass reads the mic, then refills the headphones (which runs Render and fills
            // castQueue), then the cable, so the cable drains samples produced in the same pass.
            while (running)
            {
                string fail = null;
                lock (deviceLock)
                {
                    // Only the last failure message of a pass is kept, and it is raised after
                    // deviceLock is released.
                    if (inHandle != IntPtr.Zero && !ReadMic()) fail = "Le micro a été débranché.";
                    if (!headphones.Pump(Render)) fail = "Le casque a été débranché. Choisissez une autre sortie dans les réglages.";
                    if (!broadcast.Pump(RenderBroadcast)) fail = "Le câble virtuel n'est plus disponible.";
                }
                if (fail != null) Fail(fail);
                // Waits for a device buffer to complete, or at most 20 ms.
                wake.WaitOne(20);
            }
        }

        private bool ReadMic()
        {
            foreach (var b in inBuffers)
            {
                // Buffers still owned by the driver are skipped; only ones flagged done are read
                // and requeued.
                if (!b.Done) continue;

                // dwBytesRecorded counts bytes; at 2 bytes per 16-bit mono sample, a full 882-byte
                // buffer yields 441 frames.
                int frames = b.Recorded / 2;
                Marshal.Copy(b.Data, b.Samples, 0, frames);
                // Dividing by 32768 maps -32768..32767 to -1 up to just under 1.
                for (int i = 0; i < frames; i++) micBlock[i] = b.Samples[i] / 32768f;

                Mic.Process(micBlock, frames);

                // Feedback monitoring is switched off as soon as howling is detected.
                if (HearVoice && Mic.Howling)
                {
                    HearVoice = false;
                    Mic.Reset();
                    Fail("Ça sifflait : le retour est coupé. Mettez un casque ou baissez le volume.");
                }

                lock (mixLock)
                {
                    for (int i = 0; i < frames; i++) micQueue.Enqueue(micBlock[i]);
                    // If Render falls behind, a backlog above Rate*8/100 = 3528 samples (80 ms) is
                    // cut from the oldest end to 1323 (30 ms), bounding mic latency.
                    if (micQueue.Count > Rate * 8 / 100)
                        while (micQueue.Count > Rate * 3 / 100) micQueue.Dequeue();
                }

                // Requeueing hands the buffer back to the driver; a failure closes the mic and
                // makes the loop report it.
                if (waveInAddBuffer(inHandle, b.Header, Buffer.HeaderSize) != 0)
                {
                    CloseMic();
                    return false;
                }
            }
            return true;
        }

        private static WAVEFORMATEX Format()
        {
            // 16-bit mono PCM at 44.1 kHz: 2 bytes per frame and 88200 bytes per second; cbSize
            // stays 0, as plain PCM needs no extra bytes.
            return new WAVEFORMATEX
            {
                wFormatTag = 1,            // PCM
                nChannels = 1,
                nSamplesPerSec = Rate,
                nAvgBytesPerSec = Rate * 2,
                nBlockAlign = 2,
                wBitsPerSample = 16
            };
        }

        // ---- One device at a time (headphones or cable) -------------------

        /// <summary>
        /// One winmm output with its own six buffers and a Block-sized mix array that render
        /// fills for each buffer.
        /// </summary>
        private class Output
        {
            private IntPtr handle;
            private Buffer[] buffers;
            private readonly float[] mix = new float[Block];

            public bool IsOpen => handle != IntPtr.Zero;

            public void Open(int device, AutoResetEvent wake)
            {
                // Reopening first closes any device already open, so a switch does not leave the
                // old handle or buffers behind.
                Close();
                var format = Format();
                Check(waveOutOpen(out handle, device, ref format, wake.SafeWaitHandle.DangerousGetHandle(),
                    IntPtr.Zero, CallbackEvent), "la sortie audio", ref handle);

                buffers = new Buffer[OutBuffers];
                for (int i = 0; i < OutBuffers; i++)
                {
                    buffers[i] = new Buffer(Block);
                    // Buffers are prepared but not written here; the first Pump finds them
                    // unqueued and writes all six, about 60 ms ahead.
                    waveOutPrepareHeader(handle, buffers[i].Header, Buffer.HeaderSize);
                }
            }

            /// <summary>Refills every buffer the device has finished playing. Returns false on failure.</summary>
            public bool Pump(Action<float[]> render)
            {
                // A closed output counts as success, so the loop reports nothing for a device that
                // is not open.
                if (!IsOpen) return true;
                foreach (var b in buffers)
                {
                    // A buffer is refilled if it was never sent or if the driver has marked it
                    // done.
                    if (!b.Queued || b.Done)
                    {
                        render(mix);
                        for (int i = 0; i < Block; i++)
                            b.Samples[i] = (short)(Math.Max(-1f, Math.Min(1f, mix[i])) * 32767f);
                        Marshal.Copy(b.Samples, 0, b.Data, Block);
                        b.Queued = true;
                        // A failed write closes the device; IsOpen then turns false, and for the
                        // cable Render stops queueing samples.
                        if (waveOutWrite(handle, b.Header, Buffer.HeaderSize) != 0)
                        {
                            Close();
                            return false;
                        }
                    }
                }
                return true;
            }

            public void Close()
            {
                if (!IsOpen) return;
                // waveOutReset stops playback and returns all buffers, so unpreparing and freeing
                // afterwards does not race the driver.
                waveOutReset(handle);
                foreach (var b in buffers)
                {
                    waveOutUnprepareHeader(handle, b.Header, Buffer.HeaderSize);
                    b.Free();
                }
                waveOutClose(handle);
                handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Pos is the next sample index into Data, and Fade drops from 1 toward 0 only once
        /// Stopping is set.
        /// </summary>
        private class Playing
        {
            public string Key;
            public float[] Data;
            public int Pos;
            public float Volume = 1f;
            public bool Loop;
            public bool Stopping;
            public float Fade = 1f;
        }

        private class Buffer
        {
            /// <summary>
            /// Sample data and the WAVEHDR live in unmanaged memory because the driver uses them
            /// after the call returns and the garbage collector could move managed arrays; Samples
            /// is the managed staging copy.
            /// </summary>
            public readonly IntPtr Data;
            public readonly IntPtr Header;
            public readonly short[] Samples;
            public bool Queued;

            /// <summary>
            /// Offsets are looked up once so Done and Recorded read the live header the driver
            /// updates, rather than a marshalled copy.
            /// </summary>
            private static readonly int FlagsOffset =
                (int)Marshal.OffsetOf(typeof(WAVEHDR), "dwFlags");
            private static readonly int RecordedOffset =
                (int)Marshal.OffsetOf(typeof(WAVEHDR), "dwBytesRecorded");

            public Buffer(int frames)
            {
                Samples = new short[frames];
                Data = Marshal.AllocHGlobal(frames * 2);
                Header = Marshal.AllocHGlobal(HeaderSize);
                // dwBufferLength is in bytes: 441 frames take 882 bytes.
                Marshal.StructureToPtr(new WAVEHDR { lpData = Data, dwBufferLength = frames * 2 }, Header, false);
            }

            public bool Done => (Marshal.ReadInt32(Header, FlagsOffset) & 1) != 0;   // WHDR_DONE
            public int Recorded => Marshal.ReadInt32(Header, RecordedOffset);

            public static readonly int HeaderSize = Marshal.SizeOf(typeof(WAVEHDR));

            /// <summary>
            /// Called only after the header is unprepared, as both close paths do.
            /// </summary>
            public void Free()
            {
                Marshal.FreeHGlobal(Data);
                Marshal.FreeHGlobal(Header);
            }
        }

        // ---- winmm ---------------------------------------------------------

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WAVEINCAPS
        {
            public short wMid, wPid;
            public int vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPname;
            public int dwFormats;
            public short wChannels, wReserved1;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WAVEOUTCAPS
        {
            public short wMid, wPid;
            public int vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPname;
            public int dwFormats;
            public short wChannels, wReserved1;
            public int dwSupport;
        }

        /// <summary>
        /// Pack = 2 matches the native packed layout, giving an 18-byte struct with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct WAVEFORMATEX
        {
            public short wFormatTag;
            public short nChannels;
            public int nSamplesPerSec;
            public int nAvgBytesPerSec;
            public short nBlockAlign;
            public short wBitsPerSample;
            public short cbSize;
        }

        /// <summary>
        /// IntPtr fields give the native size on both 32- and 64-bit processes; HeaderSize is taken
        /// from this layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WAVEHDR
        {
            public IntPtr lpData;
            public int dwBufferLength;
            public int dwBytesRecorded;
            public IntPtr dwUser;
            public int dwFlags;
            public int dwLoops;
            public IntPtr lpNext;
            public IntPtr reserved;
        }

        [DllImport("winmm.dll")]
        private static extern int waveInOpen(out IntPtr h, int id, ref WAVEFORMATEX f, IntPtr callback, IntPtr instance, int flags);
        [DllImport("winmm.dll")]
        private static extern int waveInPrepareHeader(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveInUnprepareHeader(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveInAddBuffer(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveInStart(IntPtr h);
        [DllImport("winmm.dll")]
        private static extern int waveInReset(IntPtr h);
        [DllImport("winmm.dll")]
        private static extern int waveInClose(IntPtr h);

        [DllImport("winmm.dll")]
        private static extern int waveOutOpen(out IntPtr h, int id, ref WAVEFORMATEX f, IntPtr callback, IntPtr instance, int flags);
        [DllImport("winmm.dll")]
        private static extern int waveOutPrepareHeader(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveOutUnprepareHeader(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveOutWrite(IntPtr h, IntPtr header, int size);
        [DllImport("winmm.dll")]
        private static extern int waveOutReset(IntPtr h);
        [DllImport("winmm.dll")]
        private static extern int waveOutClose(IntPtr h);
    }

    /// <summary>
    /// Levels and gates the microphone, and watches it for howling.
    /// </summary>
    public class MicLevel
    {
        /// <summary>
        /// Peak level the automatic gain aims to bring the voice's measured peak up to.
        /// </summary>
        private const float Target = 0.5f;
        private const int Hold = 25;  // ~0.25 s tail, then go silent until speech resumes

        /// <summary>
        /// Peak of the filtered input before gain, for a meter, decaying 10% per block.
        /// </summary>
        public volatile float Raw;

        /// <summary>
        /// Starting values agree: a voicePeak of 0.05 gives Target/0.05 = 10, the starting gain.
        /// </summary>
        private float noise = 0.000_5f;
        private float voicePeak = 0.05f;
        private float gain = 10f;
        private float open;
        private float low;
        private float lastIn;
        private int hold;
        private int loud;

        public void Reset()
        {
            noise = 0.000_5f;
            voicePeak = 0.05f;
            gain = 10f;
            open = 0;
            hold = loud = 0;
            Raw = 0;
        }

        /// <summary>Rewrites the block in place with gain, gating and protection applied.</summary>
        public void Process(float[] block, int count)
        {
            // An empty block returns before rms would divide by zero.
            if (count == 0) return;

            float blockPeak = 0, energy = 0;
            for (int i = 0; i < count; i++)
            {
                low = 0.989f * (low + block[i] - lastIn);        // highpass: removes DC and rumble
                lastIn = block[i];
                block[i] = low;
                blockPeak = Math.Max(blockPeak, Math.Abs(low));
                energy += low * low;
            }

            float rms = (float)Math.Sqrt(energy / count);
            Raw = Math.Max(blockPeak, Raw * 0.9f);

            // the noise floor follows quiet blocks quickly and rises slowly
            noise = rms < noise ? noise + (rms - noise) * 0.2f : noise * 1.002f;
            // A quiet block at rms 0.001 against a floor of 0.002 moves it 20% of the way, to
            // 0.0018; other blocks raise it 0.2%. The clamp keeps it within 0.00002 to 0.02.
            noise = Math.Max(0.000_02f, Math.Min(0.02f, noise));

            // With Gate at 10, a block counts as speech above 2.2 times the noise floor; Gate 0
            // lowers that to 1.2 times.
            bool speech = rms > noise * (1.2f + Gate * 0.1f);
            // Each speech block rearms Hold, so the gate stays open 25 blocks after the last one.
            if (speech) hold = Hold;
            else if (hold > 0) hold--;
            // voicePeak only learns during speech: it moves 40% toward a louder peak and 1% toward
            // a quieter one.
            if (speech) voicePeak += (blockPeak - voicePeak) * (blockPeak > voicePeak ? 0.4f : 0.01f);

            // Gain aims to bring voicePeak up to Target, clamped to 0.5..MaxGain; a voicePeak of
            // 0.01 wants 50.
            float wantedGain = Math.Max(0.5f, Math.Min(MaxGain, Target / Math.Max(0.0001f, voicePeak)));
            // A Gate below 1 keeps the gate always open.
            float wantedOpen = hold > 0 || Gate < 1 ? 1 : 0;

            // loud counts consecutive blocks whose level after gain tops 0.2; any quieter block
            // resets it, so Howling needs an unbroken run of 201 blocks.
            loud = rms * gain > 0.2f ? loud + 1 : 0;
            for (int i = 0; i < count; i++)
            {
                // Gain falls 1% of the gap per sample but rises only 0.06%, so it backs off loud
                // speech quickly and climbs slowly; the gate opens at 2% and closes at 0.2% per
                // sample.
                gain += (wantedGain - gain) * (wantedGain < gain ? 0.01f : 0.000_6f);
                open += (wantedOpen - open) * (wantedOpen > open ? 0.02f : 0.002f);

                float sample = block[i] * gain * open;
                // Above 0.7 a tanh knee soft-clips the sample and keeps it under 1.0; an input of
                // 1.0 comes out near 0.93.
                block[i] = Math.Abs(sample) < 0.7f ? sample
                    : Math.Sign(sample) * (0.7f + 0.3f * (float)Math.Tanh((Math.Abs(sample) - 0.7f) / 0.3f));
            }
        }

        /// <summary>Two seconds of howling: someone's mic is on full and the feedback path is live.</summary>
        public bool Howling => loud > 200;

        /// <summary>
        /// Gate and MaxGain may be set from another thread; Process reads them each block.
        /// </summary>
        public volatile float Gate = 10;
        public volatile float MaxGain = 60;
    }
}
