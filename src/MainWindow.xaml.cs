/*
 * Loads one or more stress reports named on the command line and charts their statistics in a WPF
 * window. Files ending in .strrep are parsed as WinINI data and any other existing file becomes a
 * SqlReport; the mix of loaded files picks one of three modes. The mode decides which view names
 * fill the ViewName combo and which drawing path Refresh takes. ViewChanged refills the task and
 * thread combos for the chosen view, and TaskChanged and ThreadChanged update the shared
 * TaskFilter and ThreadFilter before redrawing. The drawing paths bind lists of label/value pairs
 * to the chart series C1, C2 or C3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace DBStressVisualizer
{
    public partial class MainWindow : Window
    {
        // modes
        private enum RepMode
        {
            REP_ONE = 0,
            REP_SQL = 1,
            REP_COMPARE = 2
        }

        /// <summary>
        /// Set once in the constructor; every handler and Refresh branch on it to choose view
        /// lists, combo contents and the drawing path.
        /// </summary>
        RepMode mode;

        /// <summary>
        /// Gives 100 only while a single report shows view index 9, the per-thread stage breakdown,
        /// and 0 otherwise; ViewName is null-checked because it may not exist yet when this is
        /// read.
        /// </summary>
        public int LegendWidth 
        { 
            get 
            {
                return mode == RepMode.REP_ONE && ViewName != null && ViewName.SelectedIndex == 9 ? 100 : 0; 
            } 
            set 
            {
            } 
        }

        public int LegendHeight 
        { 
            get
            {
                return mode == RepMode.REP_ONE && ViewName != null && ViewName.SelectedIndex == 9 ? 100 : 0; 
            } 
            set 
            {
            } 
        }

        // params
        int TaskFilter = 0;
        /// <summary>
        /// In comparison mode the constructor lowers this to the smallest ActiveTasks among the
        /// reports, so 0 means at least one report has no active tasks and Refresh shows a warning
        /// instead of drawing.
        /// </summary>
        int CmpTasks = 32; // max report has 32 tasks
        /// <summary>
        /// 1-based thread number taken from ThreadNo; 0 appears when the thread combo has no
        /// selection.
        /// </summary>
        int ThreadFilter = 1;

        // combo boxes
        List<string> sTasks = new List<string>();
        List<string> sThreads = new List<string>();


        List<WinINI> inis = new List<WinINI>();
        List<SqlReport> rsql = new List<SqlReport>();

        /// <summary>
        /// Index order must match the cases in FillOne; index 9 is the only view that enables the
        /// thread combo for a single report.
        /// </summary>
        string[] ViewType = new String[] { 
            "Setup Time by Task", 
            "Average Thread Duration", 
            "Average Thread Speed",
            "Maximun Thread Duration",
            "Minimun Thread Duration",
            "Connection Time",
            "Disconnection Time",
            "Total Threads Duration",
            "Executed Iterations",
            "Statement Execution Stages Time Distribution"
        };

        /// <summary>
        /// Index order must match the comparison cases in Refresh, which differ from FillOne from
        /// index 5 on.
        /// </summary>
        string[] ViewTypeCmp = new String[] { 
            "Task Setup Time Comparison", 
            "Average Thread Duration (1st thread)", 
            "Average Thread Speed (1st thread)",
            "Maximun Thread Duration (1st thread)",
            "Minimun Thread Duration (1st thread)",
            "Executed Iterations (1st thread)",
            "Connection Time (1st thread)",
            "Disconnection Fime (1st thread)"
        };

        string[] ViewTypeSQL = new String[] 
        { 
            "Execution Time In Progress",
            "Fetch Time In Progress"
        };

        public MainWindow()
        {
            InitializeComponent();

            string[] args = Environment.GetCommandLineArgs();

            // args[0] is the executable path, so fewer than two entries means no report was given.
            if (args.Length < 2)
            {
                MessageBox.Show("The visualizer expects at least one command line parameter.", "Warning", MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }

            // Makes the window the chart's binding source, which is where LegendWidth and
            // LegendHeight can be read from.
            mcChart.DataContext = this;

            List<string> sources = new List<string>();

            mode = RepMode.REP_ONE;

            // Paths that do not exist are skipped without any message.
            for (int i = 1; i < args.Length; i++)
            {
                if (File.Exists(args[i]))
                {
                    FileInfo fi = new FileInfo(args[i]);
                    // Extension match is case-insensitive, so ".STRREP" also counts as an INI
                    // report.
                    bool isIni = String.Compare(fi.Extension, ".strrep", true) == 0;

                    // Every non-.strrep file switches to SQL mode and appends to the title again,
                    // but only rsql[0] is ever drawn.
                    if (!isIni)
                    {
                        // SQL statements stress report is always one

                        rsql.Add(new SqlReport(args[i]));
                        sources.Add(args[i]);
                        mode = RepMode.REP_SQL;
                        this.Title += ", SQL statements mode";
                    }
                    else
                    {
                        WinINI ini = new WinINI();
                        // A file that Open cannot read is dropped and never listed in ReportsList.
                        if (ini.Open(args[i]))
                        {
                            sources.Add(args[i]);
                            inis.Add(ini);
                        }
                    }
                }
            }

            if (inis.Count == 0 && rsql.Count == 0)
            {
                MessageBox.Show("The visualizer could not find or access source reports.", "Warning", MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }
            else if (inis.Count > 1)
            {
                this.Title += ", comparison mode";
                mode = RepMode.REP_COMPARE;
                foreach (WinINI ini in inis)
                {
                    ini.setSection("Report");
                    int tasks = ini.value("ActiveTasks", 0);
                    if (tasks < CmpTasks)
                    {
                        CmpTasks = tasks;
                    }
                }
            }

            ReportsList.ItemsSource = sources;

            switch (mode)
            {
                case RepMode.REP_ONE:
                    ViewName.ItemsSource = ViewType;
                    break;
                case RepMode.REP_SQL:
                    ViewName.ItemsSource = ViewTypeSQL;
                    break;
                case RepMode.REP_COMPARE:
                    ViewName.ItemsSource = ViewTypeCmp;
                    break;
            }

            // Always starts on the first view of whichever list the mode chose.
            ViewName.SelectedIndex = 0;
        }

        private void TaskChanged(object sender, EventArgs e)
        {
            // The length test tells a task number from the "All tasks" entry; any text of five or
            // more characters means all tasks.
            int tf = -1; // 0 - all tasks
            if (TaskNo.SelectedValue != null && TaskNo.SelectedValue.ToString().Length < 5)
            {
                // A failed parse leaves tf at 0, the same as "All tasks".
                int.TryParse(TaskNo.SelectedValue.ToString(), out tf);
            }
            else
            {
                tf = 0; // "All tasks"
            }
            int previous = TaskFilter;
            // Stored first, so the INI path of the thread list reads the task just chosen.
            TaskFilter = tf;
            // Thread numbers are listed only in SQL mode or on the single-report stage view; every
            // other view gets the disabled "All threads" entry.
            FillThreadsListAndBox(mode == RepMode.REP_SQL || (mode == RepMode.REP_ONE && ViewName.SelectedIndex == 9));
            // Redraws only when the task really changed, though the thread list is refilled either
            // way.
            if (tf != previous)
            {
                Refresh();
            }
        }

        private void ThreadChanged(object sender, EventArgs e)
        {
            // Converts the 0-based combo index to a thread number; a cleared combo gives -1 + 1 =
            // 0.
            int tf = ThreadNo.SelectedIndex + 1;
            if (tf != ThreadFilter)
            {
                ThreadFilter = tf;
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the thread combo: one disabled "All threads" entry when HasThreads is false,
        /// otherwise entries "1" to the thread count of the current task, with the first one
        /// selected.
        /// </summary>
        private void FillThreadsListAndBox(bool HasThreads)
        {
            sThreads.Clear();
            // The same sThreads list is reused, and a List raises no change events, so the source
            // is cleared here and reassigned below to make the combo pick up new items.
            ThreadNo.ItemsSource = null;

            if (!HasThreads)
            {
                sThreads.Add("All threads");
            }
            else
            {
                // The SQL task combo has no "All tasks" entry, so index + 1 is the task number
                // itself.
                int CurrentTask = TaskNo.SelectedIndex + 1;
                int t = 0;
                if (mode == RepMode.REP_SQL)
                {
                    t = rsql[0].nThreads(CurrentTask);
                }
                else
                {
                    // "All tasks" (filter 0) lists the threads of task 1, the task FillOne draws.
                    inis[0].setSection(String.Format("Task{0}", TaskFilter == 0 ? 1 : TaskFilter));
                    t = inis[0].value("Threads", 0);
                }

                for (int i = 1; i <= t; i++)
                {
                    sThreads.Add(i.ToString());
                }
            }

            ThreadNo.ItemsSource = sThreads;
            ThreadNo.IsEnabled = HasThreads;
            ThreadNo.SelectedIndex = 0;
        }

        /// <summary>
        /// Comparison mode: lists only task numbers that exist in every report, with no "All tasks"
        /// entry, and keeps threads at "All threads".
        /// </summary>
        private void FillTasksListAndBox()
        {
            FillThreadsListAndBox(false);
            sTasks.Clear();

            // Start value above any real ActiveTasks so the first report always lowers it.
            // Example: reports with 4 and 6 tasks list "1" to "4".
            int min = 1024; // far from 32...
            foreach (WinINI ini in inis)
            {
                ini.setSection("Report");
                int tasks = ini.value("ActiveTasks", 0);
                if (tasks < min)
                {
                    min = tasks;
                }
            }

            for (int i = 1; i <= min; i++)
            {
                sTasks.Add(i.ToString());
            }
            TaskNo.ItemsSource = sTasks;
            TaskNo.SelectedIndex = 0;
            // Set directly to match the selection of task 1 instead of relying on TaskChanged.
            TaskFilter = 1;
        }

        /// <summary>
        /// SQL mode: lists tasks 1 to nTasks with the combo enabled, then lists the threads of the
        /// selected task.
        /// </summary>
        private void FillTasksListAndBox(SqlReport data)
        {
            int t = data.nTasks();
            sTasks.Clear();

            for (int i = 1; i <= t; i++)
            {
                sTasks.Add(i.ToString());
            }

            TaskNo.ItemsSource = sTasks;
            TaskNo.IsEnabled = true;
            TaskNo.SelectedIndex = 0;

            FillThreadsListAndBox(true);
        }

        /// <summary>
        /// Single-report mode: "All tasks" always comes first, followed by 1 to ActiveTasks only
        /// when HasTask is true and a report is given; the thread combo is reset to "All threads".
        /// </summary>
        private void FillTasksListAndBox(bool HasTask, WinINI one)
        {
            TaskNo.ItemsSource = null;
            sTasks.Clear();
            sTasks.Add("All tasks");

            if (HasTask && one!=null) 
            {
                one.setSection("Report");
                int tasks = one.value("ActiveTasks", 0);
                for (int i = 1; i <= tasks; i++)
                {
                    sTasks.Add(i.ToString());
                }
            }

            TaskNo.ItemsSource = sTasks;
            TaskNo.IsEnabled = HasTask;
            TaskNo.SelectedIndex = 0;

            FillThreadsListAndBox(false);
        }


        /// <summary>
        /// Refills the combos for the newly chosen view and redraws; only ComboBox senders are
        /// handled.
        /// </summary>
        private void ViewChanged(object sender, EventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox)
            {
                switch (mode)
                {
                    case RepMode.REP_ONE:
                        if (ViewName.SelectedIndex == 0)
                        {
                            // View 0 plots setup time for every task at once, so task selection is
                            // disabled.
                            FillTasksListAndBox(false, null);
                        }
                        else
                        {
                            FillTasksListAndBox(true, inis[0]);
                            // Must follow the task fill, which ends by disabling the thread list;
                            // this re-enables it for the stage view.
                            if (ViewName.SelectedIndex == 9)
                            {
                                FillThreadsListAndBox(true);
                            }
                        }
                        break;
                    case RepMode.REP_SQL:
                        FillTasksListAndBox(rsql[0]);
                        break;
                    case RepMode.REP_COMPARE:
                        FillTasksListAndBox();
                        break;
                }
                Refresh();
            }
        }

        /// <summary>
        /// Draws the current view with the current filters; C1 and C2 are toggled so that only one
        /// series is visible per mode.
        /// </summary>
        private void Refresh()
        {  
            switch (mode)
            {
                case RepMode.REP_ONE:
                    FillOne();
                    break;
                case RepMode.REP_SQL:
                    
                    C1.Visibility = System.Windows.Visibility.Collapsed;
                    C2.Visibility = System.Windows.Visibility.Visible;
                    {
                        int N = 0;
                        double valYmax;
                        switch (ViewName.SelectedIndex)
                        {
                            case 0:
                                // The true flag selects execution times and the false flag below
                                // selects fetch times; GetList also returns the largest Y value
                                // and the point count.
                                C2.ItemsSource = rsql[0].GetList(TaskFilter, ThreadFilter, true, out valYmax, out N);
                                AxesY.Title = "Execution Time (seconds)";
                                // 10% headroom above the tallest point, e.g. a 2.0 s maximum gives
                                // a 2.2 s axis.
                                AxesY.Maximum = valYmax * 1.1;
                                mcChart.Title = "Execution Time In Progress";
                                break;
                            case 1:
                                C2.ItemsSource = rsql[0].GetList(TaskFilter, ThreadFilter, false, out valYmax, out N);
                                AxesY.Title = "Fetch Time (seconds)";
                                AxesY.Maximum = valYmax * 1.1;
                                mcChart.Title = "Fetch Time In Progress";
                                break;
                        }
                        // N stays 0 if the view index is neither 0 nor 1.
                        AxesX.Maximum = N;
                        AxesX.Title = "Iteration";
                    }
                    break;
                case RepMode.REP_COMPARE:
                    C1.Visibility = System.Windows.Visibility.Visible;
                    C2.Visibility = System.Windows.Visibility.Collapsed;
                    if (CmpTasks == 0)
                    {
                        MessageBox.Show("Nothing to compare", "Warning", MessageBoxButton.OK, MessageBoxImage.Hand);
                        break;
                    }
                    switch (ViewName.SelectedIndex)
                    {
                        case 0: // task vs task
                            // Setup time is read from the Report section keyed by task number; all
                            // other comparison views read thread 1 of the task's section.
                            CmpOne(false, TaskFilter, "SetupTime", 0, "Setup Time (seconds)", "Task Setup Time Comparison");
                            break;
                        case 1: // threaded by task
                            CmpOne(true, TaskFilter, "AvgDuration", 1, "Thread Duration (seconds)", "Average Thread Duration Comparison");
                            break;
                        case 2: // threaded by task
                            CmpOne(true, TaskFilter, "AvgSpeed", 1, "Thread Speed (iterations per seconds)", "Average Thread Speed Comparison");
                            break;
                        case 3: // threaded by task
                            CmpOne(true, TaskFilter, "MaxSeconds", 1, "Thread Duration (seconds)", "Maximum Thread Duration Comparison");
                            break;
                        case 4: // threaded by task
                            CmpOne(true, TaskFilter, "MinSeconds", 1, "Thread Duration (seconds)", "Minimum Thread Duration Comparison");
                            break;
                        case 5: // threaded by task
                            CmpOne(true, TaskFilter, "ThisCntr", 1, "Iterations", "Thread Iterations Comparison");
                            break;
                        case 6: // threaded by task
                            CmpOne(true, TaskFilter, "ConnSeconds", 1, "Connection Time (seconds)", "Connection Time Comparison");
                            break;
                        case 7: // threaded by task
                            CmpOne(true, TaskFilter, "DisconSeconds", 1, "Disconnection Time (seconds)", "Disconnection Time Comparison");
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Plots one value per report, labelled by 1-based report number; thread 0 reads the value by
        /// task number, any other thread reads that thread of the task.
        /// </summary>
        private void CmpOne(bool section, int task, string iniName, int thread, string axe, string title)
        {
            List<KeyValuePair<String, Double>> list = new List<KeyValuePair<String, Double>>();

            double max = 0;
            int nReport = 1;
            foreach (WinINI ini in inis)
            {
                // Per-thread values live in the Task<n> section and per-task values in the Report
                // section.
                ini.setSection(section ? String.Format("Task{0}", task) : "Report");

                // max is passed by reference so it ends as the largest value across all reports.
                list.Add(OneValue(ini, iniName, task, thread, nReport, ref max));
                nReport++;
            }

            C1.ItemsSource = list;
            AxesY.Title = axe;
            // An all-zero or empty comparison gives an axis maximum of 0.
            AxesY.Maximum = max * 1.1;

            mcChart.Title = title;
        }

        /// <summary>
        /// Single-report mode: views 0 to 8 plot one value per task or per thread on mcChart
        /// through FillParams, and view 9 switches to mcChart2 to show four stage times of one
        /// thread.
        /// </summary>
        private void FillOne()
        {
            C1.Visibility = System.Windows.Visibility.Visible;
            C2.Visibility = System.Windows.Visibility.Collapsed;

            mcChart.Visibility = System.Windows.Visibility.Visible;
            mcChart2.Visibility = System.Windows.Visibility.Collapsed;
            // The X axis is hidden in this mode, so the points are told apart by their labels
            // alone.
            AxesX.Visibility = System.Windows.Visibility.Collapsed;
            AxesY.Visibility = System.Windows.Visibility.Visible;
            switch (ViewName.SelectedIndex)
            {
                case 0: // task vs task
                    FillParams(false, "SetupTime", "Setup Time by Task", "Task setup time (seconds)");
                    break;
                case 1: // threaded by task
                    FillParams(true, "AvgDuration", "Average Thread Duration", "Thread durtion (seconds)");
                    break;
                case 2: // threaded by task
                    FillParams(true, "AvgSpeed", "Average Thread Speed", "Thread speed (iterations per second)");
                    break;
                case 3: // threaded by task
                    FillParams(true, "MaxSeconds", "Maximum Thread Duration", "Thread duration (seconds)");
                    break;
                case 4: // threaded by task
                    FillParams(true, "MinSeconds", "Minimum Thread Duration", "Thread duration (seconds)");
                    break;
                case 5: // threaded by task
                    FillParams(true, "ConnSeconds", "Connection Time", "Thread connection time (seconds)");
                    break;
                case 6: // threaded by task
                    FillParams(true, "DisconSeconds", "Disconnection Time", "Thread disconnection time (seconds)");
                    break;
                case 7: // threaded by task
                    FillParams(true, "SumSeconds", "Total Threads Duration", "Total threads duration (seconds)");
                    break;
                case 8: // threaded by task
                    FillParams(true, "ThisCntr", "Number of Itertions", "Number of Itertions");
                    break;
                case 9: // one thread statistics
                    {
                        // Thread 0 (no selection) or 1 both read thread 1.
                        int thread = ThreadFilter > 1 ? ThreadFilter : 1;

                        mcChart2.Visibility = System.Windows.Visibility.Visible;
                        mcChart.Visibility = System.Windows.Visibility.Collapsed;

                        List<KeyValuePair<String, Double>> list = new List<KeyValuePair<String, Double>>();

                        // "All tasks" reads task 1, the same task whose threads
                        // FillThreadsListAndBox lists.
                        String key = string.Format("Task{0}", TaskFilter == 0 ? 1 : TaskFilter);
                        inis[0].setSection(key);

                        // Each stage key is suffixed with the thread number, e.g. thread 2 reads
                        // "ConnSeconds2"; a missing key gives 0.0.
                        double val = inis[0].valueByNo(thread, "ConnSeconds", 0.0);
                        list.Add(new KeyValuePair<String, Double>("Connection", val));
                        val = inis[0].valueByNo(thread, "SumExec", 0.0);
                        list.Add(new KeyValuePair<String, Double>("Execution", val));
                        val = inis[0].valueByNo(thread, "SumFetch", 0.0);
                        list.Add(new KeyValuePair<String, Double>("Fetching", val));
                        val = inis[0].valueByNo(thread, "DisconSeconds", 0.0);
                        list.Add(new KeyValuePair<String, Double>("Disconnection", val));

                        mcChart2.Title = "Statements Execution Stages Time Distribution";

                        C3.ItemsSource = list;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads one numbered value from the ini's current section and builds its chart label.
        /// Example: nReport 2, task 3, idx 1, value 0.5 gives "Report 2, Task 3, Thread 1" then
        /// "0.5" on a second line.
        /// </summary>
        private KeyValuePair<String, Double> OneValue(WinINI ini, String IniName, int task, int idx, int nReport, ref double max)
        {
            // A positive idx selects the per-thread key, e.g. "AvgSpeed1"; otherwise the task
            // number is the suffix, e.g. "SetupTime3".
            double val = ini.valueByNo(idx > 0 ? idx : task, IniName, 0.0);

            // max only grows, so with a start of 0 negative values never raise the axis.
            if (val > max)
            {
                max = val;
            }

            String key;
            // 0 marks a single-report call, which leaves the report number out of the label.
            if (nReport > 0)
            {
                key = String.Format("Report {0}, Task {1}", nReport , task);
            }
            else
            {
                key = String.Format("Task {0}", task);
            }

            if (idx > 0)
            {
                key += String.Format(", Thread {0}", idx);
            }
            key += "\n";
            key += val.ToString();

            return new KeyValuePair<String, Double>(key, val);            
        }

        /// <summary>
        /// Builds the point list for one single-report view: either one point per task, or, when
        /// section is true, one point per thread of each task that passes TaskFilter.
        /// </summary>
        private void FillParams(bool section, String IniName, String title, String axe)
        {
            // ActiveTasks sets how many tasks are read, and the Report section stays current for
            // per-task keys when section is false.
            inis[0].setSection("Report");
            int tasks = inis[0].value("ActiveTasks", 0);

            List<KeyValuePair<String, Double>> list = new List<KeyValuePair<String, Double>>();

            double max = 0;

            for (int ctt = 1; ctt <= tasks; ctt++)
            {
                // A filter of 0 ("All tasks") takes every task. Example: 2 tasks with 3 and 2
                // threads give 5 points.
                if (TaskFilter <= 0 || ctt == TaskFilter)
                {
                    int threads = 0;
                    if (section)
                    {
                        string key = String.Format("Task{0}", ctt);
                        inis[0].setSection(key);
                        threads = inis[0].value("Threads", 0);
                    }
                    if (threads > 0)
                    {
                        for (int tt = 1; tt <= threads; tt++)
                        {
                            list.Add(OneValue(inis[0], IniName, ctt, tt, 0, ref max));
                        }
                    }
                    else
                    {
                        // Also reached when a Task section lists 0 threads; the value is then read
                        // by task number from that Task section.
                        list.Add(OneValue(inis[0], IniName, ctt, 0, 0, ref max));
                    }
                }
            }

            AxesY.Title = axe;
            // Same 10% headroom rule as the other views.
            AxesY.Maximum = max * 1.1;

            mcChart.Title = title;

            C1.ItemsSource = list;
        }
    }
}
