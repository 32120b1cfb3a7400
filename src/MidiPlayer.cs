/*
 * Sends MIDI short messages on channel 0 to Windows MIDI output device 0 through winmm.dll. The
 * static constructor opens the device once. Note silences the previous note and starts a new one,
 * Instr changes the instrument and replays the last note, Stop silences it, and Close releases the
 * device. _lastnote ties these calls together.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Lecteur MIDI - Play MIDI notes
    /// </summary>
    /// <remarks>
    /// Notes and instruments are given as hexadecimal strings. Middle C4 note is 60 (0x3C).
    /// </remarks>
    public static class MidiPlayer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// midiOutOpen fills _handle, and every later call uses it. _lastnote holds the hex string
        /// of the last started note and stays empty until the first Note.
        /// </summary>
        private static int _handle = 0;
        private static int _result = 0;
        private static string _lastnote = "";

        [DllImport("winmm.dll", EntryPoint = "midiOutOpen")]
        private static extern int midiOutOpen(ref int handle, int deviceID, MidiCallback proc, int instance, int flags);
        private delegate void MidiCallback(int handle, int msg, int instance, int param1, int param2);

        [DllImport("winmm.dll", EntryPoint = "midiOutShortMsg")]
        private static extern int midiOutShortMsg(int handle, uint message);
        
        [DllImport("winmm.dll", EntryPoint = "midiOutClose")]
        private static extern uint midiOutClose(int hMidiOut);

        private static uint MidiMsgPack(uint message, uint channel, uint dataByte1, uint dataByte2)
        {
            // Packs the status byte (type shifted into the high nibble, channel in the low nibble)
            // into the low byte, the first data byte next and the second above it. Example:
            // MidiMsgPack(9, 0, 0x3C, 64) gives 0x403C90.
            uint status = ((message)<<4) | (channel);
            byte param1 = (byte)(dataByte1);
            byte param2 = (byte)(dataByte2);
            return((uint)(param2<<16) | (uint)(param1<<8) | status);
        }

        static MidiPlayer()
        {
            try
            {
                // Opens device 0 with no callback and no flags, once, on first use of MidiPlayer.
                _result = midiOutOpen(ref _handle, 0, null, 0, 0);
            }catch(Exception ex)
            {
                log.Error("midi player", ex);
            }
            
        }

        public static void Note(string s)
        {
            try
            {
                // A note-on with velocity 0 acts as note-off for the previous note, so only one
                // note sounds at a time.
                if (_lastnote != "") _result = midiOutShortMsg(_handle, MidiMsgPack(9, 0, Convert.ToByte(_lastnote, 16), 0));
                // The note is parsed as hex, so "3C" gives 60. A non-hex string throws and is
                // logged, leaving _lastnote unchanged.
                _result = midiOutShortMsg(_handle, MidiMsgPack(9, 0, Convert.ToByte(s, 16), 64));
                _lastnote = s;
            }catch(Exception ex)
            {
                log.Error("midi note", ex);
            }
            
        }

        public static void Instr(string s)
        {
            try
            {
                // Message type 12 is a program change, and its second data byte is unused.
                // Replaying the last note stops it and restarts it with the new instrument.
                _result = midiOutShortMsg(_handle, MidiMsgPack(12, 0, Convert.ToByte(s, 16), 0));
                if (_lastnote != "") Note(_lastnote);
            }catch(Exception ex)
            {
                log.Error("midi instr", ex);
            }
        }

        public static void Stop()
        {
            try
            {
                // _lastnote is kept, so a later Instr sounds this note again.
                if (_lastnote != "") _result = midiOutShortMsg(_handle, MidiMsgPack(9, 0, Convert.ToByte(_lastnote, 16), 0));
            }catch(Exception ex)
            {
                log.Error("stop",ex);
            }
            
        }

        public static void Close()
        {
            try
            {
                midiOutClose(_handle);
            }catch(Exception ex)
            {
                log.Error("close",ex);
            }
        }
    }
}
