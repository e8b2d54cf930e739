/*
 * Carries one communications event to its listeners: the grid row it concerns, a tick timestamp, a
 * type label and the raw data text.
 */
using System;

namespace GartaRel
{
    public class ComEventArgs: EventArgs
    {
        public int Row { get; set; }
        public string Type { get; set; }
        public long Ticks { get; set; }
        public string Data { get; set; }
    
        public ComEventArgs(int row, long ticks, string type, string data)
        {
            Type = type;
            Ticks = ticks;
            Data = data;
            Row = row;
        }
    }

   
}
