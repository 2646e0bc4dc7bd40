using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using cz.belletix.db;

namespace RM
{
    public class Mail
    {
        /// <summary>
        /// Posle e-mail na adresu uzivatele z RM_USER (odesilatele a doruceni urcuje
        /// system.net/mailSettings ve web.config); pri chybe vrati false a vyjimku.
        /// </summary>
        public static bool SendEmail(DBLib db, string subject, string message, long userId, out Exception exception)
        {
            exception = null;
            try
            {
                ParameterCollection p = new ParameterCollection(db);
                p.AddLong("IDUSER", userId);
                string email = db.GetResult("SELECT EMAIL FROM RM_USER WHERE IDUSER = @IDUSER", p);

                using (MailMessage mail = new MailMessage())
                using (SmtpClient client = new SmtpClient())
                {
                    // Mono's SmtpClient ignores the delivery method and pickup folder of the config: set
                    // them here (a relative folder is taken from the application's root).
                    SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = smtp.DeliveryMethod;
                        client.PickupDirectoryLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                            smtp.SpecifiedPickupDirectory.PickupDirectoryLocation);
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }

                    mail.To.Add(email);
                    mail.Subject = subject;
                    mail.Body = message;
                    client.Send(mail);
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
