/*
 * Tests notes, contacts and POP3 mail as user Id 9, against files under the user folders, with
 * mail served by a one-session POP3 server on a loopback port. Poll writes the mail audit list,
 * points the user's POP settings at that server and runs Mail.TrackerMail once; the mail tests
 * then read what the poll saved and listed. Page fills explorer cells the way the board does, so
 * the paging of notes and contacts can be checked as strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace GazeSpeaker.Tests
{
    [Collection("GazeSpeaker")]
    public class NotesMailTests
    {
        public NotesMailTests()
        {
            // xUnit runs the constructor before each test, so every test starts as user 9; the
            // notes folder "9/" and the mail audit file "9-list.txt" both follow from that Id.
            GazeSettings.User = new UserSettings { Id = 9 };
        }

        static string NotesDir()
        {
            string dir = Utilities.DirectoryNotes + "9/";
            // Deleting and recreating the folder makes each notes test start with no notes.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void NotesLoadReadsDateFromFileNameAndFailsOnShortName()
        {
            string dir = NotesDir();
            // A note file's name holds its date as year-month-day and hours-minutes-seconds; the
            // name becomes the note's Id and the parsed value its Date.
            File.WriteAllText(dir + "2024-05-06 07-08-09.txt", "first");
            Assert.True(GazeNotes.Load());
            GazeNote n = Assert.Single(GazeNotes.MyNotes);
            Assert.Equal(("2024-05-06 07-08-09", new DateTime(2024, 5, 6, 7, 8, 9), "first"), (n.Id, n.Date, n.Text));

            // A name too short to hold that date makes the whole Load return false.
            File.WriteAllText(dir + "short.txt", "x");
            Assert.False(GazeNotes.Load());
        }

        [Fact]
        public void NotesLoadSeedsModelNoteIntoEmptyFolder()
        {
            // The model note is looked up relative to the current directory, so the test builds
            // DirectoryModelNotes under a temp folder and switches to it.
            string dir = NotesDir(), cwd = Directory.GetCurrentDirectory(), tmp = Path.Combine(Path.GetTempPath(), "gazespeaker-notesmodel");
            Directory.CreateDirectory(Path.Combine(tmp, Utilities.DirectoryModelNotes));
            File.WriteAllText(Path.Combine(tmp, Utilities.DirectoryModelNotes + GazeSettings.Global.DefaultLanguage + ".txt"), "model");
            try
            {
                Directory.SetCurrentDirectory(tmp);
                Assert.True(GazeNotes.Load());
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            // An empty notes folder gets the default language's model note, copied in as exactly
            // one note file.
            Assert.Equal("model", Assert.Single(GazeNotes.MyNotes).Text);
            Assert.Single(Directory.GetFiles(dir, "*.txt"));
        }

        [Fact]
        public void NoteNewSaveOpenDelete()
        {
            string dir = NotesDir();
            File.WriteAllText(dir + "2024-05-06 07-08-09.txt", "old");
            GazeNotes.Load();
            // Add appends a note with a generated Id and makes it current, which is why Save
            // writes to that note's file.
            GazeNotes.Add();
            string id = GazeNotes.MyNotes.Last().Id;
            GazeNotes.Save("Call mom");
            Assert.Equal("Call mom", File.ReadAllText(dir + id + ".txt"));   // no newline grows per save

            GazeNotes.SetNote("2024-05-06 07-08-09");
            // SetNote loads the note into the writer; the test expects the stored "old" to come
            // back with its first letter in capitals.
            Assert.Equal("Old", GridWriter.TextWriter());

            GazeNotes.SetNote(id);
            // Delete renames the file to .del instead of erasing it, and removes the note from
            // MyNotes.
            GazeNotes.Delete();
            Assert.False(File.Exists(dir + id + ".txt"));
            Assert.True(File.Exists(dir + id + ".del"));
            Assert.DoesNotContain(GazeNotes.MyNotes, x => x.Id == id);
        }

        /// <summary>
        /// Fills one page of count cells as CellControlNoteExplorer and CellControlContact do:
        /// "&lt;" previous arrow, "&gt;" next arrow, "_" empty slot, else the item.
        /// </summary>
        static string Page(int count, Action<int> setSize, Func<bool> isPrev, Func<bool> isNext, Func<int, bool> end, Func<int, string> get)
        {
            string s = "";
            for (int rank = 0; rank < count; rank++)
            {
                // The page size is set to count - 2 so that two slots stay free for the arrows.
                setSize(count - 2);
                // When a previous arrow takes slot 0, item ranks shift down by one: with 4 cells
                // on the second page, rank 1 reads item 0 of that page.
                int previous = isPrev() ? 1 : 0;
                // Slot 0 is "<" only when there is a previous page, and the last slot is ">" only
                // when there is a next page.
                s += rank == 0 && isPrev() ? "<" : rank == count - 1 && isNext() ? ">" : end(rank - previous) ? "_" : get(rank - previous);
            }
            return s;
        }

        [Theory]
        [InlineData("notes")]
        [InlineData("contacts")]
        public void ExplorerPagesForwardAndBack(string list)
        {
            // Seven items in four cells give the pages "abc" (no previous arrow, so three items),
            // then "de", then "fg" with an empty last slot.
            string items = "abcdefg";
            Func<string> page;
            Action next, previous;
            if (list == "notes")
            {
                GazeNotes.MyNotes.Clear();
                foreach (char c in items) GazeNotes.MyNotes.Add(new GazeNote { Id = c.ToString(), Text = c.ToString() });
                // Reset goes back to the first page after the list has been refilled.
                GazeNotes.Reset();
                page = () => Page(4, GazeNotes.SetSize, GazeNotes.IsPreviousPage, GazeNotes.IsNextPage, GazeNotes.EndList, r => GazeNotes.GetNote(r).Text);
                next = GazeNotes.NextPage;
                previous = GazeNotes.PreviousPage;
            }
            else
            {
                GazeContacts.MyContacts.Clear();
                foreach (char c in items) GazeContacts.MyContacts.Add(new Contact { Id = c.ToString(), Name = c.ToString() });
                GazeContacts.Reset();
                page = () => Page(4, GazeContacts.SetSize, GazeContacts.IsPreviousPage, GazeContacts.IsNextPage, GazeContacts.EndList, r => GazeContacts.GetContact(r).Name);
                next = GazeContacts.NextPage;
                previous = GazeContacts.PreviousPage;
            }
            Assert.Equal("abc>", page());
            next();
            Assert.Equal("<de>", page());
            next();
            Assert.Equal("<fg_", page());
            previous();
            Assert.Equal("<de>", page());
            previous();
            Assert.Equal("abc>", page());
        }

        [Fact]
        public void ContactsLoadAddSaveFindAndKeepEmail()
        {
            Directory.CreateDirectory(Utilities.DirectoryContacts);
            string file = Utilities.DirectoryContacts + "contacts.xml";
            File.Delete(file);
            // With no file, Load returns false and leaves the list empty.
            Assert.False(GazeContacts.Load());
            Assert.Empty(GazeContacts.MyContacts);

            // The second contact has no Photo attribute, so Load must accept a missing attribute.
            File.WriteAllText(file, "<Contacts><Contact Id=\"7\" Name=\"Al\" Email=\"al@x.org\" Photo=\"\"/><Contact Id=\"3\" Name=\"Bo\" Email=\"bo@x.org\"/></Contacts>");
            Assert.True(GazeContacts.Load());
            Contact c = new Contact { Id = "1", Name = "Cy", Email = "cy@x.org", Photo = "" };
            GazeContacts.Add(c);
            // Add ignores the Id it is given and assigns one more than the highest existing Id: 7
            // and 3 give 8.
            Assert.Equal("8", c.Id);
            GazeContacts.Save();

            Assert.True(GazeContacts.Load());
            // Saving and reloading keep insertion order, not Id order.
            Assert.Equal(new[] { "7 Al al@x.org", "3 Bo bo@x.org", "8 Cy cy@x.org" }, GazeContacts.MyContacts.Select(x => x.Id + " " + x.Name + " " + x.Email));
            Assert.Equal("Bo", GazeContacts.GetContact("3").Name);
            Assert.Null(GazeContacts.GetContact("5"));
            Assert.True(GazeContacts.Exist("cy@x.org"));
            // Exist compares addresses case by case, so a different case does not match.
            Assert.False(GazeContacts.Exist("CY@x.org"));
        }

        /// <summary>
        /// The first mail is multipart/alternative with a plain and an html part and a Cc line; the
        /// second is plain text with no MIME headers and an earlier date.
        /// </summary>
        const string Alice = "From: Alice <alice@x.org>\r\nTo: me@x.org\r\nCc: Carol <carol@x.org>\r\nSubject: Hi\r\nDate: Tue, 3 Mar 2026 10:05:00 +0000\r\nMIME-Version: 1.0\r\n"
            + "Content-Type: multipart/alternative; boundary=\"b\"\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nHello there\r\n--b\r\nContent-Type: text/html\r\n\r\n<p>Hello</p>\r\n--b--";
        const string Bob = "From: Bob <bob@x.org>\r\nTo: me@x.org\r\nSubject: Old\r\nDate: Mon, 2 Mar 2026 09:00:00 +0000\r\n\r\nOld body";

        static string Key(DateTime d)
        {
            // Builds the date field of the audit list: the long date, then the hour and minute
            // without zero padding.
            return d.ToLongDateString() + " " + d.Hour + ":" + d.Minute;
        }

        /// <summary>
        /// A POP3 server on 127.0.0.1 for one session, serving msgs as numbers 1.. (newest last).
        /// </summary>
        static int Pop3(params string[] msgs)
        {
            // Port 0 lets the system pick a free port; the listener stops after accepting one
            // client, so each call serves a single session.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using var client = listener.AcceptTcpClient();
                listener.Stop();
                var r = new StreamReader(client.GetStream());
                var w = new StreamWriter(client.GetStream()) { AutoFlush = true };
                w.Write("+OK\r\n");
                // Commands are answered until QUIT or end of stream. CAPA lists only USER, STAT
                // gives the message count, RETR n returns msgs[n-1] ended by a lone dot, and USER
                // and PASS always succeed; anything else gets -ERR.
                for (string line; (line = r.ReadLine()) != null && line != "QUIT";)
                {
                    string[] a = line.Split(' ');
                    w.Write(a[0] == "CAPA" ? "+OK\r\nUSER\r\n.\r\n" : a[0] == "STAT" ? "+OK " + msgs.Length + " 1\r\n"
                        : a[0] == "RETR" ? "+OK\r\n" + msgs[int.Parse(a[1]) - 1] + "\r\n.\r\n" : a[0] == "USER" || a[0] == "PASS" ? "+OK\r\n" : "-ERR\r\n");
                }
            }) { IsBackground = true }.Start();
            // The port is read right after Start, so the caller can connect before the thread has
            // accepted.
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Both mails are already in the audit list, so no new-mail speech (System.Speech does not
        /// load on .NET 10) ends the poll.
        /// </summary>
        static string Poll()
        {
            Directory.CreateDirectory(Utilities.DirectoryEmails);
            string audit = Utilities.DirectoryEmails + "9-list.txt";
            // Each audit row holds the sender, the date key and a read flag; the third row matches
            // no mail on the server, and the later check on the file expects it to be dropped.
            File.WriteAllLines(audit, new[] { "Alice\t" + Key(new DateTime(2026, 3, 3, 10, 5, 0)) + "\tFalse", "Bob\t" + Key(new DateTime(2026, 3, 2, 9, 0, 0)) + "\tFalse", "Gone\tx\tFalse" });
            GazeSettings.User.MailServerPop = "127.0.0.1";
            // The server numbers the older mail 1 and the newer mail 2.
            GazeSettings.User.MailPort = Pop3(Bob, Alice);
            GazeSettings.User.MailUsername = "u";
            GazeSettings.User.MailPassword = "p";
            // Null sender and event arguments, as for a timer event; the tests read the poll's
            // results right after the call returns.
            Mail.TrackerMail(null, null);
            return audit;
        }

        [Fact]
        public void MailPollSavesReadsPagesAndKeepsAuditList()
        {
            string audit = Poll();
            string dir = Utilities.DirectoryEmails + "9/";
            // Saved files are numbered by list position, newest first: the multipart mail gets
            // both a .txt and a .html, the plain mail only a .txt.
            Assert.Equal(new[] { "1.html", "1.txt", "2.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal("Hello there", File.ReadAllText(dir + "1.txt").Trim());
            // Both mails count as unread from their audit flags, and neither counts as new because
            // both were already listed.
            Assert.Equal((2, 0), (Mail.CountUnread(), Mail.NewMailCount()));

            Assert.Equal(("Alice", "Hi", true), (Mail.GetCurrentFrom(), Mail.GetCurrentSubject(), Mail.IsHtml()));
            Assert.Equal("Hello there", Mail.ReadMailSelect().Trim());
            // Reading the current mail marks it read, both in the count and in the audit file,
            // which is rewritten without the stale row.
            Assert.Equal(1, Mail.CountUnread());
            Assert.Equal(new[] { "Alice\t" + Key(new DateTime(2026, 3, 3, 10, 5, 0)) + "\tTrue", "Bob\t" + Key(new DateTime(2026, 3, 2, 9, 0, 0)) + "\tFalse" }, File.ReadAllLines(audit));

            Mail.MailNext();
            Assert.Equal(("Bob", false, "Old body"), (Mail.GetCurrentFrom(), Mail.IsHtml(), Mail.ReadMailSelect().Trim()));
            // MailNext at the last mail stays there without wrapping; MailPrec steps back, and
            // MailLast and MailReset jump to either end.
            Mail.MailNext();
            Assert.Equal("Bob", Mail.GetCurrentFrom());
            Mail.MailPrec();
            Assert.Equal("Alice", Mail.GetCurrentFrom());
            Mail.MailLast();
            Assert.Equal("Bob", Mail.GetCurrentFrom());
            Mail.MailReset();
            Assert.Equal("Alice", Mail.GetCurrentFrom());

            // More mail on the server than the user reads: the newest is listed.
            GazeSettings.User.MailReadMax = 1;
            // With MailReadMax at 1 only one mail is listed, and it is the newest on the server,
            // so MailLast still shows the multipart mail.
            Poll();
            Mail.MailLast();
            Assert.Equal("Alice", Mail.GetCurrentFrom());
        }

        [Fact]
        public void MailReplyForwardNewAndSenderAsContact()
        {
            Poll();
            // Reply-all adds "Re: ", makes the sender a To recipient and each Cc address a non-To
            // one, and quotes the headers and the plain body in Body2.
            Mail.SetReplyAll();
            Assert.Equal("Re: Hi", Mail.SendContext.Subject);
            Assert.Equal(new[] { "alice@x.org True", "carol@x.org False" }, Mail.SendContext.Contacts.Select(c => c.Email + " " + c.IsTo));
            Assert.Contains("Alice (alice@x.org)", Mail.SendContext.Body2);
            Assert.Contains("Carol (carol@x.org); ", Mail.SendContext.Body2);
            Assert.EndsWith("Hello there", Mail.SendContext.Body2.Trim());

            // Forwarding adds "Tr: " and starts with no recipients.
            Mail.SetTransfer();
            Assert.Equal("Tr: Hi", Mail.SendContext.Subject);
            Assert.Empty(Mail.SendContext.Contacts);

            GazeContacts.MyContacts.Clear();
            Mail.AddContact();
            // Adding the same sender twice leaves one contact, so AddContact does not add an
            // address that is already a contact.
            Mail.AddContact();
            Contact alice = Assert.Single(GazeContacts.MyContacts);
            Assert.Equal(("Alice", "alice@x.org"), (alice.Name, alice.Email));

            GazeSettings.User.MailSubject = "From GazeSpeaker";
            // A new mail takes the user's default subject; AddTo finds the contact by its Id,
            // while AddCC with an unknown Id adds nothing.
            Mail.SetNew();
            Mail.AddTo(alice.Id);
            Mail.AddCC("none");
            Assert.Equal("From GazeSpeaker", Mail.SendContext.Subject);
            Assert.Equal(new[] { "alice@x.org True" }, Mail.SendContext.Contacts.Select(c => c.Email + " " + c.IsTo));
        }
    }
}
