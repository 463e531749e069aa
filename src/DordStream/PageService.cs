/*
 * Creates, edits, unpublishes, deletes and searches static pages. Every read loads all pages into
 * memory, newest first, and filters there, and every write opens its own context. Change is the
 * shared edit path: it loads the page by PageId, applies an action, saves, then raises the given
 * event with the page. Publish and UnPublish(title, content) both create new pages and differ only
 * in the draft flag, while Unpublish(pageId) changes an existing page.
 */
using DordStream.Configuration;

namespace DordStream
{
    public class PageService
    {
        private IConfiguration _Configuration;

        public event EventHandler<ValueEventArgs<Page>> OnDelete;
        public event EventHandler<ValueEventArgs<Page>> OnUnPublish;

        public PageService(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        public Task<IEnumerable<Page>> Get()
        {
            using var context = new DordStreamContext(_Configuration);
            return Task.FromResult<IEnumerable<Page>>(context.Pages.OrderByDescending(x => x.PageDate).ToList());
        }

        /// <summary>
        /// The predicate runs in memory after all pages have been loaded.
        /// </summary>
        public Task<IEnumerable<Page>> Get(Func<Page, bool> predicate)
        {
            return Task.FromResult(Get().Result.Where(predicate));
        }

        public Task<Page> Get(string pageId)
        {
            // Returns null when no page has this id.
            return Task.FromResult(Get().Result.FirstOrDefault(x => x.PageId == pageId));
        }

        private Task Add(string title, string content, bool isDraft)
        {
            using var context = new DordStreamContext(_Configuration);
            context.Pages.Add(new Page
            {
                PageId = Guid.NewGuid().ToString(),
                Title = title,
                Content = content,
                PageDate = DateTime.Now,
                IsDraft = isDraft
            });
            context.SaveChanges();
            return Task.CompletedTask;
        }

        public Task Publish(string title, string content)
        {
            return Add(title, content, false);
        }

        public Task UnPublish(string title, string content)
        {
            // Creates a new draft page; it does not change any existing page.
            return Add(title, content, true);
        }

        private Task Change(string pageId, Action<DordStreamContext, Page> change, EventHandler<ValueEventArgs<Page>> handler)
        {
            using var context = new DordStreamContext(_Configuration);
            // Single throws for an unknown id before any change is saved or any event is raised.
            var page = context.Pages.Single(x => x.PageId == pageId);
            change(context, page);
            context.SaveChanges();
            // The handler receives the page after the save, so for Delete the page is already gone
            // from the database.
            handler?.Invoke(this, new ValueEventArgs<Page> { Value = page });
            return Task.CompletedTask;
        }

        public Task Unpublish(string pageId)
        {
            return Change(pageId, (context, x) => x.IsDraft = true, OnUnPublish);
        }

        public Task Unpublish(IEnumerable<string> pageIds)
        {
            // Each Unpublish call runs Change synchronously as WhenAll enumerates the ids. An
            // unknown id therefore throws partway through, and the pages before it stay
            // unpublished.
            return Task.WhenAll(pageIds.Select(x => Unpublish(x)));
        }

        public Task Update(string pageId, string title, string content, bool isDraft)
        {
            // Passes no handler, so a general update raises no event.
            return Change(pageId, (context, x) =>
            {
                x.Title = title;
                x.Content = content;
                x.IsDraft = isDraft;
            }, null);
        }

        public Task Delete(string pageId)
        {
            return Change(pageId, (context, x) => context.Remove(x), OnDelete);
        }

        public Task Delete(IEnumerable<string> pageIds)
        {
            return Task.WhenAll(pageIds.Select(x => Delete(x)));
        }

        public Task<IEnumerable<Page>> Search(string title)
        {
            // Case-insensitive substring match on the title.
            return Get(x => x.Title.Contains(title, StringComparison.OrdinalIgnoreCase));
        }

        public Task<IEnumerable<Page>> Search(DateTime date)
        {
            return Get(x => x.PageDate.Date == date.Date);
        }
    }
}
