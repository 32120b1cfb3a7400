// Stand-in for the OpenPop.NET POP3/MIME client, not served by any registry: hands on to
// MailKit/MimeKit. Only the members GazeSpeaker calls (Mail.cs, MailClasses.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OpenPop.Pop3
{
    using OpenPop.Mime;

    /// <summary>
    /// Errors are MailKit's own exceptions (socket, protocol, authentication); the callers catch
    /// Exception, so only the fact that a call throws matters.
    /// </summary>
    public class Pop3Client
    {
        private readonly MailKit.Net.Pop3.Pop3Client client = new MailKit.Net.Pop3.Pop3Client();

        public bool Connected
        {
            get { return client.IsConnected; }
        }

        /// <summary>
        /// useSsl as in OpenPop: true opens a TLS connection at once, false stays in plain text.
        /// </summary>
        public void Connect(string hostname, int port, bool useSsl)
        {
            client.Connect(hostname, port, useSsl ? MailKit.Security.SecureSocketOptions.SslOnConnect : MailKit.Security.SecureSocketOptions.None);
        }

        public void Authenticate(string username, string password)
        {
            client.Authenticate(username, password);
        }

        /// <summary>
        /// Sends QUIT so the server applies the session, then closes the connection.
        /// </summary>
        public void Disconnect()
        {
            client.Disconnect(true);
        }

        public int GetMessageCount()
        {
            return client.Count;
        }

        /// <summary>
        /// POP3 numbers messages from 1; MailKit indexes them from 0.
        /// </summary>
        public Message GetMessage(int messageNumber)
        {
            return new Message(client.GetMessage(messageNumber - 1));
        }
    }
}

namespace OpenPop.Mime
{
    using OpenPop.Mime.Header;

    public class Message
    {
        private readonly MimeKit.MimeMessage message;

        public MessageHeader Headers { get; private set; }

        public Message(MimeKit.MimeMessage message)
        {
            this.message = message;
            Headers = new MessageHeader(message);
        }

        /// <summary>
        /// The first text/plain part in document order, or null when the message has none.
        /// </summary>
        public MessagePart FindFirstPlainTextVersion()
        {
            return FindFirst(true);
        }

        /// <summary>
        /// The first text/html part in document order, or null when the message has none.
        /// </summary>
        public MessagePart FindFirstHtmlVersion()
        {
            return FindFirst(false);
        }

        private MessagePart FindFirst(bool plain)
        {
            foreach (MimeKit.MimeEntity entity in message.BodyParts)
            {
                MimeKit.TextPart part = entity as MimeKit.TextPart;
                if (part != null && (plain ? part.IsPlain : part.IsHtml))
                    return new MessagePart(part);
            }

            return null;
        }
    }

    public class MessagePart
    {
        private readonly MimeKit.TextPart part;

        public MessagePart(MimeKit.TextPart part)
        {
            this.part = part;
        }

        /// <summary>
        /// Writes the body with its transfer encoding (base64, quoted-printable) undone, in the
        /// part's own charset; an existing file is overwritten.
        /// </summary>
        public void Save(FileInfo file)
        {
            using (FileStream stream = new FileStream(file.FullName, FileMode.Create, FileAccess.Write))
            {
                if (part.Content != null)
                    part.Content.DecodeTo(stream);
            }
        }

        /// <summary>
        /// The body decoded with the part's charset.
        /// </summary>
        public string GetBodyAsText()
        {
            return part.Text ?? "";
        }
    }
}

namespace OpenPop.Mime.Header
{
    public class MessageHeader
    {
        /// <summary>
        /// First sender, or null when the message has no From header.
        /// </summary>
        public RfcMailAddress From { get; private set; }

        /// <summary>
        /// Decoded subject, or null when the message has none.
        /// </summary>
        public string Subject { get; private set; }

        /// <summary>
        /// The Date header in UTC; DateTime.MinValue when it is missing.
        /// </summary>
        public DateTime DateSent { get; private set; }

        /// <summary>
        /// Empty when the message has no Cc header.
        /// </summary>
        public List<RfcMailAddress> Cc { get; private set; }

        public MessageHeader(MimeKit.MimeMessage message)
        {
            MimeKit.MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
            From = from != null ? new RfcMailAddress(from) : null;
            Subject = message.Subject;
            DateSent = message.Date.UtcDateTime;
            Cc = message.Cc.Mailboxes.Select(m => new RfcMailAddress(m)).ToList();
        }
    }

    public class RfcMailAddress
    {
        /// <summary>
        /// "" when the address has no display name.
        /// </summary>
        public string DisplayName { get; private set; }

        public string Address { get; private set; }

        public RfcMailAddress(MimeKit.MailboxAddress mailbox)
        {
            DisplayName = mailbox.Name ?? "";
            Address = mailbox.Address ?? "";
        }
    }
}
