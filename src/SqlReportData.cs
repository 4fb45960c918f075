using System;
using System.Collections.Generic;

namespace DBStressVisualizer
{
    // data of one SQL statements report
    public class SqlReportData
    {
        public List<OneThreadDataSet> list = new List<OneThreadDataSet>();

        /// <summary>
        /// Adds the value to the set of this task and thread; a new set is appended, so the sets
        /// keep the order of first appearance.
        /// </summary>
        public void Add(int task, int thread, bool exec, string name, double value)
        {
            OneThreadDataSet set = list.Find(s => s.nTask == task && s.nThread == thread);
            if (set == null)
            {
                set = new OneThreadDataSet();
                set.nTask = task;
                set.nThread = thread;
                list.Add(set);
            }
            set.Add(exec, name, value);
        }
    }
}
