using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace RaldeZo
{
    public static class EmailHelper
    {
        /// <summary>
        /// Sends an HTML mail through the SMTP settings of the app config; smtpHost and smtpPort
        /// replace the configured ones when given. A send failure is thrown to the caller.
        /// </summary>
        public static bool SendMail(string from, string to, string bcc, string cc, string subject, string body, List<byte[]> attachmentsData, List<string> attachmentsNames, string smtpHost, int? smtpPort)
        {
            using (MailMessage mailMessage = new MailMessage(from, to, subject, body))
            {
                mailMessage.IsBodyHtml = true;
                if (!string.IsNullOrEmpty(bcc))
                    mailMessage.Bcc.Add(bcc);
                if (!string.IsNullOrEmpty(cc))
                    mailMessage.CC.Add(cc);

                for (int i = 0; i < attachmentsData.Count; i++)
                {
                    mailMessage.Attachments.Add(new Attachment(new MemoryStream(attachmentsData[i]), attachmentsNames[i]));
                }

                using (var smtpClient = new SmtpClient())
                {
                    if (!string.IsNullOrEmpty(smtpHost))
                        smtpClient.Host = smtpHost;
                    if (smtpPort.HasValue)
                        smtpClient.Port = smtpPort.Value;

                    smtpClient.Send(mailMessage);
                    return true;
                }
            }
        }
    }
}
