/*
 * Checks that Settings values survive a round trip through a file. One instance writes values and
 * saves twice, then a second instance on the same path reads them back.
 */
using System;
using System.IO;
using Xunit;

namespace VoiceLab.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ChoicesAreKeptBetweenSessions()
        {
            // A Guid in the name gives each run its own file, so FirstRun is true at the start.
            string path = Path.Combine(Path.GetTempPath(), "voicelab-reglages-" + Guid.NewGuid() + ".txt");
            try
            {
                var first = new Settings(path);
                Assert.True(first.FirstRun);
                Assert.Equal(80, first.Get("volumeVoix", 80.0));
                first.Set("voix", "Robot");
                first.Set("drive", 37.5);
                first.Set("spotify", "#000000;#141414;#FFFFFF;#FFFFFF;0\t1;0;0;0");
                first.Set("raccourci.Animaux|Coq", "2,44");
                first.Set("raccourci.Animaux|Chat", "6,45");
                first.Set("micro", "gone");
                // Setting null after a value should remove the key, so the check below gets the
                // fallback.
                first.Set("micro", (string)null);
                first.Save();
                first.Set("voix", "Démon");
                first.Save();                 // replaces the file already there

                var second = new Settings(path);
                Assert.False(second.FirstRun);
                Assert.Equal("Démon", second.Get("voix", ""));
                Assert.Equal(37.5, second.Get("drive", 0.0));
                Assert.Equal("#000000;#141414;#FFFFFF;#FFFFFF;0\t1;0;0;0", second.Get("spotify", ""));
                Assert.Equal("fallback", second.Get("micro", "fallback"));
                // The expected array lists only keys with the prefix, in alphabetical order, so
                // Chat comes before Coq.
                Assert.Equal(new[] { "raccourci.Animaux|Chat", "raccourci.Animaux|Coq" }, second.Keys("raccourci."));
                // "Démon" is not a number, so the 5.0 default is expected back.
                Assert.Equal(5.0, new Settings(path).Get("voix", 5.0));     // not a number
                // No ".tmp" file may remain after saving.
                Assert.False(File.Exists(path + ".tmp"));
            }
            finally { File.Delete(path); }
        }
    }
}
