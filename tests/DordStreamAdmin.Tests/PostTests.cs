/*
 * Exercises post administration through the shared Admin object. Posts are created with
 * PublishPost or SavePost and then checked through counters, published and draft lists, the
 * MaxCount setting, date and title search, updates, label changes and deletion. Deleting a post is
 * expected to also remove its comments and the files its img tags embed. As in the page tests, the
 * expected list orders put newer posts first.
 */
using Xunit;

namespace DordStreamAdmin.Tests
{
    public class PostTests : AdminTest
    {
        [Fact]
        public void PublishAndSaveAreCounted()
        {
            PublishPost("Hello");
            // The SavePost arguments are label, title, content and author, and the post is stored
            // as a draft.
            Admin.SavePost("News", "Later", "text", "Ann").Wait();
            Assert.Equal((2, 1, 1), (Admin.TotalPost, Admin.TotalPublishPost, Admin.TotalPostDraft));
        }

        [Fact]
        public void ListsShowLabelCommentsAndShortenLongTitles()
        {
            Admin.AddComment(PublishPost("Hello"), "Bob", "Nice").Wait();
            // This draft title is 120 characters long and gets shortened in the list below.
            Admin.SavePost("Tech", new string('x', 120), "text", "Ann").Wait();
            Assert.Equal(2, Admin.GetAllPost().Result.Count());
            var published = Assert.Single(Admin.GetPublishPost().Result);
            // In post lists, Name holds the label and Comments holds the count of comments on the
            // post.
            Assert.Equal(("News", 1, "Hello"), (published.Name, published.Comments, published.Title));
            var draft = Assert.Single(Admin.GetUnPublishPost().Result);
            // The shortened title is expected to have 114 characters, down from 120.
            Assert.Equal(("Tech", "Draft", 114), (draft.Name, draft.Type, draft.Title.Length));
        }

        [Fact]
        public void MaxCountKeepsNewest()
        {
            // Setting MaxCount before publishing limits the number of stored posts. With a value
            // of 1, the second publish leaves only "New".
            Settings["MaxCount"] = "1";
            PublishPost("Old");
            PublishPost("New");
            Assert.Equal("New", Assert.Single(Admin.GetAllPost().Result).Title);
        }

        [Fact]
        public void FindsPostsByDayAndTitle()
        {
            PublishPost("Hello World");
            PublishPost("Other");
            Assert.Equal(2, Admin.GetPostByDate(Today).Result.Count());
            // A date with no posts returns an empty result, not an error.
            Assert.Empty(Admin.GetPostByDate("2000-01-01").Result);
            Assert.Equal("Hello World", Assert.Single(Admin.GetPostByName("world").Result).Title);
        }

        [Fact]
        public void UpdatesPost()
        {
            var id = PublishPost("Hello");
            // The assertion expects PublishPost to give "text" as the content and "Ann" as the
            // author. GetPost returns the label, with the post nested under it.
            Assert.Equal(("text", "Ann"), (Admin.GetPost(id).Result.Post.Content, Admin.GetPost(id).Result.Post.Author));
            // The arguments are id, label, title, content, author and the draft flag.
            Admin.UpdatePost(id, "Tech", "Bye", "new", "Bob", true).Wait();
            var label = Admin.GetPost(id).Result;
            Assert.Equal(("Tech", "Bye", "new", "Bob", true),
                (label.Name, label.Post.Title, label.Post.Content, label.Post.Author, label.Post.IsDraft));
        }

        [Fact]
        public void UnPublishReturnsRefreshedList()
        {
            var first = PublishPost("First");
            var second = PublishPost("Second");
            // The refreshed list puts Second, which is still published, ahead of First, which is
            // now a draft.
            Assert.Equal("Publish Draft", string.Join(" ", Admin.UnPublishPost(first).Result.Select(x => x.Type)));
            Assert.All(Admin.UnPublishPost(new[] { first, second }).Result, x => Assert.Equal("Draft", x.Type));
        }

        [Fact]
        public void AppliesLabels()
        {
            var first = PublishPost("First");
            var second = PublishPost("Second");
            // Only First moves to "Tech", and Second keeps the label "News" that PublishPost gave
            // it.
            Assert.Equal("News Tech", string.Join(" ", Admin.ApplyLabel(first, "Tech").Result.Select(x => x.Name)));
            // The array overload relabels every listed post, so both come back as "Life".
            Assert.All(Admin.ApplyLabel(new[] { first, second }, "Life").Result, x => Assert.Equal("Life", x.Name));
        }

        [Fact]
        public void DeleteRemovesPostCommentsAndEmbeddedFiles()
        {
            Directory.CreateDirectory(Wwwroot(""));
            File.WriteAllText(Wwwroot("cat.png"), "png");
            File.WriteAllText(Wwwroot("doc.pdf"), "pdf");
            // The image is referenced by an img src, and the PDF only by an a href.
            var id = PublishPost("Cat", "<img src=\"/cat.png\"><a href=\"/doc.pdf\">doc</a>");
            var other = PublishPost("Other");
            Admin.AddComment(id, "Bob", "Nice").Wait();
            Assert.Equal(other, Assert.Single(Admin.DeletePost(id).Result).PostId);
            // Only the img target is deleted, and the linked PDF stays on disk.
            Assert.Equal((false, true), (File.Exists(Wwwroot("cat.png")), File.Exists(Wwwroot("doc.pdf"))));
            // The comment added above disappears together with its post.
            Assert.Empty(Admin.GetComments().Result);
            Assert.Empty(Admin.DeletePost(new[] { other }).Result);
        }
    }
}
