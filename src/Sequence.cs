/*
 * One learnt context: Pattern is the preceding words, SF the words seen after it with counts,
 * compared by Frequency for sorting.
 */
using System;
using System.Collections.Generic;


using log4net;

namespace GazeSpeaker
{
	internal class SequenceFrequency : IComparable<SequenceFrequency>
	{
		public string Word;
		public int Frequency;
		public SequenceFrequency(string word="", int frequency=1)
		{
			Word=word;
			Frequency=frequency;
		}
		public int CompareTo(SequenceFrequency f)
		{
			return Frequency.CompareTo(f.Frequency);
		}
	}
	internal class Sequence
	{
		public string Pattern="";
		public List<SequenceFrequency> SF=new List<SequenceFrequency>();
	}
}
