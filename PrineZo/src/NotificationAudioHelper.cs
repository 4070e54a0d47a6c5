using System;
using System.IO;
using NAudio.Wave;
using NAudio.Lame;
using NAudio.Utils;

namespace PrineZo
{
    public static class NotificationAudioHelper
    {
        /// <summary>
        /// Concatenates a prefix stream and a message stream, keeping only the prefix's ID3 header,
        /// then appends generated MP3 silence and the message once more.
        /// </summary>
        public static Stream ConcatenateMp3Streams(Stream prefixStream, Stream messageStream)
        {
            // The combined stream is returned open and positioned at 0; the caller owns it.
            MemoryStream combinedMp3Stream = new MemoryStream();

            // 1. Append the Prefix TTS (keeping its ID3 header)
            using (var prefixReader = new Mp3FileReader(prefixStream))
            {
                // Only the prefix's ID3 tag is written, so the output carries a single header at
                // its start.
                if (prefixReader.Id3v2Tag != null)
                {
                    byte[] headerData = prefixReader.Id3v2Tag.RawData;
                    combinedMp3Stream.Write(headerData, 0, headerData.Length);
                }
                Mp3Frame frame;
                while ((frame = prefixReader.ReadNextFrame()) != null)
                {
                    combinedMp3Stream.Write(frame.RawData, 0, frame.RawData.Length);
                }
            }

            // 2. Append the Message TTS (skipping its ID3 headers completely)
            using (var messageReader = new Mp3FileReader(messageStream))
            {
                Mp3Frame frame;
                while ((frame = messageReader.ReadNextFrame()) != null)
                {
                    combinedMp3Stream.Write(frame.RawData, 0, frame.RawData.Length);
                }
            }

            // 3. Generate 500ms of REAL MP3 silence using LameMP3FileWriter
            using (Stream silenceStream = GenerateSilenceMp3Stream(durationMs: 500))
            {
                silenceStream.CopyTo(combinedMp3Stream);
            }

            // 4. Append the Message TTS once more (Final Playback)
            messageStream.Position = 0;
            using (var finalMessageReader = new Mp3FileReader(messageStream))
            {
                Mp3Frame frame;
                while ((frame = finalMessageReader.ReadNextFrame()) != null)
                {
                    combinedMp3Stream.Write(frame.RawData, 0, frame.RawData.Length);
                }
            }

            combinedMp3Stream.Position = 0;
            return combinedMp3Stream;
        }

        /// <summary>
        /// Joins the chime's MP3 frames and the announcement's MP3 frames into one stream.
        /// </summary>
        public static byte[] WithAnnouncementChime(byte[] chimeMp3, byte[] messageMp3)
        {
            using (MemoryStream concatenated = new MemoryStream())
            {
                WriteFrames(concatenated, chimeMp3);
                WriteFrames(concatenated, messageMp3);
                return concatenated.ToArray();
            }
        }

        private static void WriteFrames(Stream output, byte[] mp3)
        {
            if (mp3 == null || mp3.Length == 0) return;
            using (MemoryStream input = new MemoryStream(mp3))
            using (Mp3FileReader reader = new Mp3FileReader(input))
            {
                Mp3Frame frame;
                while ((frame = reader.ReadNextFrame()) != null)
                    output.Write(frame.RawData, 0, frame.RawData.Length);
            }
        }

        /// <summary>
        /// Generates an actual encoded MP3 silence stream of specific duration at 44.1 kHz mono.
        /// </summary>
        public static Stream GenerateSilenceMp3Stream(int durationMs)
        {
            int sampleRate = 44100;
            int channels = 1;
            int bytesPerSample = 2;

            // Calculate raw PCM silence byte array size (all zeros)
            int totalSamples = (sampleRate * durationMs) / 1000;
            int byteCount = totalSamples * bytesPerSample * channels;
            byte[] silencePcm = new byte[byteCount]; // Initialized to 0 automatically, which is digital silence

            // Create an in-memory WAV stream containing the silence
            WaveFormat format = new WaveFormat(sampleRate, bytesPerSample * 8, channels);
            MemoryStream wavOut = new MemoryStream();
            using (WaveFileWriter writer = new WaveFileWriter(new IgnoreDisposeStream(wavOut), format))
            {
                writer.Write(silencePcm, 0, silencePcm.Length);
                writer.Flush();
            }

            // The WAV stream is rewound so the reader starts at the RIFF header.
            wavOut.Position = 0;
            MemoryStream mp3Out = new MemoryStream();

            // Feed the WAV stream into the LAME encoder to convert it to real MP3 frame stream
            using (WaveFileReader wavReader = new WaveFileReader(wavOut))
            using (LameMP3FileWriter mp3Writer = new LameMP3FileWriter(mp3Out, wavReader.WaveFormat, LAMEPreset.ABR_128))
            {
                wavReader.CopyTo(mp3Writer);
                mp3Writer.Flush();
            }

            mp3Out.Position = 0;
            return mp3Out;
        }
    }
}
