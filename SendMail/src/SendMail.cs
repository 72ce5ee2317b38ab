/*
 * Sends one email through SMTP as an action in a tree of project objects, using connection
 * settings read from the run scope. Run gathers attachment streams from child objects that
 * implement IAttachments and exposes their details to the body template under "attachments". It
 * merges the subject and body templates, builds the MailMessage, and sends it. During the send it
 * swaps the process-wide certificate validation callback and puts the previous one back
 * afterwards. Validate checks the To and From fields before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SDK;
using System.Xml.Serialization;
using System.ComponentModel;
using Cane;
using System.Net.Mail;
using System.Net;
using System.Net.Security;
using System.Drawing.Design;
using SDK.Attributes;
using SDK.TypeEditors;

namespace SendMail
{
    [TabGroup("Internet")]
    [DisplayName("Send Mail")]
    [ChildType(TreeObjectChildType.Loop)]
    [Description("Send email messages via an SMTP server")]
    public class SendMail : ITreeObject, IAction, IValidate
    {
        [Category("Settings"), Description("Email address to send the message to."), XmlAttribute]
        public string To { get; set; }

        [Category("Settings"), Description("Email address to copy the message to."), XmlAttribute]
        public string Cc { get; set; }

        [Category("Settings"), Description("Email address to copy the message to."), XmlAttribute]
        public string Bcc { get; set; }

        [Category("Settings"), Description("Email address of the sender."), XmlAttribute]
        public string From { get; set; }

        [Category("Settings"), Description("Subject of the message. This property can contain template variables."), Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor)), XmlAttribute]
        public string Subject { get; set; }

        [Category("Settings"), Description("Body of the message. This property can contain template variables."), Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor)), MultiLine]
        public string Body { get; set; }

        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public System.Drawing.Image Icon { get { return Properties.Resources.SendMail; } }

        [Category("Description"), Browsable(true), XmlAttribute, Description("Change the title to help document your project."), DefaultValue("Send Mail")]
        public string Title { get; set; }

        public SendMail()
        {
            Title = "Send Mail";
            Children = new List<ProxyTreeObject>();
            To = "";
            Cc = "";
            Bcc = "";
            From = "";
            Subject = "";
            // The default body uses literal backslash-n pairs rather than real newlines; Run turns
            // them into Environment.NewLine after merging, and the loop reads the "attachments"
            // list built by CreateLocalScope.
            Body = "Attached files:\\n{% for attachment in attachments %}\\n{{ attachment.originalpath }}\\n{% endfor %}";
        }

        public void Run(IContext scope)
        {
            Logger.LogMessage(String.Format("Sending email to: {0}", To));
            // These values are dynamic, so their types are bound at run time: host and port must
            // suit the SmtpClient constructor, and the flags must convert to bool, or the call
            // throws when it runs.
            dynamic host = scope.GetValue("SMTPHost");
            dynamic port = scope.GetValue("SMTPPort");
            dynamic useSSL = scope.GetValue("SMTPSecure");
            dynamic useAuthentication = scope.GetValue("SMTPUseAuthentication");
            dynamic userName = scope.GetValue("SMTPUserName");
            dynamic password = scope.GetValue("SMTPPassword");
            dynamic ignoreSSLErrors = scope.GetValue("SMTPIgnoreSSLErrors");
            using (SmtpClient smtpClient = new SmtpClient(host, port))
            using (DisposableList<AttachmentDetail> attachments = GetAttachments(scope))
            using (MailMessage message = new MailMessage())
            {
                if (useAuthentication)
                    smtpClient.Credentials = new NetworkCredential(userName, password);

                // Using |= means the SMTPSecure setting can only switch SSL on; it never clears
                // it.
                smtpClient.EnableSsl |= useSSL;
                // The subject is merged against the outer scope, so unlike the body it cannot see
                // the "attachments" variable.
                var subject = Template.Merge(scope, Subject);

                var templateScope = CreateLocalScope(scope, attachments);
                var body = Template.Merge(templateScope, Body);
                // The split is on the two characters backslash and n, so a merged body "a\nb"
                // becomes "a" and "b", joined by a real line break.
                var lines = body.Split(new String[] { "\\n" }, StringSplitOptions.None);

                message.From = new MailAddress(From);
                message.Body = String.Join(Environment.NewLine, lines);
                message.BodyEncoding = Encoding.UTF8;
                message.Subject = subject;
                message.SubjectEncoding = Encoding.UTF8;
                // MailAddressCollection.Add takes a string that may hold several comma-separated
                // addresses; Cc and Bcc are only added when not blank.
                message.To.Add(To);
                if (!String.IsNullOrWhiteSpace(Cc))
                    message.CC.Add(Cc);
                if (!String.IsNullOrWhiteSpace(Bcc))
                    message.Bcc.Add(Bcc);
                AddAttachmentsToMessage(templateScope, message, attachments);

                RemoteCertificateValidationCallback previousCallback = ServicePointManager.ServerCertificateValidationCallback;
                // This callback is shared by the whole process. Certificates from this client pass
                // if there are no policy errors or SMTPIgnoreSSLErrors is set. Other senders go to
                // the previous callback, or pass only when there are no errors.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                    object.ReferenceEquals(sender, smtpClient)
                        ? (errors == SslPolicyErrors.None || ignoreSSLErrors)
                        : (previousCallback != null ? previousCallback(sender, certificate, chain, errors) : errors == SslPolicyErrors.None);
                try
                {
                    smtpClient.Send(message);
                }
                finally
                {
                    // Restoring in finally keeps the override from outliving this send, even when
                    // Send throws.
                    ServicePointManager.ServerCertificateValidationCallback = previousCallback;
                }
            }
        }

        /// <summary>
        /// Wraps the scope in a child Context and maps each attachment to a dictionary with the
        /// keys originalpath, contenttype and name for template use. ToList builds the list once,
        /// rather than re-running the projection on each template read.
        /// </summary>
        static IContext CreateLocalScope(IContext scope, IEnumerable<AttachmentDetail> attachments)
        {
            var newScope = new Context(scope);
            newScope.SetValue("attachments", attachments.Select(att =>
            {
                var dict = new Dictionary<string, object>();
                dict["originalpath"] = att.OriginalPath;
                dict["contenttype"] = att.ContentType;
                dict["name"] = att.Name;
                return dict;
            }).ToList());
            return newScope;
        }

        static void AddAttachmentsToMessage(IContext scope, MailMessage message, IEnumerable<AttachmentDetail> attachments)
        {
            foreach (var attachment in attachments)
            {
                // Names are merged against the local scope, so a name can use the outer values and
                // the attachment list.
                string name = Template.Merge(scope, attachment.Name);//Name could contain template code...
                message.Attachments.Add(new Attachment(attachment.Stream, name, attachment.ContentType));
            }
        }

        /// <summary>
        /// Only children whose Child implements IAttachments give attachments; their results are
        /// flattened into one sequence, each call receiving the current scope.
        /// </summary>
        DisposableList<AttachmentDetail> GetAttachments(IContext scope)
        {
            //load the streams
            var streams = from child in Children 
                          where child.Child is IAttachments 
                          from att in ((IAttachments)child.Child).GetAttachments(scope) 
                          select att;
            //return a disposable object, so we can dispose the streams properly
            return new DisposableList<AttachmentDetail>(streams);
        }

        /// <summary>
        /// Returns null when valid, otherwise an error message. It only checks that To and From are
        /// not blank, not that they are well-formed addresses.
        /// </summary>
        public string Validate()
        {
            if (String.IsNullOrWhiteSpace(To) || String.IsNullOrWhiteSpace(From))
                return "To and From fields must contain valid email addresses.";
            return null;
        }
    }
}
