/*
 * Holds one log entry as three strings: date, action and content.
 */
using System;

namespace GazeSpeaker
{
    public class LogData
    {
        public string Date { get; set; }
        public string Action { get; set; }
        public string Content { get; set; }
    }
}
