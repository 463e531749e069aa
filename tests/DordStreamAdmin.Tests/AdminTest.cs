/*
 * Base for the admin tests. Each test instance gets its own temporary content root with a SQLite
 * file, plus an AdminTask wired to the fixture itself as configuration and host environment.
 * Subclass constructors add their settings after this constructor has created Admin. Dispose
 * deletes the whole directory.
 */
using DordStream.Configuration;
using DordStreamAdmin;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

namespace DordStreamAdmin.Tests
{
    public abstract class AdminTest : IConfiguration, IHostEnvironment, IDisposable
    {
        protected readonly Dictionary<string, string> Settings = new();
        protected readonly AdminTask Admin;
        /// <summary>
        /// The date of the day the fixture is built, used in searches that should match records
        /// created during the test.
        /// </summary>
        protected readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

        public string this[string key] => Settings[key];
        public IHostEnvironment HostEnvironment => this;
        public string EnvironmentName { get; set; }
        public string ApplicationName { get; set; }
        /// <summary>
        /// The initializer runs before the constructor body, so the connection string below already
        /// sees this path.
        /// </summary>
        public string ContentRootPath { get; set; } = Directory.CreateTempSubdirectory().FullName;
        public IFileProvider ContentRootFileProvider { get; set; }

        protected AdminTest()
        {
            Settings["MaxCount"] = "10";
            Settings["ConnectionString"] = "Data Source=" + Path.Combine(ContentRootPath, "blog.db");
            Admin = new AdminTask(this);
        }

        protected string Wwwroot(string name)
        {
            return Path.Combine(ContentRootPath, "wwwroot", name);
        }

        protected string PublishPost(string title, string content = "text")
        {
            Admin.PublishPost("News", title, content, "Ann").Wait();
            // If several posts share the title, First picks one of them, so tests use distinct
            // titles.
            return Admin.GetPostByName(title).Result.First().PostId;
        }

        protected string PublishPage(string title, string content = "text")
        {
            Admin.PublishPage(title, content).Wait();
            return Admin.GetPageByName(title).Result.First().PageId;
        }

        public virtual void Dispose()
        {
            // The recursive delete also removes the database file. xUnit disposes each test
            // instance after its test.
            Directory.Delete(ContentRootPath, true);
        }
    }
}
