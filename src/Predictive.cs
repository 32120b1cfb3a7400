/*
 * Learns which words follow which to suggest the next word. Three tables hold counted follow-up
 * words: Sequence0 under the empty pattern for every word, Sequence1 under the previous word,
 * Sequence2 under the two previous words joined by a space. Words keeps the last two words added;
 * AddWord updates the tables from it before pushing the new word, and FindWords(max) reads from
 * the most specific table to the least. Load reads per-user, per-language files or seeds the
 * tables from a bootstrap text, and Save writes them back after changes. In replay mode, learning,
 * context resets and saving are skipped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using System.Linq;

using System.Text;

namespace GazeSpeaker
{
    public static class Predictive
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by AddWord and cleared by Load; Save writes only when it is set.
        /// </summary>
        private static bool _isUpdated = false;
        /// <summary>
        /// Set when a file exists but cannot be read, and cleared at the start of the next load.
        /// </summary>
        private static bool _readFailed = false;
        private static List<Sequence> Sequence0 = new List<Sequence>();
        private static List<Sequence> Sequence1 = new List<Sequence>();
        private static List<Sequence> Sequence2 = new List<Sequence>();
        /// <summary>
        /// At most two words; First is the older one and Last the newer.
        /// </summary>
        private static Queue<string> Words = new Queue<string>();

        /// <summary>
        /// User id and language of the tables in memory; Load returns early when they have not
        /// changed, so only a switch of user or language reloads.
        /// </summary>
        private static string _lastLoaded = "";

        public static void Load()
        {
            string currentLoaded = GazeSettings.User.Id.ToString() + GazeLanguages.CurrentLanguage();
            if (_lastLoaded == currentLoaded)
                return;

            ResetWords();
            _readFailed = false;
            Sequence0.Clear();
            Sequence1.Clear();
            Sequence2.Clear();

            // The one- and two-word context files are read only when LS0 exists. Otherwise all
            // three tables are rebuilt from the bootstrap text. When a file exists but cannot be
            // read, Save writes nothing until the next load, so the user's tables are kept.
            bool ret = Load(ref Sequence0, "LS0.csv");
            if (ret)
            {
                Load(ref Sequence1, "LS1.csv");
                Load(ref Sequence2, "LS2.csv");
            }
            else 
                Init();

            // Cleared after Init, whose AddWord calls set it, so bootstrap tables are saved only
            // once the user adds a word.
            _isUpdated = false;
            _lastLoaded = currentLoaded;
        }

        public static void Save()
        {
            if (GazeReplay.IsReplayMode())
                return;

            if (!_isUpdated || _readFailed)
                return;

            Save(Sequence0, "LS0.csv");
            Save(Sequence1, "LS1.csv");
            Save(Sequence2, "LS2.csv");            
        }

        public static List<string> FindWords(int max)
        {
            List<string> ret = new List<string>();

            if (Words.Count > 1)
                FindWords(Words.First() + " " + Words.Last(), ref ret, Sequence2, max);

            if (Words.Count > 0 && ret.Count < max)
                FindWords(Words.Last(), ref ret, Sequence1, max);

            if (ret.Count < max)
                FindWords("", ref ret, Sequence0, max);

            return ret;
        }

        static void FindWords(string pattern, ref List<string> words, List<Sequence> sequences, int max)
        {
            foreach (var sequence in sequences)
            {
                // AddSequence keeps each SF list sorted by count, highest first, after every
                // increase, so earlier entries are more frequent.
                if (sequence.Pattern == pattern)
                {
                    foreach (var entry in sequence.SF)
                    {
                        if (!words.Contains(entry.Word))
                            words.Add(entry.Word);

                        // Words already in the list before the call count toward max.
                        if (words.Count >= max)
                            return;
                    }
                }
            }
        }

        public static List<string> FindWords(string pattern, int max)
        {
            List<string> ret = new List<string>();

            int lg = pattern.Length;

            // Only the first Sequence0 entry is read; AddSequence keeps every empty-pattern count
            // in one entry, so this is the whole vocabulary.
            if (Sequence0.Count > 0)
            {
                foreach (var entry in Sequence0[0].SF)
                {
                    if (!ret.Contains(entry.Word))
                    {
                        if (lg == 0)
                            ret.Add(entry.Word);
                        else 
                        {
                            if (entry.Word.Length >= lg)
                            {
                                // Case-insensitive prefix match, so "ap" matches "Apple".
                                if (entry.Word.Substring(0, lg).ToLower() == pattern.ToLower())
                                    ret.Add(entry.Word);
                            }
                        }

                        if (ret.Count >= max)
                            return ret;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Includes the comma; a separator word breaks the context instead of being learnt.
        /// </summary>
        static List<string> _separators = new List<string> { ".", "?", ";", ",", ":", "!" };

        public static void AddWord(string word)
        {
            if (GazeReplay.IsReplayMode())
                return;

            if (_separators.Contains(word))
                ResetWords();
            else
            {
                _isUpdated = true;

                // Every table is updated from the context before the new word joins it.
                AddSequence("", word, Sequence0);

                if (Words.Count > 0)
                    AddSequence(Words.Last(), word, Sequence1);

                if (Words.Count > 1)
                    AddSequence(Words.First() + " " + Words.Last(), word, Sequence2);

                Words.Enqueue(word);

                // Drops the oldest words so only the last two remain.
                while (Words.Count > 2)
                    Words.Dequeue();
            }
        }

        public static void ResetWords()
        {
            if (GazeReplay.IsReplayMode())
                return;

            Words.Clear();
        }

        /// <summary>
        /// Example: a queue of "I", "want" becomes "I"; an empty queue stays empty.
        /// </summary>
        public static void RemoveLastWord()
        {
            // Keeps the older word only, as if the newer one had not been chosen.
            Words = new Queue<string>(Words.Take(Words.Count - 1));
        }

        static void AddSequence(string pattern, string word, List<Sequence> sequences)
        {
            if (GazeReplay.IsReplayMode())
                return;

            // Empty words, such as those from two spaces in a row, add no counts.
            if (word.Length == 0)
                return;

            foreach (var sequence in sequences)
            {
                if (sequence.Pattern == pattern)
                {
                    foreach (var entry in sequence.SF)
                    {
                        if (entry.Word == word)
                        {
                            // Sort orders by ascending count and Reverse flips it, keeping the
                            // most frequent word first.
                            entry.Frequency++;
                            sequence.SF.Sort();
                            sequence.SF.Reverse();
                            return;
                        }
                    }

                    // A new word for an existing pattern is appended with a count of 1.
                    AddFrequency(sequence, word);
                    return;
                }
            }

            var newSequence = new Sequence();
            newSequence.Pattern = pattern;
            AddFrequency(newSequence, word);
            sequences.Add(newSequence);
        }

        static void AddFrequency(Sequence sequence, string word)
        {
            sequence.SF.Add(new SequenceFrequency(word, 1));
        }

        static void Init()
        {
            try
            {
                // The path is relative to the working directory.
                string fileName = "languages/bootstrap/" + GazeLanguages.CurrentLanguage() + ".txt";

                if (!File.Exists(fileName))
                    return;

                string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
                foreach (string line in lines)
                {
                    string[] words = line.Split((' '));
                    foreach (string word in words)
                        AddWord(word);

                    // Each bootstrap line is its own context, so no sequence is learnt across a
                    // line break.
                    ResetWords();
                }
            }
            catch (Exception e)
            {
                log.Error("init: ", e);
            }
        }

        static bool Load(ref List<Sequence> sequences, string filename)
        {
            try
            {
                if (!File.Exists(FileName(filename)))
                    return false;

                string[] lines = File.ReadAllLines(FileName(filename), Encoding.UTF8);
                foreach (string line in lines)
                {
                    if (line.Length > 1)
                    {
                        var sequence = new Sequence();
                        string[] fields = line.Split((';'));

                        // Lines without a ';' are skipped.
                        if (fields.Length > 1)
                        {
                            sequence.Pattern = fields[0];
                            int N = fields.Length / 2;

                            for (int i = 0; i < N; i++)
                            {
                                if (fields.Length > (i * 2) + 2)
                                {
                                    var entry = new SequenceFrequency("",1);
                                    entry.Word = fields[(i * 2) + 1];
                                    entry.Frequency = Utilities.IntParse(fields[(i * 2) + 2]);
                                    if (entry.Word.Length > 0)
                                        sequence.SF.Add(entry);
                                }
                            }

                            sequences.Add(sequence);
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.Error("load:" + filename, e);
                // Blocks Save until the next load, so an unreadable file is not overwritten.
                _readFailed = true;
                return false;
            }
        }

        static void Save(List<Sequence> sequences, string filename)
        {
            try
            {
                // Overwrites the file, writing each pattern and its pairs in the same format Load
                // reads.
                using (StreamWriter file = new StreamWriter(FileName(filename), false, Encoding.UTF8))
                {
                    foreach (var sequence in sequences)
                    {
                        file.Write(sequence.Pattern + ";");
                        foreach (var entry in sequence.SF)
                            file.Write(entry.Word + ";" + entry.Frequency.ToString() + ";");

                        file.WriteLine();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("save:" + filename, e);
            }
        }

        static string FileName(string filename)
        {
            // Built from the user data folder, the user id padded to four digits (3 gives 0003),
            // the language and the table's file name.
            return Utilities.DirectoryUserData + GazeSettings.User.Id.ToString("0000") + "-" + GazeLanguages.CurrentLanguage() + "-" + filename;
        }
    }
}
