/*
 * Holds one SMART attribute row: its name, the current, worst and threshold values, the raw data
 * and a status text. HasData tells whether any numeric field was filled.
 */
using System;

namespace SystemHWMonitor.DevicesInfo
{
    public class SmartInfo
    {
        string attribute;
        int current;
        int worst;
        int threshold;
        int data;
        string iSOK;
        public bool HasData
        {
            get
            {
                // A row counts as empty only when all four numbers are zero. For example, Current
                // 0, Worst 0, Threshold 0 and Data 5 still reports data.
                if (this.Current == 0 && this.Worst == 0 && this.Threshold == 0 && this.Data == 0)
                    return false;
                return true;
            }
        }
        public String Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        public int Current
        {
            get { return current; }
            set { current = value; }
        }

        public int Worst
        {
            get { return worst; }
            set { worst = value; }
        }
        public int Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        public int Data
        {
            get { return data; }
            set { data = value; }
        }

        public String IsOK
        {
            get { return iSOK; }
            set { iSOK = value; }
        }

        public SmartInfo()
        { }

        /// <summary>
        /// Sets only the name. The numbers start at zero, so HasData stays false until one of them
        /// is assigned.
        /// </summary>
        public SmartInfo(String attributeName)
        {
            Attribute = attributeName;
        }
    }
}
