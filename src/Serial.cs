/*
 * Sends text to serial ports described by a command string, keeping each port it has tried to open
 * in a static list. Later sends to the same port name reuse that list entry. Send parses the
 * command, looks up or creates the port through SerialElement, and writes the data only if that
 * port opened. SerialElement opens its port in the constructor and records success in IsOpen. A
 * failed open is logged, and the element is still added to the list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace GazeSpeaker
{
    class SerialElement
    {
        public string Port { get; set; }
        public int Baud { get; set; }
        public bool IsOpen { get; set; }
        public SerialPort serial { get; set; }
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SerialElement(string port, int baud)
        {
            try
            {
                Port = port;
                Baud = baud;
                IsOpen = false;
                serial = new SerialPort(port, baud);
                serial.Open();
                // Set only after Open returns, so IsOpen is true only for a port that opened.
                IsOpen = true;
            }
            catch (Exception e)
            {
                log.Error(e);
                IsOpen = false;
            }
        }
    }

    public static class Serial
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static List<SerialElement> serialList = new List<SerialElement>();

        public static void Send(string action)
        {
            try
            {
                // These defaults apply when the command leaves out the port or the baud rate.
                string port = "COM3";
                int baud = 9600;
                string data = "";

                string[] parts = action.Split(';');
                // A command without a semicolon is ignored. For example, "p=COM4;b=115200;s=hello"
                // yields port COM4, baud 115200 and data hello.
                if (parts.Count() < 2) return;

                foreach (string part in parts)
                {
                    string[] val = part.Split('=');
                    // Only the first letter of each key counts, regardless of case, and unknown
                    // letters are skipped. An empty part or a part without '=' throws here or at
                    // val[1]; the exception is logged and nothing is sent.
                    string s =  val[0].Substring(0, 1).ToLower();
                    switch (s[0])
                    {
                        case 'p':
                            port = val[1];
                            break;
                        case 'b':
                            baud = Utilities.IntParse(val[1]);
                            break;
                        case 's':
                            data = val[1];
                            break;
                    }
                }

                // Lookup uses the exact port string, so "com3" and "COM3" become separate entries.
                SerialElement se = Find(port);
                if (se == null)
                {
                    // Baud is used only when the port is first opened, so a reused entry keeps the
                    // baud it was opened with.
                    se = new SerialElement(port, baud);
                    serialList.Add(se);
                }

                // An entry that failed to open stays listed with IsOpen false, so later sends to
                // that port skip writing and never retry the open.
                if (se.IsOpen && data.Length > 0)
                    se.serial.Write(data);
            }
            catch (Exception e)
            {
                log.Error("send", e);
            }
        }

        private static SerialElement Find(string port)
        {
            try
            {
                foreach (SerialElement se in serialList)
                {
                    if (se.Port == port)
                        return se;
                }
            }
            catch (Exception e)
            {
                log.Error("Find", e);
            }
            return null;
        }
    }
}
