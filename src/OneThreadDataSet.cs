/*
 * Collects execution and fetch time points for one task/thread pair as label/value pairs, routing
 * each to its own list by the exec flag and keeping the running maximum of each list for axis
 * scaling.
 */
using System;
using System.Collections.Generic;

namespace DBStressVisualizer
{
    // for plotting
    public class OneThreadDataSet  
    {
        public double ExecMax;
        public double FetchMax;
        public List<KeyValuePair<String, Double>> ExecSet = new List<KeyValuePair<String, Double>>();
        public List<KeyValuePair<String, Double>> FetchSet = new List<KeyValuePair<String, Double>>();
        public int nTask;
        public int nThread;
  


        /// <summary>
        /// Points keep their call order; each maximum starts at 0 and only rises, so all-negative
        /// input leaves it at 0.
        /// </summary>
        public void Add(bool exec, string name, double value)
        {
            KeyValuePair<String, Double> val = new KeyValuePair<String, Double>(name, value);
            if (exec)
            {
                if (value > ExecMax)
                {
                    ExecMax = value;
                }
                ExecSet.Add(val);
            }
            else
            {
                if (value > FetchMax)
                {
                    FetchMax = value;
                }
                FetchSet.Add(val);
            }
        }
    }

}
