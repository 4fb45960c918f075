/*
 * Checks SqlReport end to end: each test writes tab-separated lines to a temporary file, loads it
 * through the constructor, and then queries the task and thread counts and the per-thread lists
 * from GetList. One test covers a valid report that also holds a malformed row and a comma
 * decimal; the other covers a header whose time columns are swapped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Xunit;

namespace DBStressVisualizer.Tests
{
    public class SqlReportTests
    {
        static SqlReport Load(params string[] lines)
        {
            // Fixing the invariant culture makes the period decimals in the test rows parse the
            // same way on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            try
            {
                // The finally block deletes the temporary file even when the constructor throws.
                return new SqlReport(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadsExecAndFetchTimePerTaskAndThread()
        {
            SqlReport report = Load(
                "TaskNo\tStatement\tThread\tIteration\tStarted\tExecTime\tFetchTime",
                "1\tq\t1\t1\tx\t0.5\t0.25",
                "1\tq\t2\t1\tx\t0.75\t0.5",
                "2\tq\t1\t1\tx\t2\t1",
                "one\tq\t1\t2\tx\t9\t9",
                "1\tq\t1\t2\tx\t1.5\t0.125",
                "2\tq\t1\t2\tx\t2,5\t0,5");

            // The row whose task is "one" is not counted, so only tasks 1 and 2 remain.
            Assert.Equal(2, report.nTasks());
            Assert.Equal(2, report.nThreads(1));
            Assert.Equal(1, report.nThreads(2));

            double max;
            int cnt;
            List<KeyValuePair<string, double>> exec = report.GetList(1, 1, true, out max, out cnt);
            // The labels 1 and 4 match numbering only the accepted data rows: the "one" row is
            // skipped, so the 1.5 row counts as the fourth.
            Assert.Equal(new[] { new KeyValuePair<string, double>("1", 0.5), new KeyValuePair<string, double>("4", 1.5) }, exec);
            Assert.Equal(1.5, max);
            Assert.Equal(2, cnt);

            List<KeyValuePair<string, double>> fetch = report.GetList(2, 1, false, out max, out cnt);
            // A comma decimal in a period-decimal culture is read as a decimal, not a thousands separator.
            Assert.Equal(new[] { new KeyValuePair<string, double>("3", 1.0), new KeyValuePair<string, double>("5", 0.5) }, fetch);
            Assert.Equal(1.0, max);
            Assert.Equal(2, cnt);

            // An unset selector (0) shows the first task and thread.
            Assert.Same(exec, report.GetList(0, 0, true, out max, out cnt));
        }

        [Fact]
        public void WrongHeaderShowsErrorAndLeavesReportEmpty()
        {
            // FetchTime and ExecTime are swapped here, so the header check depends on column order
            // and not just on the set of names.
            SqlReport report = Load(
                "TaskNo\tStatement\tThread\tIteration\tStarted\tFetchTime\tExecTime",
                "1\tq\t1\t1\tx\t0.5\t0.25");

            // Shown is static and shared by all tests, so Contains is used rather than an exact
            // match.
            Assert.Contains("Source report has wrong format", MessageBox.Shown);
            Assert.Equal(0, report.nTasks());
            double max;
            int cnt;
            Assert.Null(report.GetList(1, 1, true, out max, out cnt));
            Assert.Equal(0, max);
            Assert.Equal(0, cnt);
        }
    }
}
