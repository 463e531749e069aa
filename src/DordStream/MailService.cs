/*
 * Sends mail over SMTP and records each message in the database with a Draft or Sent status.
 * EmailService converts a status to and from its name. The SmtpHost, SmtpPort, SmtpUserName,
 * SmtpPassword and SmtpEnableSsl settings configure the client, and SmtpUserName also fills the
 * stored sender. Get lists the messages of one status, newest first, and Search and Read work on
 * that list.
 */
using System.Net;
using System.Net.Mail;
using DordStream.Configuration;

namespace DordStream
{
    public static class EmailService
    {
        public static string GetMailStatus(MailStatus mailStatus)
        {
            return mailStatus.ToString();
        }

        public static MailStatus GetMailStatus(string mailStatus)
        {
            // The parse ignores case, so "sent" and "Sent" both give MailStatus.Sent. An unknown
            // name throws ArgumentException.
            return Enum.Parse<MailStatus>(mailStatus, true);
        }
    }

    public class MailService
    {
        private IConfiguration _Configuration;

        public MailService(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        private Task Store(string to, string subject, string body, MailStatus status)
        {
            using var context = new DordStreamContext(_Configuration);
            context.Mails.Add(new Mail
            {
                FromName = _Configuration["SmtpUserName"],
                To = to,
                Subject = subject,
                Body = body,
                MessageDate = DateTime.Now,
                Status = status
            });
            context.SaveChanges();
            return Task.CompletedTask;
        }

        public Task Save(string to, string subject, string body)
        {
            return Store(to, subject, body, MailStatus.Draft);
        }

        public Task Send(string to, string subject, string body)
        {
            // int.Parse and bool.Parse throw on a malformed port or SSL setting before any
            // connection is made.
            using var client = new SmtpClient(_Configuration["SmtpHost"], int.Parse(_Configuration["SmtpPort"]))
            {
                Credentials = new NetworkCredential(_Configuration["SmtpUserName"], _Configuration["SmtpPassword"]),
                EnableSsl = bool.Parse(_Configuration["SmtpEnableSsl"])
            };
            // Store runs only after client.Send returns, so a message whose delivery throws is not
            // recorded as Sent.
            client.Send(_Configuration["SmtpUserName"], to, subject, body);
            return Store(to, subject, body, MailStatus.Sent);
        }

        public Task SendSubscriber(string subject, string body)
        {
            using var context = new DordStreamContext(_Configuration);
            // Each subscriber gets its own Send call and record. An exception for one subscriber
            // stops the loop, and the subscribers before it have already been mailed and stored.
            foreach (var subscriber in context.Subscribers.ToList())
            {
                Send(subscriber.Email, subject, body);
            }
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Mail>> Get(MailStatus status)
        {
            using var context = new DordStreamContext(_Configuration);
            return Task.FromResult<IEnumerable<Mail>>(context.Mails.Where(x => x.Status == status)
                .OrderByDescending(x => x.MessageDate).ToList());
        }

        public Task<IEnumerable<Mail>> Search(DateTime date, MailStatus status)
        {
            return Task.FromResult(Get(status).Result.Where(x => x.MessageDate.Date == date.Date));
        }

        public Task<Mail> Read(int index, MailStatus status)
        {
            // Index 0 is the newest message of that status. An index past the end throws
            // ArgumentOutOfRangeException.
            return Task.FromResult(Get(status).Result.ElementAt(index));
        }
    }
}
