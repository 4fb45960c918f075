/*
 * Loads a tab-separated stress-test report into per-task, per-thread series of execution and fetch
 * times, then answers queries over them. The constructor checks the header row, parses each later
 * row, and adds two entries per row to the shared data store, keyed by task and thread. nTasks,
 * nThreads and GetList only read that store's list. A bad header stops loading before any row is
 * added.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Windows;

namespace DBStressVisualizer
{
    public class SqlReport
    {
        public SqlReport(string FileName)
        {
            using (StreamReader sr = new StreamReader(FileName))
            {
                string line;
                int lineNo = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] vals = line.Split('\t');
                    if (lineNo == 0)
                    {
                        // The header needs at least seven columns, with TaskNo, Thread, ExecTime
                        // and FetchTime at indices 0, 2, 5 and 6. Columns 1, 3 and 4 are not
                        // checked.
                        if (vals.Length < 7 ||
                           string.Compare(vals[0], "TaskNo") != 0 || string.Compare(vals[2], "Thread") != 0 ||
                           string.Compare(vals[5], "ExecTime") != 0 || string.Compare(vals[6], "FetchTime") != 0)
                        {
                            MessageBox.Show("Source report has wrong format", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        short task = 0, thread = 0;
                        // Rows that are too short, or whose task or thread does not parse as a
                        // short, are skipped silently.
                        if (vals.Length < 7 || !short.TryParse(vals[0], out task) || !short.TryParse(vals[2], out thread))
                            continue;
                        double dbtime = 0, fetchtime = 0;
                        // Tries the times as written, then with dots turned into commas, then with
                        // commas turned into dots. For example, "1.5" fails under a comma culture
                        // and then parses as "1,5". The row is skipped only when all three
                        // attempts fail.
                        if (!(double.TryParse(vals[5], NumberStyles.Float, CultureInfo.CurrentCulture, out dbtime) && double.TryParse(vals[6], NumberStyles.Float, CultureInfo.CurrentCulture, out fetchtime) ||
                            double.TryParse(vals[5].Replace('.', ','), NumberStyles.Float, CultureInfo.CurrentCulture, out dbtime) && double.TryParse(vals[6].Replace('.', ','), NumberStyles.Float, CultureInfo.CurrentCulture, out fetchtime) ||
                            double.TryParse(vals[5].Replace(',', '.'), NumberStyles.Float, CultureInfo.CurrentCulture, out dbtime) && double.TryParse(vals[6].Replace(',', '.'), NumberStyles.Float, CultureInfo.CurrentCulture, out fetchtime)))
                            continue;
                        // Both series get the same label, the row counter as text.
                        data.Add(task, thread, true, lineNo.ToString(), dbtime);
                        data.Add(task, thread, false, lineNo.ToString(), fetchtime);
                    }
                    // Skipped rows bypass this increment, so labels count accepted rows and are
                    // not file line numbers. The first data row is labelled "1".
                    lineNo++;
                }
            }
        }

        /// <summary>
        /// Returns the highest task number seen, or 0 when nothing was loaded.
        /// </summary>
        public int nTasks()
        {
            int tCnt = 0;
            foreach (OneThreadDataSet set in data.list)
                if (tCnt < set.nTask)
                    tCnt = set.nTask;
            return tCnt;
        }

        /// <summary>
        /// Returns the highest thread number within the given task, or 0 when the task is absent.
        /// </summary>
        public int nThreads(int iTask)
        {
            int tCnt = 0;
            foreach (OneThreadDataSet set in data.list)
                if (iTask == set.nTask && tCnt < set.nThread)
                    tCnt = set.nThread;
            return tCnt;
        }

        public List<KeyValuePair<string, double>> GetList(int iTask, int iThread, bool exec, out double max, out int cnt)
        {
            // A task or thread of 0 is treated as 1.
            if (iTask == 0)
                iTask = 1;
            if (iThread == 0)
                iThread = 1;
            // The first set matching both numbers wins.
            foreach (OneThreadDataSet set in data.list)
            {
                if (set.nTask == iTask && set.nThread == iThread)
                {
                    if (exec)
                    {
                        max = set.ExecMax;
                        cnt = set.ExecSet.Count;
                        return set.ExecSet;
                    }
                    else
                    {
                        max = set.FetchMax;
                        cnt = set.FetchSet.Count;
                        return set.FetchSet;
                    }
                }
            }
            // When no set matches, the result is null with max and cnt zero, so callers must check
            // for null.
            max = 0;
            cnt = 0;
            return null;
        }

        /// <summary>
        /// Filled by the constructor and read by every query method.
        /// </summary>
        SqlReportData data = new SqlReportData();
    }
}
