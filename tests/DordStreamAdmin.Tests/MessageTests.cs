/*
 * Tests the admin mail features against a local SMTP server started for each test instance, with
 * the Smtp settings pointing the client at it without SSL. The tests check that saving a draft
 * sends nothing, and they check sending to one recipient and to subscribers. They also check that
 * a failed send is not recorded, that listing is newest first, that day search works, and that
 * reading by index works. Received waits until the server has counted the expected mails.
 */
using DordStream;
using netDumbster.smtp;
using Xunit;

namespace DordStreamAdmin.Tests
{
    public class MessageTests : AdminTest
    {
        /// <summary>
        /// Derived field initializers run before the base constructor, so the server is already
        /// running when the fixture is built. The constructor then reads the port it took.
        /// </summary>
        private readonly SimpleSmtpServer _Server = SimpleSmtpServer.Start();

        public MessageTests()
        {
            Settings["SmtpHost"] = "localhost";
            Settings["SmtpPort"] = _Server.Configuration.Port.ToString();
            Settings["SmtpUserName"] = "admin@blog.test";
            Settings["SmtpPassword"] = "secret";
            Settings["SmtpEnableSsl"] = "false";
        }

        [Fact]
        public void SavedMessageIsDraft()
        {
            Admin.SaveMessage("ann@blog.test", "Hi", "Hello").Wait();
            var message = Assert.Single(Admin.GetMessageByMailType("Draft").Result);
            Assert.Equal(("Hi", "admin@blog.test", "Draft"), (message.Title, message.FromName, message.Type));
            Assert.Empty(Admin.GetMessageByMailType("Sent").Result);
            // No delivery reached the server, which shows a saved draft is only stored.
            Assert.Equal(0, _Server.ReceivedEmailCount);
        }

        [Fact]
        public void SendDeliversToRecipientAndSubscribers()
        {
            Admin.SendMessage("ann@blog.test", "Hi", "Hello", false).Wait();
            // Received waits up to five seconds for the mail before asserting.
            var mail = Assert.Single(Received(1));
            Assert.Equal(("ann@blog.test", "admin@blog.test", "Hi"), (mail.ToAddresses[0].Address, mail.FromAddress.Address, mail.Subject));
            // The lowercase type name is expected to find the Sent record.
            Assert.Equal("Hi", Assert.Single(Admin.GetMessageByMailType("sent").Result).Title);
            using (var context = new DordStreamContext(this))
            {
                // Subscribers are added directly through a context, which works because the
                // fixture is its own configuration.
                context.Subscribers.AddRange(new Subscriber { Email = "bob@blog.test" }, new Subscriber { Email = "eve@blog.test" });
                context.SaveChanges();
            }
            // With true, the recipient and both subscribers are mailed, so the server's total
            // reaches four including the first send. The addresses are sorted before comparing.
            Admin.SendMessage("ann@blog.test", "News", "Hello", true).Wait();
            Assert.Equal(new[] { "ann@blog.test", "ann@blog.test", "bob@blog.test", "eve@blog.test" },
                Received(4).Select(x => x.ToAddresses[0].Address).Order());
        }

        [Fact]
        public void FailedSendIsNotListed()
        {
            // With the server stopped the client cannot connect, so SendMessage throws. Because
            // Store runs only after delivery, no Sent record exists.
            _Server.Stop();
            Assert.ThrowsAny<Exception>(() => Admin.SendMessage("ann@blog.test", "Hi", "Hello", false).Wait());
            Assert.Empty(Admin.GetMessage(MailStatus.Sent).Result);
        }

        [Fact]
        public void ListsAndSearchesMessagesByDay()
        {
            Admin.SaveMessage("ann@blog.test", "Old", "1").Wait();
            Admin.SaveMessage("ann@blog.test", "New", "2").Wait();
            // Newest first: the later save, New, is listed before Old.
            Assert.Equal(new[] { "New", "Old" }, Admin.GetMessage(MailStatus.Draft).Result.Select(x => x.Title));
            Assert.Equal(2, Admin.SearchMessageByDate(Today, "Draft").Result.Count());
            Assert.Empty(Admin.SearchMessageByDate(Today, "Sent").Result);
            // A day with no messages gives an empty result.
            Assert.Empty(Admin.SearchMessageByDate("2000-01-01", "Draft").Result);
        }

        [Fact]
        public void ReadsMessageAtIndex()
        {
            Admin.SaveMessage("ann@blog.test", "Old", "1").Wait();
            Admin.SaveMessage("bob@blog.test", "New", "2").Wait();
            // Index 0 is the newest draft and index 1 the older one.
            Assert.Equal("New", Admin.GetMessage(MailStatus.Draft, 0).Result.Subject);
            var mail = Admin.GetMessage("draft", 1).Result;
            Assert.Equal(("ann@blog.test", "1", MailStatus.Draft), (mail.To, mail.Body, mail.Status));
        }

        private IEnumerable<SmtpMessage> Received(int count)
        {
            // Waits up to 5000 ms and then returns whatever has arrived, even if fewer mails came,
            // so the caller's assertions report any shortfall.
            SpinWait.SpinUntil(() => _Server.ReceivedEmailCount >= count, 5000);
            return _Server.ReceivedEmail;
        }

        public override void Dispose()
        {
            // The server is disposed before the base class deletes the directory.
            _Server.Dispose();
            base.Dispose();
        }
    }
}
