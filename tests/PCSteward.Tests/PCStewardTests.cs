/*
 * Unit tests fix how the CPU and disk test settings read user input, how the text box validator
 * reports range errors and change events, and how the disk tester removes its files and detects
 * locked ones. Each fact builds its own objects, so the tests share no state, and the file tests
 * work under the temp folder and delete what they create.
 */
using System;
using System.IO;
using PCSteward.Converters;
using SystemHWMonitor.DevicesInfo;
using Xunit;

namespace PCSteward.Tests
{
    public class PCStewardTests
    {
        [Fact]
        public void CpuTestTakesTheBoxesTextAndFallsBackPerField()
        {
            // Each of the three boxes is parsed on its own, and valid integer text is taken as is.
            var settings = new CpuTestSettings("512", "5", "8");
            Assert.Equal(new[] { 512, 5, 8 }, new[] { settings.Memmory, settings.Loops, settings.Threads });
            // Empty, non-numeric and null text each fall back to that field's default: 100 for
            // Memmory, 10 for Loops and 20 for Threads.
            settings = new CpuTestSettings("", "five", null);
            Assert.Equal(new[] { 100, 10, 20 }, new[] { settings.Memmory, settings.Loops, settings.Threads });
            // Decimal text such as "1.5" or "2,5" is not taken as an integer, so only the third
            // field keeps its value of 8.
            settings = new CpuTestSettings("1.5", "2,5", "8");
            Assert.Equal(new[] { 100, 10, 8 }, new[] { settings.Memmory, settings.Loops, settings.Threads });
        }

        [Fact]
        public void IsDigitsTakesDigitsAndPunctuationOnly()
        {
            // Digits with '.' or ',' pass, but a letter, a leading space, empty text or null each
            // give false.
            Assert.True(CpuTestSettings.IsDigits("45.0"));
            Assert.True(CpuTestSettings.IsDigits("1,2"));
            Assert.False(CpuTestSettings.IsDigits("45a"));
            Assert.False(CpuTestSettings.IsDigits(" 4"));
            Assert.False(CpuTestSettings.IsDigits(""));
            Assert.False(CpuTestSettings.IsDigits(null));
        }

        [Fact]
        public void DiskTestRunsOnTheLastLetteredVolume()
        {
            // Each case pairs with the same index in expected. The path comes from the last
            // comma-separated entry that is a drive letter, after trimming spaces, and falls back
            // to lowercase c:\ when there is none.
            var cases = new[] { null, "", "E:", " E: ", "C:, D:", "C:, data", "data, x" };
            var expected = new[] { @"c:\", @"c:\", @"E:\", @"E:\", @"D:\", @"C:\", @"c:\" };
            for (int i = 0; i < cases.Length; i++)
            {
                var hdd = new HDD { LogicalDisks = cases[i] };
                // The settings object and the tester must agree on every case.
                Assert.Equal(expected[i], new HddTestSettings(true, false, false, false, hdd).GetFirstLogicalDiskPath());
                Assert.Equal(expected[i], new HddTester(4096).GetFirstLogicalDiskPath(hdd));
            }
            Assert.Equal(@"c:\", new HddTestSettings().GetFirstLogicalDiskPath());
        }

        [Fact]
        public void MemoryBoxAcceptsTenTo32768()
        {
            var validator = new TextBoxValidator();
            int?[] values = { 9, 10, 32768, 32769, null };
            // 10 and 32768 are inclusive bounds, and a null value is not an error.
            string[] errors = { "between 10-32768!", null, null, "between 10-32768!", null };
            for (int i = 0; i < values.Length; i++)
            {
                validator.Int_10_32768_Property = values[i];
                Assert.Equal(errors[i], validator["Int_10_32768_Property"]);
            }
            // The plain integer property has no range, so a negative value gives no error.
            validator.IntegerProperty = -5;
            Assert.Null(validator["IntegerProperty"]);
        }

        [Fact]
        public void ValidatorNotifiesOnlyRealChanges()
        {
            var validator = new TextBoxValidator();
            var changed = 0;
            validator.PropertyChanged += (sender, e) => changed++;
            // Setting an equal value again raises no event, so two properties set twice each give
            // a count of 2.
            validator.IntegerProperty = 4;
            validator.IntegerProperty = 4;
            validator.Int_10_32768_Property = 100;
            validator.Int_10_32768_Property = 100;
            Assert.Equal(2, changed);
        }

        [Fact]
        public void DeleteSeqFileRemovesTheFileAndItsFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "PCSteward_Test" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(dir, "test.bin");
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, "x");
            // With true as the second argument, the folder is removed even though another file is
            // still in it.
            File.WriteAllText(Path.Combine(dir, "tempfile_0.bin"), "x");
            HddTester.DeleteSeqFile(path, true);
            Assert.False(Directory.Exists(dir));

            // The folder is made again, empty and without test.bin, and the default call still
            // removes it.
            Directory.CreateDirectory(dir);
            HddTester.DeleteSeqFile(path);
            Assert.False(Directory.Exists(dir));
            // A null path, and a path whose folder is already gone, must pass without throwing.
            HddTester.DeleteSeqFile(null);
            HddTester.DeleteSeqFile(path);
        }

        [Fact]
        public void IsFileLockedOnlyWhileAnotherHolderKeepsItExclusive()
        {
            // GetTempFileName creates an empty file, and the finally block deletes it even if an
            // assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                // The result is false while nobody holds the file, true while a FileShare.None
                // stream is open, false once that stream closes, and false after the file is
                // deleted.
                Assert.False(HddTester.IsFileLocked(new FileInfo(path)));
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.True(HddTester.IsFileLocked(new FileInfo(path)));
                }
                Assert.False(HddTester.IsFileLocked(new FileInfo(path)));
            }
            finally
            {
                File.Delete(path);
            }
            Assert.False(HddTester.IsFileLocked(new FileInfo(path)));
        }
    }
}
