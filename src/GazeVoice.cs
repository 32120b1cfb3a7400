/*
 * GazeVoice describes one installed voice: its engine type, the full name used to select it, a
 * display title and a two-letter language. SpeechElement pairs queued text with the voice chosen
 * when it was queued.
 */
using System;
using System.Speech.Synthesis;

namespace GazeSpeaker
{
    public class GazeVoice
    {
        public VoiceType Type { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Language { get; set; }

        public GazeVoice(VoiceType type, string name, string title, string lang)
        {
            Type = type;
            Name = name;
            Title = title;
            Language = lang;
        }
    }

    class SpeechElement
    {
        public string Text { get; set; }
        public GazeVoice Voice { get; set; }
    }
}
