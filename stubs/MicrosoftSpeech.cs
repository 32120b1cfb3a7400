// Stand-in for Microsoft.Speech (Microsoft Speech Platform SDK), not served by any registry: hands
// on to System.Speech.Synthesis from the .NET Framework. Only the members GazeSpeaker calls
// (GazeSpeech.cs).
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Microsoft.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        private readonly global::System.Speech.Synthesis.SpeechSynthesizer synth = new global::System.Speech.Synthesis.SpeechSynthesizer();

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            // Voices come from System.Speech, so this lists the Windows desktop voices, while the
            // library's synthesizer lists only voices installed for the Speech Platform runtime.
            return synth.GetInstalledVoices().Select(v => new InstalledVoice(v)).ToList().AsReadOnly();
        }

        public void SetOutputToDefaultAudioDevice()
        {
            synth.SetOutputToDefaultAudioDevice();
        }

        public void SelectVoice(string name)
        {
            synth.SelectVoice(name);
        }

        public void Speak(string textToSpeak)
        {
            synth.Speak(textToSpeak);
        }
    }

    public class InstalledVoice
    {
        public VoiceInfo VoiceInfo { get; private set; }

        public InstalledVoice(global::System.Speech.Synthesis.InstalledVoice voice)
        {
            VoiceInfo = new VoiceInfo(voice.VoiceInfo);
        }
    }

    public class VoiceInfo
    {
        public string Name { get; private set; }

        public CultureInfo Culture { get; private set; }

        public VoiceInfo(global::System.Speech.Synthesis.VoiceInfo info)
        {
            Name = info.Name;
            Culture = info.Culture;
        }
    }
}
