/*
 * Builds an HTML mail from the sender in the SendMailAddress app setting and sends it through an
 * SmtpClient made with its parameterless constructor, so the host and port come from application
 * configuration. SendMail reports whether the send succeeded as a bool.
 */
using System;
using System.Net.Mail;

namespace SiteProjects.Classes
{
    public class Email
    {
        public bool SendMail(string[] to, string bcc, string cc, string subject, string message)
        {
            bool result = true;
            MailMessage email = new MailMessage();
            // The SendMailAddress app setting must exist: a missing key makes ToString throw
            // before any recipient is added.
            email.From = new MailAddress (System.Configuration.ConfigurationManager.AppSettings["SendMailAddress"].ToString());
            // Each entry in to becomes its own recipient. A malformed address throws here, outside
            // the try, so the exception reaches the caller instead of a false result.
            foreach (string t in to)
                email.To.Add(new MailAddress(t));
            email.Subject = subject;
            email.Body = message;
            email.IsBodyHtml = true;
             
            // bcc and cc go through the string overload of Add, which also accepts a
            // comma-separated list of addresses.
            if (!String.IsNullOrEmpty(bcc))
            {
                email.Bcc.Add(bcc);
            }

            if (!String.IsNullOrEmpty(cc))
            {
                email.CC.Add(cc);
            }
            
            SmtpClient smtp = new SmtpClient();
            // Only the send itself is guarded: any SMTP failure is swallowed and reported as
            // false.
            try
            {
                smtp.Send(email);
            }
            catch 
            {
                result = false;
            }

            return result;
        }

        public  bool SendEMail(string[] to, string bcc, string cc, string subject, string message)
        {
            return true;
        }
    }
}
