/*
 * Holds one row of the monitor grid. The time string is built once in the constructor from the
 * tick count, so later changes to Ticks don't update Time.
 */
using System;

namespace GartaRel
{
    public class ComMonitorGridLine
    {
        string time;

        /// <summary>
        /// Read-only; only the constructor sets it.
        /// </summary>
        public string Time
        {
            get { return time; }
            
        }
        string row;

        public string Row
        {
            get { return row; }
            set { row = value; }
        }
        long ticks;

        public long Ticks
        {
            get { return ticks; }
            set { ticks = value; }
        }
        string type;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
    string data;

        public string Data
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// Formats the ticks as hours, minutes, seconds and milliseconds, each zero-padded and
        /// joined by colons: 9:05:03.007 gives 09:05:03:007.
        /// </summary>
        public ComMonitorGridLine(long ticks, string row, string type, string data)
        {
            Ticks = ticks;
            DateTime convertedTime = new DateTime(ticks);
            string hour, min, sec, mSecs;
            hour = convertedTime.Hour.ToString().PadLeft(2, '0');
            min = convertedTime.Minute.ToString().PadLeft(2, '0');
            sec = convertedTime.Second.ToString().PadLeft(2, '0');
            mSecs = convertedTime.Millisecond.ToString().PadLeft(3, '0');
            time = hour + ":" + min + ":" + sec + ":" + mSecs;
            Type = type;
            Data = data;
            Row = row;
        }

    }
}
