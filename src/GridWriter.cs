using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using log4net;

namespace GazeSpeaker
{
	/// <summary>
	/// One entry of the composed text; its type decides the spacing TextWriter puts after it.
	/// </summary>
	internal struct WriterSlot
	{
		#region variables
		public string Text;             // text of the clic
		public SlotType Type;
		#endregion variables
		#region constructor
		public WriterSlot(string s, SlotType t)
		{
			Text=s;
			Type=t;
		}
		#endregion constructor
	}
	internal static class GridWriter
	{
		#region variables
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private static List<WriterSlot> Writer=new List<WriterSlot>(); // text in the writer
		private static string _filter="";	// filter string for the prediction
		private static bool _TipsRetrieved=false; // organize to retrieve tips
		/// <summary>
		/// character that separate words
		/// </summary>
		private static List<string> Separators = new List<string>() {".", " ", "?", "!", ";", ":", Environment.NewLine };
		private static List<string> EndSequence = new List<string>() { ".", "?", "!", ";", ":", Environment.NewLine };
		private static List<string> SequenceUppercase = new List<string>() { ".", "?", "!", Environment.NewLine };
		private static List<string> _tips=new List<string>(); // tips to display (auto complete)
		private static string _phrase = "";
		private static int _defaultCount = 5;

		#endregion variables
		#region func
		/// <summary>
		/// reset text and filter
		/// </summary>
		public static void Reset()
		{
			try
			{
				_tips.Clear();
				_phrase = "";
				_TipsRetrieved = false;
				_filter = "";
				Writer.Clear();
			}
			catch (Exception e)
			{
				log.Error("reset", e);
			}
		}
		public static void Reset(string text)
		{
			try
			{
				Reset();
				string[] words = text.Split(' ');
				foreach (string word in words) AddWord(word);
			}
			catch (Exception e)
			{
				log.Error("reset", e);
			}
		}
		/// <summary>
		/// add a word to the writer
		/// </summary>
		/// <param name="s"></param>
		public static void AddWord(string s)
		{
			try
			{
				Writer.Add(new WriterSlot(s, SlotType.Word));
				_phrase+=s;
			}
			catch (Exception e)
			{
				log.Error("add word", e);
			}
		}
		public static void AddStandardKey(string s)
		{
			try
			{
				Writer.Add(new WriterSlot(s, SlotType.StandardKey));
				_phrase += s;
			}
			catch (Exception e)
			{
				log.Error("add standard key", e);
			}
		}
		public static void AddLetter(string l)
		{
			try
			{
				WriterSlot w = new WriterSlot(l, SlotType.Letter);
				// Separators become slots and end the current word, so filter and predictions
				// restart. Other letters only grow the lowercase filter and never enter Writer
				// themselves.
				if (Separators.Contains(l))
				{
					Writer.Add(w);
					_filter = "";
					Predictive.ResetWords();
				}
				else
				{
					_filter += l.ToLower();
				}
				// Sentence-ending marks also clear the running phrase.
				if (EndSequence.Contains(l)) 
					_phrase = "";
				_TipsRetrieved = false;
			}
			catch (Exception e)
			{
				log.Error("add letter", e);
			}
		}
		public static string GetPattern()
		{
			return _filter;
		}
		public static void ClearPattern()
		{
			try
			{
				if (_filter.Length>1)
					_filter=_filter.Substring(0,_filter.Length-1);
				else	
					_filter="";
				FindAllTips(_defaultCount);
			}
			catch (Exception e)
			{
				log.Error("clear pattern", e);
			}
		}
		/// <summary>
		/// find the words to display in the auto complete
		/// </summary>
		private static void FindAllTips(int count)
		{
			try
			{
				_defaultCount = count;
				// The remote predictor is used only between words, when the filter is empty; while
				// typing, the local word lists are merged.
				if (GazeSettings.Global.PredictiveURL.Length > 0 && _filter.Length==0)
				{
					string[] tips=PredictiveAPI.Predict(TextWriter(), _filter);
					_tips.Clear();
					foreach (string t in tips)
					{
						_tips.Add(t);
					}
				}
				else
				{ 
					if (_filter.Length == 0) 
						_tips=Predictive.FindWords(5);
					else
					{ 
						_tips = Merge(Predictive.FindWords(_filter, 5), WordList.FindWords(_filter, 5),5);
                        // With a closed dictionary and no match, the filter is cut to its last
                        // character, e.g. "qx" becomes "x", and the lookup repeats with count.
                        if (_tips.Count < 1 && GazeSettings.Global.ClosedDictionary) // if not found find the last character
                        {
                            _filter = _filter.Substring(_filter.Length - 1, 1);
                            _tips = Merge(Predictive.FindWords(_filter, count), WordList.FindWords(_filter, count), count);
                        }
					} 
				}
				_TipsRetrieved=true;
			}
			catch (Exception e)
			{
				log.Error("find all tips", e);
			}
		}
		/// <summary>
		/// merge the two list
		/// </summary>
		/// <param name="l1"></param>
		/// <param name="l2"></param>
		/// <returns></returns>
		private static List<string> Merge(List<string> l1, List<string> l2, int max)
		{ 
			try
			{
				// Adds items of l2 not already in l1, in order, into l1 itself, up to max items.
				foreach (string s in l2)
				{
					if (l1.Count>=max) return l1;
					if (!l1.Contains(s)) l1.Add(s);
				}
			}
			catch (Exception e)
			{
				log.Error("merge", e);
			}
			return l1;
		}
		/// <summary>
		/// retrieve the tip [0:4], empty string if not found
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static string FindTip(int i, int count)
		{
			try
			{
				// Tips are computed once per change of text or filter, then reused for every slot.
				if (!_TipsRetrieved) FindAllTips(count);
				int j = i;
				// Mode 1 reverses the order: with count 5, slot 0 shows tip 4.
				if (GazeSettings.Global.KeyboardTips == 1) // inverse display
					j = count - 1 - i;

				if (j>=0 && j<_tips.Count()) return _tips[j];
				return "";
			}
			catch (Exception e)
			{
				log.Error("find tip", e);
				return "";
			}
		}
		/// <summary>
		/// Click on a tip
		/// </summary>
		/// <param name="s"></param>
		public static void ClickTip(string s)
		{
			try
			{
				if (GazeSettings.Global.PredictiveURL.Length > 0)
				{ 
					// Reports the choice before the word is added, so the service sees the text as
					// it was when the tips were offered.
					PredictiveAPI.Select(TextWriter(), _tips, s);
				} 
				Writer.Add(new WriterSlot(s, SlotType.Word));
				Predictive.AddWord(s);
				_TipsRetrieved = false;
				_filter = "";
			}
			catch (Exception e)
			{
				log.Error("click tip", e);
			}
		}
		public static void ClearLast()
		{ 
			try
			{
				// The suggestions no longer follow a removed word.
				if (Writer.Count() > 0 && Writer.Last().Type == SlotType.Word) Predictive.RemoveLastWord();
				if (Writer.Count() > 0) Writer.RemoveAt(Writer.Count() - 1);
				_TipsRetrieved = false;
				_filter = "";
			}
			catch (Exception e)
			{
				log.Error("clear last", e);
			}
		}
		public static void ClearAll()
		{
			try
			{
				_filter = "";
				Writer.Clear();
				// The cached tips and the last words belong to the cleared text.
				_TipsRetrieved = false;
				Predictive.ResetWords();
			}
			catch (Exception e)
			{
				log.Error("clear all", e);
			}
		}
		public static string LastLine()
		{
			string s = "";
			try
			{
				s = TextWriter();
				string[] lines = TextWriter().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
				if (lines.Count() > 0) return lines[lines.Count() - 1];
			}
			catch (Exception e)
			{
				log.Error("last line", e);
			}
			return s;
		}
		/// <summary>
		/// Rebuilds the display text. It capitalises the first item and the one after ".", "?", "!"
		/// or a new line. StandardKey slots get no following space, so typed keys join; words,
		/// letters and punctuation do, except a new line. E.g. Word "hi", Letter ".", Word "ok"
		/// give "Hi. Ok".
		/// </summary>
		public static string TextWriter()
		{
			try
			{
				string s = "";
				string space = "";
				bool next = true;

				foreach (WriterSlot w in Writer)
				{
					if (EndSequence.Contains(w.Text))
					{
						s += w.Text;
						if (SequenceUppercase.Contains(w.Text)) next = true;
						if (w.Text != Environment.NewLine) space = " "; else space = "";
					}
					else if (w.Text == " ")
					{
						// A typed space takes the place of the space that follows the slot before it.
						s += w.Text;
						space = "";
					}
					else
					{
						if (next)
						{
							s += space+UppercaseFirst(w.Text);
							next = false;
						}
						else
							s += space+w.Text;

						if (w.Type == SlotType.StandardKey) space = ""; else space = " ";
					}
				}
				_phrase = s;
				return s;
			}
			catch (Exception e)
			{
				log.Error("text writer", e);
			}
			return "";
		}
		/// <summary>
		/// If the string is a separator character (".", "?", "!", ";", ":", Environment.NewLine)
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static bool isEndSentence(string s)
		{
 			try
			{
				return EndSequence.Contains(s);
			}
			catch (Exception e)
			{
				log.Error("isEndSentence", e);
			}
			return false;
		}
		public static string LastSentence()
		{
			try
			{
				string s = "";
				string space = "";
				bool next = true;

				foreach (WriterSlot w in Writer)
				{
					if (EndSequence.Contains(w.Text))
					{
						s += w.Text;
						// Each terminator empties the text, so only the part after the last one is
						// returned, capitalised as TextWriter does.
						s = "";
						if (SequenceUppercase.Contains(w.Text)) next = true;
					}
					else if (w.Text == " ")
					{
						s += w.Text;
						space = "";
					}
					else
					{
						if (next)
						{
							s += space + UppercaseFirst(w.Text);
							next = false;
						}
						else
							s += space + w.Text;

						if (w.Type == SlotType.StandardKey)
							space = "";
						else
							space = " ";
					}
				}
				return s;
			}
			catch (Exception e)
			{
				log.Error("last sentence", e);
			}
			return "";
		}
		/// <summary>
		/// transform first letter in uppercase
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static string UppercaseFirst(string s)
		{
			try
			{
				// Null or empty input returns "".
				if (string.IsNullOrEmpty(s)) return string.Empty;
				return char.ToUpper(s[0]) + s.Substring(1);
			}
			catch (Exception e)
			{
				log.Error("uppercase first", e);
			}
			return "";
        }
		#endregion
	}
}
