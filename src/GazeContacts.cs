/*
 * Keeps the contact list in one shared collection, loads it from and saves it to contacts.xml in
 * the contacts directory, and pages through it for a display of fixed size. Load rebuilds the list
 * and records the highest numeric Id so that Add can issue the next one. Paging rests on three
 * shared fields: GetContact(int) reads a cell relative to _start and moves _end to the cell read,
 * NextPage and PreviousPage move the window, and Reset zeroes it before a new walk through the
 * list.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.ObjectModel;
using System.Windows;
using System.Reflection;

using log4net;

namespace GazeSpeaker
{
    public static class GazeContacts
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); //!< For debugging.

        /// <summary>
        /// Load clears and refills this same instance rather than replacing it, so any holder of a
        /// reference sees the new contents.
        /// </summary>
        public static ObservableCollection<Contact> MyContacts = new ObservableCollection<Contact>(); //!< Array of contacts.

        /// <summary>
        /// Highest numeric Id seen by Load or issued by Add; after loading Ids 3 and 7 the next
        /// added contact gets "8".
        /// </summary>
        static int _idMax = 0;

        static int _start = 0; //!< Current page start.
        /// <summary>
        /// Index of the last contact returned by GetContact; NextPage continues from the index
        /// after it.
        /// </summary>
        static int _end = 0; //!< Current page end.
        /// <summary>
        /// Page length, used only by PreviousPage to step back.
        /// </summary>
        static int _size = 0; //!< size of a page.

        /// <summary>
        /// Load the contact list.
        /// </summary>
        /// <returns></returns>
        public static bool Load()
        {
            XmlTextReader reader = null;
            try
            {
                // Cleared before the file check, so a missing file leaves an empty list and a zero
                // counter while returning false.
                GazeContacts.MyContacts.Clear();
                _idMax = 0;
                if (File.Exists(GazeContacts.Filename()) == false) return false;
                XmlDocument xmldoc = new XmlDocument();

                reader = new XmlTextReader(GazeContacts.Filename());
                reader.DtdProcessing = DtdProcessing.Ignore;

                Contact contact = new Contact();

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.

                            // Only Contact elements create entries, wherever they sit in the file;
                            // other nodes are passed over.
                            if (reader.Name == "Contact")
                            {
                                contact = new Contact();
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "Id":
                                            contact.Id = reader.Value;
                                            int id = Utilities.IntParse(reader.Value);
                                            if (id > _idMax) _idMax = id;
                                            break;
                                        case "Name":
                                            contact.Name = reader.Value;
                                            break;
                                        case "Photo":
                                            contact.Photo = reader.Value;
                                            break;
                                        case "Email":
                                            contact.Email = reader.Value;
                                            break;
                                    }
                                }
                                // Added as soon as its attributes are read, so if reading fails
                                // part-way the contacts read so far stay in the list while Load
                                // returns false.
                                GazeContacts.MyContacts.Add(contact);
                            }
                            break;

                        case XmlNodeType.EndElement: //Display the end of the element.
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("load", e);
                return false;
            }
            finally
            {
                // Also runs on the early return for a missing file, where reader is still null.
                if (reader != null) reader.Close();
            }
            return true;
        }

        /// <summary>
        /// Save the contact list.
        /// </summary>
        public static void Save()
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // Overwrites the whole file with the list in its current order; errors are only
                // logged, never reported to the caller.
                using (XmlWriter writer = XmlWriter.Create(GazeContacts.Filename(), settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteComment("File generated by GazeSpeaker");
                    writer.WriteStartElement("Contacts");
                    foreach (Contact contact in GazeContacts.MyContacts)
                    {
                        writer.WriteStartElement("Contact");
                        writer.WriteAttributeString("Id", contact.Id);
                        writer.WriteAttributeString("Name", contact.Name);
                        writer.WriteAttributeString("Photo", contact.Photo);
                        writer.WriteAttributeString("Email", contact.Email);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e)
            {
                log.Error("save", e);
            }
        }

        static string Filename()
        {
            return Utilities.DirectoryContacts + "contacts.xml";
        }

        public static void Reset()
        {
            _start = 0;
            _end = 0;
            _size = 0;
        }

        public static bool IsPreviousPage()
        {
            if (_start > 0) return true;
            return false;
        }

        public static bool IsNextPage()
        {
            // True while contacts remain after the last one read; with 10 contacts and _end at 5,
            // indexes 6 to 9 are still to show.
            if (_end < MyContacts.Count - 1) return true;
            return false;
        }

        public static void SetSize(int size)
        {
            _size = size;
        }

        /// <summary>
        /// Moves _start back one page and sets _end to it, so GetContact calls refill the page.
        /// With _size 4, _start 5 becomes 1 and is then pulled to 0; _start 8 becomes 4. If SetSize
        /// was never called, _size is 0 and _start stays put.
        /// </summary>
        public static void PreviousPage()
        {
            try
            {
                if (_start > 0)
                {
                    _start = Math.Max(0, _start - _size);
                    if (_start == 1) _start = 0;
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
                if (_end < MyContacts.Count - 1)
                {
                    // The next page starts right after the last contact read, so its position
                    // follows how many cells were filled through GetContact, not _size.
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
        /// True when _start + rank falls outside the list; with 10 contacts and _start 8, rank 2
        /// gives index 10 and true.
        /// </summary>
        public static bool EndList(int rank)
        {
            try
            {
                if (MyContacts != null)
                {
                    int i = _start + rank;
                    if (i >= 0 && i < MyContacts.Count()) return false;
                }
            }
            catch (Exception e)
            {
                log.Error("EndList", e);
            }
            return true;
        }

        public static Contact GetContact(int rank)
        {
            try
            {
                if (MyContacts != null)
                {
                    int i = _start + rank;
                    if (i >= 0 && i < MyContacts.Count())
                    {
                        // Reading a cell records it as the last shown, which is what NextPage and
                        // IsNextPage go by.
                        _end = i;
                        return MyContacts[i];
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Get Contact int", e);
            }
            return null;
        }

        /// <summary>
        /// Find a contact by its Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Contact GetContact(string id)
        {
            try
            {
                if (MyContacts != null)
                {
                    foreach (Contact contact in MyContacts)
                        if (contact.Id == id) return contact;
                }
            }
            catch (Exception e)
            {
                log.Error("Get Contact string", e);
            }
            return null;
        }

        /// <summary>
        /// Check if a contact exist in the list.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool Exist(string email)
        {
            try
            {
                if (MyContacts != null)
                {
                    foreach (Contact contact in MyContacts)
                        if (contact.Email == email) return true;
                }
            }
            catch (Exception e)
            {
                log.Error("exist", e);
            }
            return false;
        }

        /// <summary>
        /// Add a contact to the list.
        /// </summary>
        /// <param name="contact"></param>
        public static void Add(Contact contact)
        {
            try
            {
                // The Id is assigned after the contact is in the collection, so the collection's
                // change notification for this add sees the contact's earlier Id.
                _idMax++;
                MyContacts.Add(contact);
                contact.Id = _idMax.ToString();
            }
            catch (Exception e)
            {
                log.Error("Add", e);
            }
        }
    }
}
