/*
 * Exercises page and comment administration through the shared Admin object and helpers inherited
 * from AdminTest. Each test creates its content with PublishPage, PublishPost, SavePage or
 * AddComment, then checks counters, filtered lists, updates and deletions. The async Admin calls
 * are blocked on with Wait or Result, so each step finishes before the next one reads state.
 * Several assertions depend on list order, and they expect the most recently added item first.
 */
using Xunit;

namespace DordStreamAdmin.Tests
{
    public class PageTests : AdminTest
    {
        [Fact]
        public void PublishAndSaveAreCounted()
        {
            PublishPage("About");
            // SavePage stores a draft, so one published page and one saved page give the totals 2,
            // 1 and 1.
            Admin.SavePage("Contact", "text").Wait();
            Assert.Equal((2, 1, 1), (Admin.TotalPage, Admin.TotalPublishPage, Admin.TotalPageDraft));
        }

        [Fact]
        public void ListsPages()
        {
            PublishPage("About");
            Admin.SavePage("Contact", "text").Wait();
            // Contact was added after About, and the expected order puts it first.
            Assert.Equal(new[] { "Contact", "About" }, Admin.GetAllPage().Result.Select(x => x.PageName));
            Assert.Equal("About", Assert.Single(Admin.GetPublishPage().Result).PageName);
            // Only the saved page is unpublished, and its Type reads "Draft".
            Assert.Equal("Draft", Assert.Single(Admin.GetUnPublishPage().Result).Type);
        }

        [Fact]
        public void FindsPagesByDayAndTitle()
        {
            PublishPage("About Us");
            PublishPage("Contact");
            Assert.Equal(2, Admin.GetPageByDate(Today).Result.Count());
            // Dates are passed as strings, and a day with no pages gives an empty result.
            Assert.Empty(Admin.GetPageByDate("2000-01-01").Result);
            // The lowercase "us" still finds "About Us", so the name search must match parts of
            // titles regardless of case.
            Assert.Equal("About Us", Assert.Single(Admin.GetPageByName("us").Result).PageName);
        }

        [Fact]
        public void UpdatesPage()
        {
            var id = PublishPage("About");
            // The last argument sets IsDraft, which the assertion below reads back as true.
            Admin.UpdatePage(id, "Team", "new", true).Wait();
            var page = Admin.GetPage(id).Result;
            Assert.Equal(("Team", "new", true), (page.Title, page.Content, page.IsDraft));
        }

        [Fact]
        public void UnPublishReturnsRefreshedList()
        {
            var first = PublishPage("First");
            var second = PublishPage("Second");
            // The single-id overload returns the whole list: Second stays "Publish", and First,
            // now a draft, is listed after it.
            Assert.Equal("Publish Draft", string.Join(" ", Admin.UnPublishPage(first).Result.Select(x => x.Type)));
            Assert.All(Admin.UnPublishPage(new[] { first, second }).Result, x => Assert.Equal("Draft", x.Type));
        }

        [Fact]
        public void DeleteRemovesPageAndEmbeddedFiles()
        {
            Directory.CreateDirectory(Wwwroot(""));
            File.WriteAllText(Wwwroot("map.png"), "png");
            // The page body links the image through an img src path rooted at the site.
            var id = PublishPage("Map", "<img src='/map.png'>");
            var other = PublishPage("Other");
            Assert.Equal(other, Assert.Single(Admin.DeletePage(id).Result).PageId);
            // Deleting the page must also remove the file that its img tag points to.
            Assert.False(File.Exists(Wwwroot("map.png")));
            // The array overload returns the remaining pages, which is empty once the last one is
            // gone.
            Assert.Empty(Admin.DeletePage(new[] { other }).Result);
        }
    }

    public class CommentTests : AdminTest
    {
        [Fact]
        public void AddReturnsListWithComment()
        {
            var comment = Assert.Single(Admin.AddComment(PublishPost("Hello"), "Bob", "Nice").Result);
            // Label and PostTitle come from the post that PublishPost created; this test expects
            // the label "News".
            Assert.Equal(("Bob", "Nice", "News", "Hello"), (comment.Name, comment.Content, comment.Label, comment.PostTitle));
        }

        [Fact]
        public void ListsCommentsAndFindsThemByDay()
        {
            var id = PublishPost("Hello", "post body");
            Admin.AddComment(id, "Bob", "Nice").Wait();
            Admin.AddComment(id, "Eve", new string('y', 200)).Wait();
            // Eve's 200-character message is cut to 154 characters in this list. Bob's "Nice"
            // keeps its 4, and Eve comes first because she was added last.
            Assert.Equal(new[] { 154, 4 }, Admin.GetComments().Result.Select(x => x.Message.Length));
            Assert.Equal("Nice", Admin.GetCommentByDate(Today).Result.Single(x => x.Name == "Bob").Message);
            Assert.Empty(Admin.GetCommentByDate("2000-01-01").Result);
        }

        [Fact]
        public void DeleteReturnsListWithoutDeleted()
        {
            var id = PublishPost("Hello");
            Admin.AddComment(id, "Bob", "Nice").Wait();
            // AddComment returns the full comment list, so Bob's id can be taken from the result
            // of adding Eve's comment.
            var bob = Admin.AddComment(id, "Eve", "Good").Result.Single(x => x.Name == "Bob").CommentId;
            // DeleteComment takes post ids and comment ids as separate arrays, and it returns the
            // comments that remain.
            Assert.Equal("Eve", Assert.Single(Admin.DeleteComment(new[] { id }, new[] { bob }).Result).Name);
        }
    }
}
