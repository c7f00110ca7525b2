/*
 * Builds a MimeKit message with a plain-text body, one recipient per listed address and the given
 * attachments, then sends it through MailKit's SMTP client. The SMTP host and port come from
 * environment variables with defaults and are read on each access. The single-file overload wraps
 * its file in a one-item list and calls the list overload. Any failure is logged and rethrown to
 * the caller.
 */
using Microsoft.Extensions.Logging;
using MimeKit;
using MimeKit.Utils;
using WatchfulModels;

namespace WatchfulCore.Email
{
    public class EmailMaker
    {
        static string Address = "reports@mail.example";
        static string Password = "<SMTP_PASSWORD>";
        /// <summary>
        /// An unset or non-numeric WATCHFUL_SMTP_PORT falls back to 587.
        /// </summary>
        static int SMTPPort => int.TryParse(Environment.GetEnvironmentVariable("WATCHFUL_SMTP_PORT"), out var port) ? port : 587;
        static string SMTPHost => Environment.GetEnvironmentVariable("WATCHFUL_SMTP_HOST") ?? "smtp.mail.example";
        public static void SendReportEmail(ILogger logger,
                                           string subject,
                                           string body,
                                           List<(string filename, MemoryStream memoryStream)> reportFiles,
                                           List<EmailAddress> emailList)
        {
            try
            {
                // The local date in the current culture's short format is appended to the subject
                // after a space.
                var currentDate = DateTime.Now.ToShortDateString();

                var message = new MimeMessage();

                message.From.Add(new MailboxAddress(Address, Address));

                foreach (var email in emailList)
                {
                    // Each recipient's Description becomes the display name shown beside the
                    // address.
                    message.To.Add(new MailboxAddress(email.Description, email.Address));
                }

                message.Subject = $"{subject} {currentDate}";

                var builder = new BodyBuilder();

                builder.TextBody = body;
                foreach (var report in reportFiles)
                {
                    // Each stream is added under its file name, so the attachment name follows the
                    // caller's tuple.
                    builder.Attachments.Add(report.filename, report.memoryStream);
                }

                message.Body = builder.ToMessageBody();


                using (var smtpClient = new MailKit.Net.Smtp.SmtpClient())
                {
                    smtpClient.CheckCertificateRevocation = false;
                    // Auto lets MailKit choose the TLS handling from the port and what the server
                    // offers.
                    smtpClient.Connect(SMTPHost, SMTPPort, MailKit.Security.SecureSocketOptions.Auto);
                    smtpClient.Authenticate(Address, Password);
                    smtpClient.Send(message);
                    smtpClient.Disconnect(true);
                }

                logger.LogInformation("Report Sent.");
            }
            catch (Exception ex)
            {
                // The exception is rethrown after logging, so callers must still handle send
                // failures.
                logger.LogError(ex, ex.Message);
                throw;
            }
        }

        public static void SendReportEmail(ILogger logger,
                                           string subject,
                                           string body,
                                           string filename,
                                           MemoryStream memoryStream,
                                           List<EmailAddress> emailList)
        {
            try
            {
                (string filename, MemoryStream memoryStream) report = (filename, memoryStream);
                // Wraps the one attachment in a list so both overloads share one sending path.
                SendReportEmail(logger, subject, body, new List<(string filename, MemoryStream memoryStream)>() { (report) }, emailList);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
