/*
 * Writes the cable mix to a 16-bit mono WAV file as it plays, and reads WAV files back as mono
 * samples at the engine's rate, for a file played through the voice or an imported sound. The
 * header is written with empty sizes at the start and filled in when the writer is disposed.
 */
using System;
using System.IO;
using System.Text;

namespace VoiceLab
{
    public class WavWriter : IDisposable
    {
        /// <summary>
        /// The engine's rate, which Read resamples every file to; the rate field only goes into the
        /// header of a written file.
        /// </summary>
        private const int Rate = 44100;
        private readonly BinaryWriter writer;
        private readonly int rate;
        /// <summary>
        /// Samples written so far, 2 bytes each, so Header can work out the data size when Dispose
        /// calls it again.
        /// </summary>
        private long samples;

        /// <summary>Creates or replaces the file; an unusable path throws IOException.</summary>
        public WavWriter(string path, int rate)
        {
            this.rate = rate;
            // FileMode.Create empties an existing file, and FileShare.Read lets other programs
            // read the file while it is being written.
            writer = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read));
            // Written first with a count of zero, this 44-byte header holds the place that Dispose
            // overwrites with the real sizes.
            Header();
        }

        /// <summary>One sample, clipped to ±1. A full disk throws IOException.</summary>
        public void Write(float sample)
        {
            // Clamps before scaling, so 1.2 becomes 32767 and -1 becomes -32767; the cast
            // truncates toward zero, so 0.5 gives 16383.
            writer.Write((short)(Math.Max(-1f, Math.Min(1f, sample)) * 32767f));
            samples++;
        }

        public void Dispose()
        {
            try
            {
                // Rewinds and writes the header again over the same 44 bytes, now with the sizes;
                // the finally block closes the file even if this write throws.
                writer.Seek(0, SeekOrigin.Begin);
                Header();
            }
            finally { writer.Dispose(); }
        }

        private void Header()
        {
            // For example, 4410 samples give 8820 data bytes and a RIFF size of 8856, so the file
            // is 8864 bytes long.
            int data = (int)(samples * 2);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The 36 counts the header bytes that follow this field: "WAVE", the fmt chunk's
            // 8-byte heading and 16-byte body, and the data chunk's 8-byte heading.
            writer.Write(36 + data);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);          // PCM
            writer.Write((short)1);          // mono
            writer.Write(rate);
            // Byte rate and block align follow from 2 bytes per mono 16-bit frame.
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(data);
        }

        /// <summary>
        /// Reads 8-, 16-, 24- or 32-bit PCM or 32-bit float, mixes the channels and resamples to
        /// 44.1 kHz. Anything else throws InvalidDataException.
        /// </summary>
        public static float[] Read(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") throw Unknown();
                reader.ReadInt32();
                // The RIFF size is read and ignored; the chunk loop below finds the end of the
                // data by itself.
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") throw Unknown();
                int format = 0, channels = 0, fileRate = 0, bits = 0;
                // Walks the chunks in file order and returns at the first data chunk, so a fmt
                // chunk must come before it or format stays 0 and the check refuses the file.
                while (true)
                {
                    var id = reader.ReadBytes(4);
                    if (id.Length < 4) throw Unknown();
                    int size = reader.ReadInt32();
                    string name = Encoding.ASCII.GetString(id);
                    if (name == "fmt ")
                    {
                        format = reader.ReadInt16();
                        channels = reader.ReadInt16();
                        fileRate = reader.ReadInt32();
                        // Skips the byte rate and the block align; frame size is worked out from
                        // bits and channels instead.
                        reader.ReadBytes(6);
                        bits = reader.ReadInt16();
                        // WAVE_FORMAT_EXTENSIBLE names the real format in its sub-format.
                        if (format == unchecked((short)0xFFFE) && size >= 26) { reader.ReadBytes(8); format = reader.ReadInt16(); size -= 10; }
                        // Skips the rest of the fmt chunk plus its pad byte when the size is odd.
                        // For an extensible chunk of 40, size is now 30, so the 14 bytes left of
                        // the sub-format are skipped.
                        reader.ReadBytes(size - 16 + (size & 1));
                    }
                    else if (name == "data")
                    {
                        bool pcm = format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32);
                        // Both sides of && bind first, so a file gets through only as PCM of 8,
                        // 16, 24 or 32 bits, or as 32-bit float, and with at least one channel and
                        // a positive rate.
                        if (!pcm && !(format == 3 && bits == 32) || channels < 1 || fileRate < 1) throw Unknown();
                        int width = bits / 8;
                        // A cut-off file returns fewer bytes than size, and the frame count comes
                        // from what was read. A trailing partial frame is dropped: 400 bytes of
                        // 16-bit stereo give 100 frames.
                        var bytes = reader.ReadBytes(size);
                        var mono = new float[bytes.Length / width / channels];
                        for (int i = 0; i < mono.Length; i++)
                        {
                            float sum = 0;
                            // Channels are interleaved, so channel c of frame i starts at (i ×
                            // channels + c) × width.
                            for (int c = 0; c < channels; c++) sum += Sample(bytes, (i * channels + c) * width, bits, format == 3);
                            mono[i] = sum / channels;
                        }
                        return Resample(mono, fileRate);
                    }
                    else reader.ReadBytes(size + (size & 1));
                }
            }
        }

        private static float Sample(byte[] b, int at, int bits, bool real)
        {
            switch (bits)
            {
                // 8-bit samples are unsigned around 128, so 0 gives -1 and 255 gives about 0.992.
                case 8: return (b[at] - 128) / 128f;
                case 16: return BitConverter.ToInt16(b, at) / 32768f;
                // The three little-endian bytes fill the top of an int, and the arithmetic shift
                // by 8 carries the sign: bytes 00 00 80 give -8388608, which is -1.
                case 24: return ((b[at] << 8 | b[at + 1] << 16 | b[at + 2] << 24) >> 8) / 8388608f;
                // Only 32-bit samples reach this branch; real picks float for format 3 and integer
                // for PCM.
                default: return real ? BitConverter.ToSingle(b, at) : BitConverter.ToInt32(b, at) / 2147483648f;
            }
        }

        private static float[] Resample(float[] data, int from)
        {
            // The same rate or an empty array returns the input array itself, with no copy.
            if (from == Rate || data.Length == 0) return data;
            // The long product keeps a long input from overflowing: 100 frames at 22050 Hz give
            // 200.
            var result = new float[(int)((long)data.Length * Rate / from)];
            for (int i = 0; i < result.Length; i++)
            {
                double pos = (double)i * from / Rate;
                int n = (int)pos;
                // Linear interpolation between neighbours: at 22050 Hz, output 1 sits halfway
                // between inputs 0 and 1. Past the end, the last sample is held.
                float f = (float)(pos - n), next = n + 1 < data.Length ? data[n + 1] : data[n];
                result[i] = data[n] * (1 - f) + next * f;
            }
            return result;
        }

        /// <summary>
        /// Every refusal in Read throws this one InvalidDataException.
        /// </summary>
        private static Exception Unknown() { return new InvalidDataException("Ce fichier n'est pas un WAV que Voice Lab sait lire."); }
    }
}
