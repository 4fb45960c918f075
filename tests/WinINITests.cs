/*
 * Checks WinINI against a stress report in INI form: each test writes sections and keys to a
 * temporary file, opens it, selects a section with setSection, and reads numbers either by a plain
 * key or by a base name plus a number. A second test covers opens that fail and the defaults
 * returned for absent keys and sections.
 */
using System.Globalization;
using System.IO;
using Xunit;

namespace DBStressVisualizer.Tests
{
    public class WinINITests
    {
        static bool Open(WinINI ini, params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            try
            {
                return ini.Open(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadsStressReportAsTheWindowDoes()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            WinINI ini = new WinINI();
            Assert.True(Open(ini,
                "[Report]", "ActiveTasks=2", "SetupTime1=1.5", "SetupTime2=2.25",
                "[Task1]", "Threads=2", "AvgDuration1=3.5", "AvgDuration2=4", "MaxSeconds1=1,5",
                "[Task2]", "Threads=1", "AvgDuration1=7", "ConnSeconds1=0.5", "SumExec1=5", "SumFetch1=1", "DisconSeconds1=0.25"));

            ini.setSection("Report");
            Assert.Equal(2, ini.value("ActiveTasks", 0));
            // valueByNo(2, "SetupTime", …) reads the key SetupTime2, which is 2.25 here.
            Assert.Equal(2.25, ini.valueByNo(2, "SetupTime", 0.0));

            ini.setSection("Task1");
            Assert.Equal(2, ini.value("Threads", 0));
            Assert.Equal(4.0, ini.valueByNo(2, "AvgDuration", 0.0));
            // A comma decimal in a period-decimal culture is read as a decimal, not a thousands separator.
            Assert.Equal(1.5, ini.valueByNo(1, "MaxSeconds", 0.0));

            ini.setSection("Task2");
            Assert.Equal(1, ini.value("Threads", 0));
            Assert.Equal(7.0, ini.valueByNo(1, "AvgDuration", 0.0));
            Assert.Equal(5.0, ini.valueByNo(1, "SumExec", 0.0));
            // Task1 has AvgDuration2, yet this still returns the default, so the lookup stays
            // within the selected section.
            Assert.Equal(0.0, ini.valueByNo(2, "AvgDuration", 0.0));
        }

        [Fact]
        public void OpenFailsAndMissingKeysGiveDefault()
        {
            Assert.False(new WinINI().Open(Path.Combine(Path.GetTempPath(), "no-such-report.strrep")));
            // A key placed before any section header makes Open return false.
            Assert.False(Open(new WinINI(), "ActiveTasks=2", "[Report]"));

            WinINI ini = new WinINI();
            Assert.True(Open(ini, "[Report]", "ActiveTasks=2"));
            ini.setSection("Report");
            Assert.Equal(7, ini.value("Missing", 7));
            // Selecting a section that is not in the file gives the default for every key.
            ini.setSection("Task1");
            Assert.Equal(0, ini.value("Threads", 0));
        }
    }
}
