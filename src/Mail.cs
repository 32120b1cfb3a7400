/*
 * Polls a POP3 mailbox on its own background thread and keeps the newest messages in memory,
 * saving each message's text and HTML parts as numbered files in a per-user folder. A per-user
 * tab-separated list records which messages have been read: it is loaded before each poll, matched
 * against the fetched messages and rewritten when state changes. A selection index walks the
 * fetched list, and its getters feed the reading screens, the read marks and the reply and forward
 * builders. The builders fill SendContext, and SendMail turns it into an SMTP message sent on a
 * separate thread. The POP3 client doubles as a lock, so a poll and a connection check never run
 * at once.
 */
using static GazeSpeaker.Localization;
using GazeSpeaker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using log4net;
using System.IO;

namespace GazeSpeaker
{
    public static class Mail
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds only static fields, so it is one shared draft rather than a value to copy. SetNew,
        /// SetReply, SetReplyAll, SetTransfer, AddTo and AddCC fill it, and SendMail reads it.
        /// </summary>
        public struct SendContext
        {
            /// <summary>
            /// IsTo true sends to the contact as To, false as CC.
            /// </summary>
            public static List<MailContact> Contacts = new List<MailContact>();
            public static string Subject = "";
            public static string Body1 = "";
            /// <summary>
            /// Quoted block of the message being answered or forwarded; SendMail appends it after
            /// Body1.
            /// </summary>
            public static string Body2 = "";
        }

        /// <summary>
        /// Read state keyed by sender display name and formatted date. ReadAuditTrail loads entries
        /// with Valid false, CheckAuditTrail sets Valid on those still on the server or adds new
        /// ones, and SaveAuditTrail writes only valid entries, so mails no longer fetched drop out
        /// on the next save.
        /// </summary>
        private static List<MailAuditTrail> Audit = new List<MailAuditTrail>();

        /// <summary>
        /// Also the lock object that TrackerMail and CheckEmail take with Monitor.
        /// </summary>
        private static OpenPop.Pop3.Pop3Client client = new OpenPop.Pop3.Pop3Client();

        /// <summary>
        /// Index 0 is the newest message; index k has its parts saved as files numbered k + 1.
        /// </summary>
        private static List<MailMessage> MailList = new List<MailMessage>();

        private static System.Threading.Thread MailThread;

        /// <summary>
        /// Index into MailList. Every getter checks it against the list bounds, since it can be -1
        /// or stale.
        /// </summary>
        private static int SelectId = 0;
        /// <summary>
        /// Set true as a poll begins and false if the poll throws; the navigation methods do
        /// nothing and ReadMailSelect reports a server error while it is false.
        /// </summary>
        private static bool MailSuccess = false;

        public static string MailTo = "";

        /// <summary>
        /// Set by each poll; GetHtml builds file paths from it.
        /// </summary>
        private static string DirectoryEmailsUser = "";

        /// <summary>
        /// Mails first seen in the current poll; reset each poll and used to decide whether to
        /// announce and save.
        /// </summary>
        private static int _newMails = 0;
        /// <summary>
        /// Mails first seen since the last ReadMailSelect; it accumulates across polls and
        /// NewMailCount returns it.
        /// </summary>
        private static int _newMailsRead = 0;

        /// <summary>
        /// Opens the quoted block in SetMailBody2.
        /// </summary>
        public const string Separator = "──────────────────────────────";

        public static void Load()
        {
            try
            {
                // Returns only when both are empty; with either one set the thread starts, and a
                // failed connection is logged by TrackerMail.
                if (GazeSettings.User.MailServerPop.Length == 0 
                  && GazeSettings.User.MailUsername.Length == 0)
                    return;

                // The earlier thread still runs its timer, so it is stopped before a new one starts.
                if (MailThread != null)
                    MailThread.Abort();

                MailThread = new System.Threading.Thread(ReadMailThread);
                // The thread lives on to run its timer, so it must not keep the program open.
                MailThread.IsBackground = true;
                MailThread.Start();
            }
            catch (Exception ex) { log.Error("load", ex); }
        }
        
        /// <summary>
        /// The interval is in minutes (TimeSpan days, hours, minutes, ...): MailFrequency 15 polls
        /// every 15 minutes. The direct TrackerMail call makes the first poll happen now rather
        /// than after one interval. The timer is made here so it belongs to this thread, whose
        /// dispatcher Dispatcher.Run then keeps running: the polls stay off the interface thread.
        /// </summary>
        public static void ReadMailThread(object o)
        {
            try
            {
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, GazeSettings.User.MailFrequency, 0, 0);
                timer.Tick += new EventHandler(TrackerMail);
                timer.Start();
                TrackerMail(null, null);
                Dispatcher.Run();
            }
            catch (Exception e) { log.Error("Read Mail Thread", e); }
        }

        /// <summary>
        /// Made by ReadMailThread on MailThread, so Tick runs there.
        /// </summary>
        private static DispatcherTimer timer;

        /// <summary>
        /// One poll, run by the timer on MailThread. It clears the user's folder and the list,
        /// reloads the read list, reconnects, fetches up to MailReadMax messages newest first and
        /// records each against the read list.
        /// </summary>
        public static void TrackerMail(object sender, EventArgs e)
        {
            // The client and the list are shared with CheckEmail, so a connection test waits
            // for the poll to end.
            System.Threading.Monitor.Enter(client);
            try
            {
                // Creates the shared root first so the per-user folder can be made inside it.
                System.IO.Directory.CreateDirectory(Utilities.DirectoryEmails);
                
                DirectoryEmailsUser = Utilities.DirectoryEmails + GazeSettings.User.Id.ToString() + "/";
                // Deletes the files of the previous poll so only this poll's numbered files are
                // left.
                if (Directory.Exists(DirectoryEmailsUser))
                {
                    foreach (string f in Directory.GetFiles(DirectoryEmailsUser))
                    {
                        File.Delete(f);
                    }
                }
                else
                    System.IO.Directory.CreateDirectory(DirectoryEmailsUser);

                MailList.Clear();
                _newMails = 0;

                // Must run before the fetch loop, because CheckAuditTrail matches each message
                // against the loaded entries.
                ReadAuditTrail();

                // Drops any open session, for example one left by CheckEmail; errors from the
                // disconnect are ignored.
                if (client.Connected)
                {
                    try { client.Disconnect(); }
                    catch { }
                }

                MailSuccess = true;
                // The selection restarts at the newest message after each poll.
                SelectId = 0;
                client.Connect(GazeSettings.User.MailServerPop, GazeSettings.User.MailPort, GazeSettings.User.MailSSL);
                client.Authenticate(GazeSettings.User.MailUsername, Utilities.Decrypt(GazeSettings.User.MailPassword));
                // Caps how many messages are fetched. POP3 numbers messages from 1, newest last.
                int count = client.GetMessageCount();
                int limit = Math.Min(GazeSettings.User.MailReadMax, count);
                for (var i = 1; i <= limit; i++)
                {
                    // Walks the message numbers downward from the newest: with count = 5 and limit = 3,
                    // i = 1, 2, 3 fetches ids 5, 4, 3. The files use i, so MailList index k maps to
                    // file k + 1.
                    int id = count - i + 1;
                    OpenPop.Mime.Message message;
                    MailMessage mail = new MailMessage();
                        message = client.GetMessage(id);
                        mail.Header = message.Headers;
                        mail.From = message.Headers.From;
                        mail.Subject = message.Headers.Subject;
                        mail.DateSent = message.Headers.DateSent;

                        OpenPop.Mime.MessagePart plainTextPart = message.FindFirstPlainTextVersion();
				        // Without a plain-text part, PlainText stays unset and ReadMailSelect
				        // returns an empty string through its catch.
				        if (plainTextPart != null)
				        {
                            plainTextPart.Save(new FileInfo(DirectoryEmailsUser + i.ToString() + ".txt"));
                                mail.PlainText = plainTextPart;
				        }

                        OpenPop.Mime.MessagePart htmlTextPart = message.FindFirstHtmlVersion();
                        // The HTML part is kept only as a file, and GetHtml finds it again by the
                        // same number.
                        if (htmlTextPart != null)
                        {
                            htmlTextPart.Save(new FileInfo(DirectoryEmailsUser + i.ToString() + ".html"));
                            mail.IsHtml = true;
                        }

                        // The key uses the display name and a minute-precision date, so two mails
                        // with the same display name in the same minute share one entry.
                        CheckAuditTrail(mail.From.DisplayName, FormatDateSent(mail.DateSent));

                        MailList.Add(mail);
			    }

                // The read list is rewritten only when new mail arrived; otherwise the file keeps
                // its earlier contents.
                if (_newMails > 0)
                {
                    GazeSpeech.Speak(Strings.CellMyEmailsNewMessage, false);
                    SaveAuditTrail();
                }
            }
            catch (Exception ex) { log.Error("thread init", ex); MailSuccess = false; }		
            finally { System.Threading.Monitor.Exit(client); }
        }

        public static void MailReset()
        {
            SelectId = 0;
        }

        /// <summary>
        /// Index 0 is the newest, so this moves to a newer message and stops at 0.
        /// </summary>
        public static void MailPrec()
        {
            if (MailSuccess)
                SelectId = Math.Max(0, SelectId - 1);
        }

        /// <summary>
        /// Moves to an older message. With an empty list, Count - 1 is -1, so SelectId becomes -1
        /// and the getters return empty strings.
        /// </summary>
        public static void MailNext()
        {
            if (MailSuccess)
                SelectId = Math.Min((MailList.Count - 1), SelectId + 1);
        }

        /// <summary>
        /// Jumps to the oldest fetched message, or to -1 when the list is empty.
        /// </summary>
        public static void MailLast()
        {
            if (MailSuccess)
                SelectId = (MailList.Count - 1);
        }

        /// <summary>
        /// Returns the plain-text body of the selected message, marks it read in the read list and
        /// clears the new-mail count that NewMailCount reports.
        /// </summary>
        public static string ReadMailSelect()
        {
            try
            {
                if (MailSuccess)
                {
                    if (SelectId >= 0 && SelectId < MailList.Count)
                    {
                        SetAuditTrail(GetCurrentFrom(), GetCurrentDate());
                        _newMailsRead = 0;
                        return MailList[SelectId].PlainText.GetBodyAsText();
                    }
                    else
                    return "";
                }
                else {
                    return Strings.ErrorMailServer;
                }
            }
            catch (Exception ex) { log.Error("select", ex); return ""; }
        }

        /// <summary>
        /// Uses the same format as the read-list keys, which lets SetAuditTrail match the selected
        /// message.
        /// </summary>
        public static string GetCurrentDate()
        {
            try
            {
                if (MailSuccess)
                {
                    if (SelectId >= 0 && SelectId < MailList.Count)
                        return FormatDateSent(MailList[SelectId].DateSent);
                    else
                        return "";
                }
                else
                    return "";
            }
            catch (Exception ex) { log.Error("GetCurrentDate", ex); return ""; }
        }

        public static string GetCurrentFrom()
        {
            try
            {
                if (MailSuccess)
                {
                    if (SelectId >= 0 && SelectId < MailList.Count)
                        return MailList[SelectId].From.DisplayName;
                    else
                        return "";
                }
                else
                    return "";
            }
            catch (Exception ex) { log.Error("GetCurrentFrom", ex); return ""; }
        }

        public static string GetCurrentSubject()
        {
            try
            {
                if (MailSuccess)
                {
                    if (SelectId >= 0 && SelectId < MailList.Count)
                        return MailList[SelectId].Subject;
                    else
                        return "";
                }
                else
                    return "";
            }
            catch (Exception ex) { log.Error("GetCurrentSubject", ex); return ""; }
        }

        /// <summary>
        /// Tests the stored POP3 settings by connecting and logging in. It returns an empty string
        /// on success, or a separate message for a server failure and a login failure, and leaves
        /// the session open.
        /// </summary>
        public static string CheckEmail()
        {
            System.Threading.Monitor.Enter(client);
            try
            {
                if (client.Connected)
                {
                    try { client.Disconnect(); }
                    catch { }
                }

                try { client.Connect(GazeSettings.User.MailServerPop, GazeSettings.User.MailPort, GazeSettings.User.MailSSL); }
                catch
                {
                    return Strings.ErrorCheckEmailServer;
                }

                try { client.Authenticate(GazeSettings.User.MailUsername, Utilities.Decrypt(GazeSettings.User.MailPassword)); }
                catch
                {
                    return Strings.ErrorCheckEmailUser;
                }
                
                return "";
            }
            catch (Exception ex) { log.Error("check email", ex); return ""; }
            finally { System.Threading.Monitor.Exit(client); }
        }

        /// <summary>
        /// Hour and minute are not zero-padded: 14:05 gives the long date followed by "14:5". The
        /// long date follows the current culture.
        /// </summary>
        private static string FormatDateSent(DateTime d)
        {
            return d.ToLongDateString() + " " + d.Hour.ToString()+ ":" + d.Minute.ToString();
        }

        /// <summary>
        /// Does not check MailSuccess, only the bounds of the selection.
        /// </summary>
        public static bool IsHtml()
        {
            try
            {
                if (SelectId >= 0 && SelectId < MailList.Count)
                    return MailList[SelectId].IsHtml;
                else
                    return false;
            }
            catch (Exception ex) { log.Error("IsHtml", ex); return false; }
        }

        /// <summary>
        /// Marks the message read and returns a file URL to its saved HTML part. SelectId 0 maps to
        /// "1.html", matching the number used when saving, and the file's existence is not checked.
        /// </summary>
        public static string GetHtml()
        {
            try
            {
                SetAuditTrail(GetCurrentFrom(), GetCurrentDate());
                return "file:///" + DirectoryEmailsUser + (SelectId + 1).ToString() + ".html";
            }
            catch (Exception ex) { log.Error("GetHtml", ex); return ""; }
        }

        public static int NewMailCount()
        {
            return _newMailsRead;
        }

        /// <summary>
        /// Takes the typed text into Body1, splits the draft contacts into To and CC lists and
        /// hands a copy of the draft to a new thread. That thread is a foreground thread by
        /// default, so the program waits for a send in progress before exiting.
        /// </summary>
        public static void SendMail()
        {
            try
            {
                Mail.SendContext.Body1 = GridWriter.TextWriter();

                List<string> To = new List<string>();
                List<string> CC = new List<string>();

                foreach (MailContact contact in Mail.SendContext.Contacts)
                {
                    if (contact.IsTo)
                        To.Add(contact.Email);
                    else
                        CC.Add(contact.Email);
                }

                MailThreadParameters m = new MailThreadParameters(To, CC, Mail.SendContext.Subject, Mail.SendContext.Body1 + Mail.SendContext.Body2);
                
                System.Threading.Thread mailThreadSend = new System.Threading.Thread(MailThreadSend);
                mailThreadSend.Start(m);
            }
            catch (Exception ex) { log.Error("send mail", ex); MailSuccess = false; }
        }

        /// <summary>
        /// Sends the message over SMTP with the same username and password as POP3. It announces
        /// the result by speech, returns silently when no SMTP server is set, and disposes the
        /// client and message in every case.
        /// </summary>
        public static void MailThreadSend(object o)
        {
            System.Net.Mail.MailMessage mail = null;
            System.Net.Mail.SmtpClient SmtpServer = null;
            try
            {
                if (GazeSettings.User.MailServerSmtp == "")
                    return;

                MailThreadParameters m = (MailThreadParameters)o;
                mail = new System.Net.Mail.MailMessage();

                foreach (string s in m.To)
                    mail.To.Add(s);
                foreach (string s in m.CC)
                    mail.CC.Add(s);

                mail.Subject = m.Subject;
                mail.From = new System.Net.Mail.MailAddress(GazeSettings.User.MailUserAddress, GazeSettings.User.MailUserAddressName);
                mail.Body = m.Body;


                SmtpServer = new System.Net.Mail.SmtpClient(GazeSettings.User.MailServerSmtp, GazeSettings.User.MailPortSmtp);
                SmtpServer.Credentials = new System.Net.NetworkCredential(GazeSettings.User.MailUsername, Utilities.Decrypt(GazeSettings.User.MailPassword));
                SmtpServer.EnableSsl = GazeSettings.User.MailSSLSmtp;
                // The timeout is in milliseconds: 10000 gives ten seconds before Send throws and
                // the error is spoken.
                SmtpServer.Timeout = 10000;
                SmtpServer.Send(mail);

                GazeSpeech.Speak(Strings.MsgMailSent, false);
            }
            catch (Exception ex) { log.Error("thread send", ex); GazeSpeech.Speak(Strings.MsgMailSendError, false); }
            finally { if (SmtpServer != null) SmtpServer.Dispose(); if (mail != null) mail.Dispose(); }
        }

        /// <summary>
        /// Counts entries that were matched or added since the read list was last loaded and are
        /// not marked read.
        /// </summary>
        public static int CountUnread()
        {
            int unread = 0;

            try
            {
                foreach (MailAuditTrail m in Audit)
                    if (m.Valid && ! m.Read)
                        unread++;
            }
            catch (Exception ex) { log.Error("CountUnread", ex); }

            return unread;
        }

        /// <summary>
        /// Marks the first matching entry read and saves the file at once; with no match nothing
        /// changes.
        /// </summary>
        private static void SetAuditTrail(string from, string date)
        {
            try
            {
                foreach (MailAuditTrail m in Audit)
                {
                    if (m.From == from && m.Date == date)
                    {
                        m.Read = true;
                        SaveAuditTrail();
                        return;
                    }
                }
            }
            catch (Exception ex) { log.Error("SetAuditTrail", ex); }
        }

        /// <summary>
        /// A known entry is only marked present. An unknown one is added as unread and present, and
        /// it raises both new-mail counters.
        /// </summary>
        private static void CheckAuditTrail(string from, string date)
        {
            try
            {
                foreach (MailAuditTrail m in Audit)
                {
                    if (m.From == from && m.Date == date)
                    {
                        m.Valid = true;
                        return;
                    }
                }
                Audit.Add(new MailAuditTrail(from, date, false, true));
                _newMails += 1;
                _newMailsRead += 1;
            }
            catch (Exception ex) { log.Error("CheckAuditTrail", ex); }
        }

        /// <summary>
        /// With no file, the method returns without clearing Audit, so entries already in memory
        /// are kept. Lines with fewer than three tab-separated fields are skipped, and every loaded
        /// entry starts with Valid false.
        /// </summary>
        private static void ReadAuditTrail()
        {
            try
            {
                if (!System.IO.File.Exists(AuditName()))
                    return;

                Audit.Clear();

                foreach (string line in System.IO.File.ReadAllLines(AuditName()))
                {
                    if (line.Length > 0)
                    {
                        string[] fields = line.Split('\t');
                        if (fields.Length > 2)
                            Audit.Add(new MailAuditTrail(fields[0], fields[1], Utilities.BoolParse(fields[2]), false));    
                    }
                }
            }
            catch (Exception ex) { log.Error("ReadAuditTrail", ex); }
        }

        /// <summary>
        /// Overwrites the file with one "from TAB date TAB read" line per valid entry, the format
        /// ReadAuditTrail parses.
        /// </summary>
        private static void SaveAuditTrail()
        {
            try
            {
                using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(AuditName(), false))
                {
                    foreach (MailAuditTrail m in Audit)
                    {
                        if (m.Valid)
                            outfile.WriteLine(m.From + "\t" + m.Date + "\t" + m.Read.ToString());
                    }
                }
            }
            catch (Exception ex) { log.Error("SaveAuditTrail", ex); }
        }

        /// <summary>
        /// Lies beside the per-user folder: for user id 3 it is "3-list.txt" next to folder "3/".
        /// </summary>
        private static string AuditName()
        {
            return Utilities.DirectoryEmails + GazeSettings.User.Id.ToString() + "-list.txt";
        }

        /// <summary>
        /// Starts a blank draft with the default subject from the user's settings.
        /// </summary>
        public static void SetNew()
        {
            try
            {
                Mail.SendContext.Contacts.Clear();
                Mail.SendContext.Subject = GazeSettings.User.MailSubject;
                Mail.SendContext.Body1 = "";
                Mail.SendContext.Body2 = "";
            }
            catch (Exception ex) { log.Error("SetNew", ex); }
        }

        /// <summary>
        /// Needs a valid selection; otherwise the indexing throws and is logged, leaving the
        /// contacts already cleared. The quoted block is built before the sender is added as the
        /// only To recipient.
        /// </summary>
        public static void SetReply()
        {
            try
            {
                Mail.SendContext.Contacts.Clear();
                Mail.SendContext.Subject = "Re: " + MailList[SelectId].Subject;
                Mail.SendContext.Body1 = "";
                SetMailBody2();
                Mail.SendContext.Contacts.Add(new MailContact(MailList[SelectId].From.DisplayName, MailList[SelectId].From.Address, true));
            }
            catch (Exception ex) { log.Error("SetReply", ex); }
        }

        /// <summary>
        /// Only the original Cc addresses are added, as CC entries, after the sender that SetReply
        /// puts in To.
        /// </summary>
        public static void SetReplyAll()
        {
            try
            {
                SetReply();
                foreach (OpenPop.Mime.Header.RfcMailAddress cc in MailList[SelectId].Header.Cc)
                    Mail.SendContext.Contacts.Add(new MailContact(cc.DisplayName, cc.Address, false));
            }
            catch (Exception ex) { log.Error("SetReply", ex); }
        }

        /// <summary>
        /// A forward keeps no recipients; they are added later through AddTo or AddCC.
        /// </summary>
        public static void SetTransfer()
        {
            try
            {
                Mail.SendContext.Contacts.Clear();
                Mail.SendContext.Subject = "Tr: " + MailList[SelectId].Subject;
                Mail.SendContext.Body1 = "";
                SetMailBody2();
            }
            catch (Exception ex) { log.Error("SetTransfer", ex); }
        }

        /// <summary>
        /// Builds the quoted block: a blank line, the separator, then subject, date, sender and any
        /// Cc lines, each ending "name (address); ", then a blank line and the plain-text body. The
        /// date here uses DateTime.ToString, not FormatDateSent.
        /// </summary>
        private static void SetMailBody2()
        {
            try
            {
                Mail.SendContext.Body2 = Environment.NewLine + Mail.Separator + Environment.NewLine + Localization.Strings.MailLabelSubject + ": " + MailList[SelectId].Subject + Environment.NewLine +
                    Localization.Strings.MailLabelDate + ": " + MailList[SelectId].DateSent.ToString() + Environment.NewLine;
                Mail.SendContext.Body2 += Localization.Strings.MailLabelFrom + ": " + MailList[SelectId].From.DisplayName + " (" + MailList[SelectId].From.Address + ")" + Environment.NewLine;
                if (MailList[SelectId].Header.Cc.Count > 0)
                {
                    Mail.SendContext.Body2 += Localization.Strings.MailLabelCC + ": " ;
                    foreach (OpenPop.Mime.Header.RfcMailAddress cc in MailList[SelectId].Header.Cc)
                        Mail.SendContext.Body2 += cc.DisplayName + " (" + cc.Address + "); ";
                    Mail.SendContext.Body2 += Environment.NewLine;    
                }
                Mail.SendContext.Body2 += Environment.NewLine + MailList[SelectId].PlainText.GetBodyAsText();
            }
            catch (Exception ex) { log.Error("Set Mail Body2", ex); }
        }

        /// <summary>
        /// Saves the sender of the selected message to the contact book unless that address is
        /// already there, and speaks which case happened.
        /// </summary>
        public static void AddContact()
        {
            try
            { 
                if (GazeContacts.Exist(MailList[SelectId].From.Address))
                {
                    GazeSpeech.Speak(Strings.MsgContactExists, false);
                    return;
                }

                Contact c = new Contact();
                c.Name = MailList[SelectId].From.DisplayName; ;
                c.Email = MailList[SelectId].From.Address;
                GazeContacts.Add(c);

                GazeSpeech.Speak(Strings.MsgContactCreated, false);

                GazeContacts.Save();
            }
            catch (Exception ex) { log.Error("AddContact", ex); }
        }

        /// <summary>
        /// Adds the named contact as a To recipient; an unknown name adds nothing, and repeats are
        /// not checked.
        /// </summary>
        public static void AddTo(string contact)
        {
            try
            {
                Contact c = GazeContacts.GetContact(contact);
                if (c != null)
                    Mail.SendContext.Contacts.Add(new MailContact(c.Name, c.Email, true));
            }
            catch (Exception ex) { log.Error("AddTo", ex); }
        }

        /// <summary>
        /// Same lookup as AddTo, but the contact is added as CC.
        /// </summary>
        public static void AddCC(string contact)
        {
            try
            {
                Contact c = GazeContacts.GetContact(contact);
                if (c != null)
                    Mail.SendContext.Contacts.Add(new MailContact(c.Name, c.Email, false));
            }
            catch (Exception ex) { log.Error("AddCC", ex); }
        }
    }
}
