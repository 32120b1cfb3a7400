/*
 * Plain data holders for the mail features. They cover a contact with its recipient flag,
 * recipients with subject and body passed as one object, a sender, date, read and valid record,
 * and a received message. The message keeps OpenPop's parsed header, sender and plain-text part
 * alongside flattened strings. None of these classes does more than store values.
 */
namespace GazeSpeaker
{
    using System.Collections.Generic;
    using System.Reflection;

    using log4net;

    using OpenPop.Mime;
    using OpenPop.Mime.Header;

    public class MailContact
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public bool IsTo { get; set; }

        /// <summary>
        /// IsTo is true unless the caller passes false.
        /// </summary>
        public MailContact(string name, string email, bool isTo = true)
        {
            Name = name;
            Email = email;
            IsTo = isTo;
        }
    }

    public class MailThreadParameters
    {
        public List<string> To;
        public List<string> CC;
        public string Subject;
        public string Body;

        public MailThreadParameters(List<string> to, List<string> cc, string subject, string body)
        {
            To = to;
            CC = cc;
            Subject = subject;
            Body = body;
        }
    }

    public class MailAuditTrail
    {
        public string From { get; set; }

        public string Date { get; set; }

        public bool Read { get; set; }

        public bool Valid { get; set; }

        public MailAuditTrail(string from, string date, bool read, bool valid)
        {
            From = from;
            Date = date;
            Read = read;
            Valid = valid;
        }
    }

    public class MailMessage
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MessageHeader Header;
        public RfcMailAddress From;
        public System.DateTime DateSent;
        public OpenPop.Mime.MessagePart PlainText;
        public string FromName;
        public string FromAddress;
        public string Subject;
        public string Type;
        public string Summary;
        public string Content;
        public bool IsHtml;

        /// <summary>
        /// Only FromName, FromAddress, Summary, Type, Content and IsHtml get starting values.
        /// Subject, Header, From and PlainText stay null, and DateSent holds DateTime's default.
        /// </summary>
        public MailMessage()
        {
            FromName = "";
            FromAddress = "";
            Summary = "";
            Type = "";
            Content = "";
            IsHtml = false;
        }
    }
}
