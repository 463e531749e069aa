/*
 * Seeds a new SQLite blog in a fresh temporary directory through AdminTask. It publishes one post,
 * saves one draft and comments on the published post, then prints the database path, the post
 * counts and one line per post. Settings supplies both the key lookups and the content root, so
 * the database file sits in that temporary directory.
 */
using DordStream.Configuration;
using DordStreamAdmin;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

var root = Directory.CreateTempSubdirectory("dordstream").FullName;
var admin = new AdminTask(new Settings(root));

admin.PublishPost("News", "Hello DordStream", "<p>The first post.</p>", "Ann").Wait();
admin.SavePost("News", "Coming soon", "<p>A draft.</p>", "Ann").Wait();
// First throws on an empty sequence, so this relies on the PublishPost call above having been
// waited on.
var postId = admin.GetPublishPost().Result.First().PostId;
admin.AddComment(postId, "Bob", "Welcome!").Wait();

Console.WriteLine($"Database: {Path.Combine(root, "blog.db")}");
Console.WriteLine($"Posts: {admin.TotalPost} ({admin.TotalPublishPost} published, {admin.TotalPostDraft} drafts)");
foreach (var post in admin.GetAllPost().Result)
{
    Console.WriteLine($"{post.Type,-8} {post.Name,-6} {post.Title} ({post.Comments} comments, {post.FormattedDate})");
}

/// <summary>
/// Acts as both the configuration and the host environment. HostEnvironment returns this same
/// object, so services see the ContentRootPath set in the constructor.
/// </summary>
class Settings : IConfiguration, IHostEnvironment
{
    private readonly Dictionary<string, string> _Values;

    public Settings(string root)
    {
        ContentRootPath = root;
        _Values = new Dictionary<string, string>
        {
            ["MaxCount"] = "20",
            ["ConnectionString"] = "Data Source=" + Path.Combine(root, "blog.db")
        };
    }

    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException for any key not set in the constructor,
    /// so only MaxCount and ConnectionString can be read here.
    /// </summary>
    public string this[string key] => _Values[key];
    public IHostEnvironment HostEnvironment => this;
    public string EnvironmentName { get; set; } = "Development";
    public string ApplicationName { get; set; } = "DordStreamAdmin.Example";
    public string ContentRootPath { get; set; }
    public IFileProvider ContentRootFileProvider { get; set; }
}
