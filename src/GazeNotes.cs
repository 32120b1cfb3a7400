/*
 * Keeps the current user's notes in an observable collection read from text files in a per-user
 * folder, along with a paging window (_start, _end, _size) and the id of the current note. Load
 * runs first: it sets the folder, reads every file and derives each note's date from its file
 * name. If no notes exist, it creates one from a per-language model text. SetNote or Add choose
 * the current note, which Save and Delete then reach through GetNote(). Paging callers fetch items
 * with GetNote(rank). Each successful fetch moves _end, which NextPage uses to find where the
 * following page starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Reflection;

namespace GazeSpeaker
{
    public static class GazeNotes
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raises change notifications on Add, Remove and Clear.
        /// </summary>
        public static ObservableCollection<GazeNote> MyNotes = new ObservableCollection<GazeNote>();

        private static int _idMax = 0;
        private static string _id = "";

        private static string DirectoryNotesUser = "";

        /// <summary>
        /// _start is the index of the first note on the current page. _end is the highest index
        /// returned by GetNote(rank) since the last page change. _size, set by SetSize, is used
        /// only when paging back.
        /// </summary>
        private static int _start = 0;
        private static int _end = 0;
        private static int _size = 0;

        static public bool Load()
        {
            try
            {
                MyNotes.Clear();
                _idMax = 0;

                if (!Directory.Exists(Utilities.DirectoryNotes))
                    Directory.CreateDirectory(Utilities.DirectoryNotes);

                // The user's id is appended directly, so this is a subfolder only if
                // DirectoryNotes ends with a separator.
                DirectoryNotesUser = Utilities.DirectoryNotes + GazeSettings.User.Id.ToString() + "/";
                if (!Directory.Exists(DirectoryNotesUser))
                    Directory.CreateDirectory(DirectoryNotesUser);

                var Files = Directory.GetFiles(DirectoryNotesUser, "*.txt");
                foreach (var file in Files)
                {
                    GazeNote note = new GazeNote();
                    note.Text = File.ReadAllText(file);

                    note.Id = Path.GetFileName(file);
                    // Drops the four-character ".txt" extension; the rest is the note's id.
                    note.Id = note.Id.Substring(0, note.Id.Length - 4);
                    // Reads fixed positions of the id: year 0-3, month 5-6, day 8-9, hour 11-12,
                    // minute 14-15, second 17-18. A shorter name throws, and because the loop
                    // shares one try, Load returns false keeping only the notes read so far.
                    note.Date = new DateTime(Utilities.IntParse( note.Id.Substring(0, 4)), Utilities.IntParse(note.Id.Substring(5, 2)), Utilities.IntParse(note.Id.Substring(8, 2)), Utilities.IntParse(note.Id.Substring(11, 2)), Utilities.IntParse(note.Id.Substring(14, 2)), Utilities.IntParse(note.Id.Substring(17, 2)));

                    MyNotes.Add(note);
                }

                // With no notes on disk, seeds one from the model file named after DefaultLanguage
                // and saves it, so the next Load finds a file.
                if (MyNotes.Count < 1)
                {
                    GazeNote note = new GazeNote();
                    note.Initialize();
                    note.Text = File.ReadAllText(Utilities.DirectoryModelNotes + GazeSettings.Global.DefaultLanguage + ".txt");
                    MyNotes.Add(note);
                    note.Save(".txt");
                }
            }
            catch (Exception e)
            {
                log.Error("load", e);
                return false;
            }

            return true;
        }

        public static void Reset()
        {
            _start = 0;
            _end = 0;
            _size = 0;
        }

        public static bool IsPreviousPage()
        {
            return (_start > 0);
        }

        public static bool IsNextPage()
        {
            // True while notes remain beyond the last one fetched.
            return (_end < MyNotes.Count-1);
        }

        public static void SetSize(int size)
        {
            _size = size;
        }

        public static void SetNote(string id)
        {
            try
            {
                _id = id;
                GridWriter.Reset(GetNote().Text);
            }
            catch(Exception e)
            {
                log.Error("SetNote", e);
            }
        }

        public static void PreviousPage()
        {
            try
            {
                if (_start > 0)
                {
                    // Steps back one page size, clamped at 0, and also snaps a result of 1 to 0:
                    // _start 5 with _size 4 gives 1, then 0. _end is reset so that GetNote calls
                    // rebuild it.
                    _start = Math.Max(0, _start - _size);
                    if (_start == 1)
                        _start = 0;
                    _end = _start;
                }
            }
            catch (Exception e)
            {
                log.Error("PreviousPage", e);
            }
        }

        public static void NextPage()
        {
            try
            {
                if (_end < MyNotes.Count-1)
                {
                    // The next page begins just after the last note fetched: reading ranks 0-3
                    // from _start 0 leaves _end at 3, so _start becomes 4.
                    _start = _end + 1;
                    _end = _start;
                }
            }
            catch (Exception e)
            {
                log.Error("NextPage", e);
            }
        }

        /// <summary>
        /// True when _start + rank falls outside the list. Unlike GetNote(rank), it leaves _end
        /// unchanged.
        /// </summary>
        public static bool EndList(int rank)
        {
            try
            {
                if (MyNotes != null)
                {
                    int i = _start + rank;
                    if (i >= 0 && i < MyNotes.Count())
                        return false;
                }
            }
            catch (Exception e)
            {
                log.Error("EndList",e);
            }

            return true;
        }

        /// <summary>
        /// Returns the note at _start + rank or null. As a side effect it records that index in
        /// _end for NextPage.
        /// </summary>
        public static GazeNote GetNote(int rank)
        {
            try
            {
                if (MyNotes != null)
                {
                    int i = _start + rank;
                    if (i >= 0 && i < MyNotes.Count())
                    {
                        _end = i;
                        return MyNotes[i];
                    }
                }
            }
            catch(Exception e)
            {
                log.Error("Get Note int", e);
            }

            return null;
        }

        /// <summary>
        /// Linear search by id; returns null when no note matches.
        /// </summary>
        public static GazeNote GetNote(string id)
        {
            try
            {
                if (MyNotes != null)
                {
                    foreach (var note in MyNotes)
                    {
                        if (note.Id == id)
                            return note;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Get Note string", e);
            }

            return null;
        }

        public static GazeNote GetNote()
        {
            return GetNote(_id);
        }

        /// <summary>
        /// The new initialized note becomes current. Add itself writes nothing to disk.
        /// </summary>
        public static void Add()
        {
            try
            {
                GazeNote note = new GazeNote();
                note.Initialize();
                MyNotes.Add(note);
                _id = note.Id;
            }
            catch (Exception e)
            {
                log.Error("Add", e);
            }
        }

        /// <summary>
        /// Sets the current note's text and writes it with the ".txt" extension. With no current
        /// note, the null access is caught and logged.
        /// </summary>
        public static void Save(string text)
        {
            try
            {
                GazeNote note = GetNote();
                note.Text = text;
                note.Save(".txt");
            }
            catch (Exception e)
            {
                log.Error("Save", e);
            }
        }

        /// <summary>
        /// Removes the note from the collection before deleting its file, so a failing note.Delete
        /// still leaves it gone from memory.
        /// </summary>
        public static void Delete()
        {
            try
            {
                GazeNote note = GetNote();
                MyNotes.Remove(note);
                note.Delete();
            }
            catch (Exception e)
            {
                log.Error("Delete", e);
            }
        }
    }
}
