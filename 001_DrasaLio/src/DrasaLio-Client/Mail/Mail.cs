using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;

using MailKit.Net.Smtp;
using MimeKit;

namespace DrasaLio.Mail
{
    public class Mail
    {
        #region Private Data Members

        private readonly NetworkCredential _credentials;
        private readonly List<Attachment> _attachments = new List<Attachment>();
        private readonly List<string> _bcc = new List<string>();
        private readonly List<string> _cc = new List<string>();
        private readonly List<string> _to = new List<string>();

        #endregion

        #region Private Properties

        private MailAddress _from { get; set; }
        private string _server { get; set; }
        private int _port { get; set; }
        private bool _useSSL { get; set; }
        private MailTransportType _transporttype { get; set; }

        #endregion

        #region Public Properties

        public List<Attachment> Attachments { get { return _attachments; } }
        public List<string> BCC { get { return _bcc; } }
        public string Body { get; set; }
        public List<string> CC { get { return _cc; } }
        public string Subject { get; set; }
        public List<string> To { get { return _to; } }
        public string ReplyAddress { get; set; }

        #endregion

        #region Constructors

        public Mail(string fromAddress, string displayName, string server, int port, bool useSSL, string userName, string password, MailTransportType transporttype)
        {
            _from = new MailAddress(fromAddress, displayName);
            _server = server;
            _port = port;
            _useSSL = useSSL;

            if (!string.IsNullOrEmpty(userName))
            {
                _credentials = new NetworkCredential(userName, password);
            }

            _transporttype = transporttype;
        }
        #endregion

        #region Public Methods

        public void Send()
        {
            switch (_transporttype)
            {
                case MailTransportType.DIRECT:
                    throw new NotImplementedException();
                case MailTransportType.EXCHANGE:
                    throw new NotImplementedException();
                case MailTransportType.SMTP:
                    SendSMTP();
                    break;
                default:
                    throw new NotImplementedException("Mail transport type not supported.");
            }
        }
        #endregion

        #region Private Methods
        private void SendSMTP()
        {
            MimeMessage message = new MimeMessage();

            message.From.Add(new MailboxAddress(_from.DisplayName, _from.Address));
            foreach (string toItem in To)
            {
                message.To.Add(new MailboxAddress(toItem, toItem));
            }

            foreach (string ccItem in CC)
            {
                message.Cc.Add(new MailboxAddress(ccItem, ccItem));
            }

            foreach (string bccItem in BCC)
            {
                message.Bcc.Add(new MailboxAddress(bccItem, bccItem));
            }

            if (!string.IsNullOrEmpty(ReplyAddress))
            {
                message.ReplyTo.Add(new MailboxAddress(ReplyAddress, ReplyAddress));
            }

            message.Subject = Subject; //email subject
            var builder = new BodyBuilder
            {
                TextBody = Body
            };

            foreach (var attachment in Attachments)
            {
                builder.Attachments.Add(
                    attachment.Name,
                    attachment.ContentStream);
            }
            message.Body = builder.ToMessageBody();


            using (var smtpClient = new MailKit.Net.Smtp.SmtpClient())
            {
                if (_useSSL)
                {
                    smtpClient.Connect(_server, _port, MailKit.Security.SecureSocketOptions.Auto);
                }
                else
                {
                    smtpClient.Connect(_server, _port, MailKit.Security.SecureSocketOptions.None);
                }
                
                //SMTP server authentication if needed
                if (_credentials!=null) smtpClient.Authenticate(_credentials);              
                smtpClient.Send(message);

                smtpClient.Disconnect(true);
            }
        }
        #endregion
    }
}
