/*
 * Tests the SoundManager wrapper on a temp copy of a bundled WAV registered as Ring. It covers
 * volume read-back through mute, one-shot versus looped play, length from the file, and deletion
 * of registered files on Dispose. xUnit builds and disposes a new instance per test, so each test
 * has its own file and manager.
 */
using System;
using System.IO;
using Common.Wrappers;
using Xunit;

namespace Tests
{
    public class SoundManagerTests : IDisposable
    {
        static readonly string Wav = Path.Combine(Repo.Root, "002_SignalsBasic", "src", "Signals_Basic", "Resources", "silence.wav");
        readonly SoundManager sound = new SoundManager(IntPtr.Zero);
        /// <summary>
        /// GetTempFileName creates an empty file, which File.Copy with overwrite true then replaces
        /// with the WAV.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public SoundManagerTests()
        {
            File.Copy(Wav, file, true);
            sound.AddFile("Ring", file);
        }

        public void Dispose()
        {
            sound.Dispose();
        }

        [Fact]
        public void VolumeReadsBackThePercentThroughMute()
        {
            sound.Volume = 100;
            Assert.Equal(100, sound.Volume);
            sound.Volume = 50;
            Assert.Equal(50, sound.Volume);
            sound.Mute = true;
            Assert.Equal(50, sound.Volume);
            sound.Mute = false;
            Assert.Equal(50, sound.Volume);
        }

        [Fact]
        public void UnmutingBeforeAnyVolumeRestoresFullVolume()
        {
            sound.Mute = true;
            sound.Mute = false;
            Assert.Equal(100, sound.Volume);
        }

        [Fact]
        public void OneShotPlaysUntilKilledAndLoopsAreNotCounted()
        {
            sound.Play("Ring");
            Assert.True(sound.IsPlaying("Ring"));
            // IsPlaying counts only one-shot plays. KillNonRepeating clears it, a loop never sets
            // it, and an unregistered name neither plays nor throws.
            sound.KillNonRepeating("Ring");
            Assert.False(sound.IsPlaying("Ring"));
            sound.PlayLoop("Ring");
            Assert.False(sound.IsPlaying("Ring"));
            sound.Play("Unknown");
            Assert.False(sound.IsPlaying("Unknown"));
        }

        [Fact]
        public void LengthCountsTheWholeFileOverItsChannels()
        {
            // 8044 bytes at 8000 Hz, 16 bits, one channel: 8044 * 8 / (8000 * 16)
            Assert.Equal(8044 * 8d / (8000 * 16), sound.LengthOf("Ring"), 6);
            // With six decimal places the expected length is 0.50275 s. An unregistered name
            // throws KeyNotFoundException rather than returning zero.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => sound.LengthOf("Unknown"));
        }

        [Fact]
        public void DisposeDeletesTheRegisteredFiles()
        {
            // xUnit calls Dispose again after this test, so a second Dispose must not throw.
            sound.Dispose();
            Assert.False(File.Exists(file));
        }
    }
}
