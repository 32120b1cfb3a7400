/*
 * Puts two speech engines, Microsoft.Speech and System.Speech, behind one voice list and a
 * background queue. LoadVoices fills AllVoices from both engines, and SetVoice picks indexes into
 * that list from the settings or a language. Speak enqueues text together with the chosen voice. A
 * worker thread, started by the static constructor, polls every 50 ms and speaks queued items one
 * at a time. Flush drops pending items. Close signals the worker to stop and waits up to 30
 * seconds while an item is being spoken.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Speech.Synthesis;
using System.Threading;
using System.Windows.Documents;

using log4net;

namespace GazeSpeaker
{
	// set/get text from speech synthesizer;
	static class GazeSpeech
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Holds Microsoft voices first, then System voices. After LoadVoices or SetVoicesLanguage,
		/// LanguageVoices refers to this same list instance.
		/// </summary>
		public static List<GazeVoice> AllVoices = new List<GazeVoice>();
		public static List<GazeVoice> LanguageVoices = new List<GazeVoice>();

		private static Microsoft.Speech.Synthesis.SpeechSynthesizer _synthMS = new Microsoft.Speech.Synthesis.SpeechSynthesizer();
		private static System.Speech.Synthesis.SpeechSynthesizer _synthSystem = new System.Speech.Synthesis.SpeechSynthesizer();
		private static Queue<SpeechElement> SpeechQueue = new Queue<SpeechElement>();
		private static Thread Speaker;
		/// <summary>
		/// Flags shared between the worker and Close: stopThread ends the loop, and _isReady is
		/// false while an item is being spoken.
		/// </summary>
		private static Boolean stopThread = false;
		/// <summary>
		/// Indexes into AllVoices. A value of -1 means unset, which makes Speak look the voice up
		/// by name.
		/// </summary>
		private static int _voice = -1;
		private static int _voiceSystem = -1;
		private static Boolean _isReady = true;

		static GazeSpeech()
		{
			// As a foreground thread, it keeps running until Close sets stopThread.
			Speaker = new Thread(ThreadLoop);
			Speaker.Start();
		}

		public static void Close()
		{
			stopThread = true;

			Stopwatch stop = new Stopwatch();
			stop.Start();

			// Waits only while an item is being spoken, bounded at 30000 ms; returns at once when
			// idle.
			while(!_isReady)
				if(stop.ElapsedMilliseconds > 30000)
					break;
		}

		public static void LoadVoices()
		{
			AllVoices.Clear();

			try
			{
				foreach(var v in _synthMS.GetInstalledVoices())
				{
					var info = v.VoiceInfo;
					// Strips the fixed prefix for the display title. Name keeps the full name,
					// which SelectVoice needs.
					string name = info.Name.Replace("Server Speech Text to Speech Voice ", "");
					// Language is the first two characters of the culture name, e.g. "fr-FR"
					// becomes "fr", the form used by the GazeLanguages codes.
					GazeVoice voice = new GazeVoice(VoiceType.MS, info.Name, name, info.Culture.ToString().Substring(0, 2));
					AllVoices.Add(voice);
				}

				// Shares the list, so System voices added below also appear in LanguageVoices.
				LanguageVoices = AllVoices;
			}
			catch(Exception e)
			{
				log.Error("microsoft voices", e);
			}

			try
			{
				foreach(var v in _synthSystem.GetInstalledVoices())
				{
					var info = v.VoiceInfo;
					GazeVoice voice = new GazeVoice(VoiceType.System, info.Name, info.Name, info.Culture.ToString().Substring(0, 2));
					AllVoices.Add(voice);
				}
			}
			catch(Exception e)
			{
				log.Error("system voices", e);
			}
		}

		public static void SetVoicesLanguage(string lang)
		{
			try
			{
				LanguageVoices = AllVoices;
			}
			catch(Exception e)
			{
				log.Error("set voices language", e);
			}
		}

		/// <summary>
		/// Returns the first voice whose language matches, otherwise the first voice, and "" when
		/// none are loaded.
		/// </summary>
		public static string FindDefaultVoice(string lang)
		{
			try
			{
				foreach(var v in AllVoices)
					if(v.Language == lang)
						return v.Name;

				if(AllVoices.Count > 0)
					return AllVoices[0].Name;
			}
			catch(Exception e)
			{
				log.Error("find default voice", e);
			}

			return "";
		}

		public static string FindSystemVoice(string lang)
		{
			return FindDefaultVoice(lang);
		}

		public static GazeVoice Find(string name)
		{
			try
			{
				foreach(var v in LanguageVoices)
					if(v.Name == name)
						return v;

				// An unknown name still returns the first voice whenever any voice is loaded.
				if(LanguageVoices.Count > 0)
					return LanguageVoices[0];

				return null;
			}
			catch(Exception e)
			{
				log.Error("find", e);
				return null;
			}
		}

		public static int FindIndex(string name)
		{
			try
			{
				int index = 0;
				foreach(var v in LanguageVoices)
				{
					if(v.Name == name)
						return index;
					index++;
				}

				// Returns 0 for an unknown name when voices exist; -1 only when the list is empty.
				if(LanguageVoices.Count > 0)
					return 0;

				return -1;
			}
			catch(Exception e)
			{
				log.Error("find index", e);
				return -1;
			}
		}

		public static int FindIndexAll(string name)
		{
			try
			{
				int index = 0;
				foreach(var v in AllVoices)
				{
					if(v.Name == name)
						return index;
					index++;
				}

				if(AllVoices.Count > 0)
					return 0;

				return -1;
			}
			catch(Exception e)
			{
				log.Error("find index all", e);
				return -1;
			}
		}

		// date and time
		public static void TellTime()
		{
			try
			{
				var date = DateTime.Now;
				// 24-hour format with no leading zero on the hour, e.g. 9:05.
				string text = date.ToString("H:mm");

				GazeSpeech.Speak(text);
			}
			catch(Exception e)
			{
				log.Error("tell time", e);
			}
		}

		public static void TellDate()
		{
			try
			{
				var date = DateTime.Now;
				// An empty DefaultLanguage gives the invariant culture.
				string text = date.ToString("dddd, dd MMMM yyyy", new System.Globalization.CultureInfo(GazeSettings.Global.DefaultLanguage));

				GazeSpeech.Speak(text);
			}
			catch(Exception e)
			{
				log.Error("tell date", e);
			}
		}

		static public void SetVoice(string language)
		{
			try
			{
				GazeVoice selected = Find(GazeSettings.Global.Voice);
				
				// Indices are into AllVoices, which Speak indexes. FindIndexAll returns 0 for an
				// unknown name whenever any voice is loaded, so the name is checked before the
				// language is tried.
				_voice = FindIndexAll(GazeSettings.Global.Voice);
				if(_voice >= 0 && AllVoices[_voice].Name == GazeSettings.Global.Voice)
				{
					// An unknown system voice name also yields index 0.
					_voiceSystem = FindIndexAll(GazeSettings.Global.SystemVoice);
					return;
				}

				// Fallback: the first voice whose language matches sets both indexes. If none
				// matches, _voice keeps the FindIndexAll result and _voiceSystem is unchanged.
				int i = -1;
				foreach(var voice in AllVoices)
				{
					i++;
					if(voice.Language == language)
					{
						_voice = i;
						_voiceSystem = i;
						return;
					}
				}
			}
			catch(Exception e)
			{
				log.Error("set voice", e);
			}
		}

		static public void Speak(string text, bool system=false)
		{
			try
			{
				// Empty text and an empty voice list are dropped silently. Null text throws and is
				// logged.
				if(text.Length == 0)
					return;

				if(AllVoices.Count < 1)
					return;

				int voice = _voice;
				if(system)
					voice = _voiceSystem;

				// select voice
				if(voice < 0)
				{
					int i = -1;
					foreach(var v in AllVoices)
					{
						i++;
						if(v.Name == GazeSettings.Global.Voice)
						{
							voice = i;
							break;
						}
					}
					if(voice < 0)
						voice = 0;
				}

				SpeechElement element = new SpeechElement();
				element.Text = text;
				element.Voice = AllVoices[voice];

				// The same lock guards Flush and the worker's dequeue.
				lock(SpeechQueue)
					SpeechQueue.Enqueue(element);
			}
			catch(Exception e)
			{
				log.Error("speak", e);
			}
		}

		static public void Flush()
		{
			try
			{
				lock(SpeechQueue)
					SpeechQueue.Clear();
			}
			catch(Exception e)
			{
				log.Error("flush", e);
			}
		}

		// read part of text
		static private void ThreadLoop()
		{
			try
			{
				while(!stopThread)
				{
					// Count is read outside the lock; the dequeue itself is locked.
					if(SpeechQueue.Count > 0)
					{
						try
						{
							_isReady = false;

							SpeechElement element;
							lock(SpeechQueue)
							{
								element = SpeechQueue.First();
								SpeechQueue.Dequeue();
							}

							// Dispatches to the engine matching the voice type, selecting the
							// voice by its full name.
							if(element.Voice.Type == VoiceType.MS)
							{
								_synthMS.SetOutputToDefaultAudioDevice();
								_synthMS.SelectVoice(element.Voice.Name);
								_synthMS.Speak(element.Text);
							}
							else if(element.Voice.Type == VoiceType.System)
							{
								_synthSystem.SetOutputToDefaultAudioDevice();
								_synthSystem.SelectVoice(element.Voice.Name);
								_synthSystem.Speak(element.Text);
							}

							_isReady = true;
						}
						catch(Exception e)
						{
							// A speaking failure also discards every pending item.
							log.Error("thread voice", e);

							lock(SpeechQueue)
								SpeechQueue.Clear();
							_isReady = true;
						}
					}

					Thread.Sleep(50);
				}
			}
			catch(Exception e)
			{
				log.Error("thread loop", e);
			}
		}
	}
}
