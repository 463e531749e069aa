/*
 * Manages blog posts through their labels. Each post is created together with one Label that
 * refers to it, and reads return Label objects with Post loaded, newest post first. Filters,
 * lookups and searches run in memory over that full list. Every edit to an existing post goes
 * through Change, which loads the label and post by PostId, applies the edit, saves and raises the
 * given event. Delete also removes the post's comments in the same save.
 */
using DordStream.Configuration;
using Microsoft.EntityFrameworkCore;

namespace DordStream
{
    /// <summary>
    /// Events carry the Label whose post was affected.
    /// </summary>
    public interface IPostService
    {
        event EventHandler<ValueEventArgs<Label>> OnDelete;
        event EventHandler<ValueEventArgs<Label>> OnUnPublish;
        event EventHandler<ValueEventArgs<Label>> OnUpdate;
        Task<IEnumerable<Label>> Get();
        Task<IEnumerable<Label>> Get(Func<Label, bool> predicate);
        Task<Label> Get(string postId);
        Task Publish(string labelName, string author, string title, string content);
        Task UnPublish(string labelName, string author, string title, string content);
        Task UnPublish(string postId);
        Task UnPublish(IEnumerable<string> postIds);
        Task Update(string postId, string labelName, string title, string content, string author, bool isDraft);
        Task UpdateLabelName(string postId, string labelName);
        Task UpdateLabelName(IEnumerable<string> postIds, string labelName);
        Task Delete(string postId);
        Task Delete(IEnumerable<string> postIds);
        Task<IEnumerable<Label>> Search(DateTime date);
        Task<IEnumerable<Label>> Search(string title);
    }

    public class PostService : IPostService
    {
        private IConfiguration _Configuration;

        public event EventHandler<ValueEventArgs<Label>> OnDelete;
        public event EventHandler<ValueEventArgs<Label>> OnUnPublish;
        public event EventHandler<ValueEventArgs<Label>> OnUpdate;

        public PostService(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        public Task<IEnumerable<Label>> Get()
        {
            using var context = new DordStreamContext(_Configuration);
            // Include is needed because callers read x.Post after the context is disposed. The
            // order follows the post's date, not anything on the label.
            return Task.FromResult<IEnumerable<Label>>(context.Labels.Include(x => x.Post)
                .OrderByDescending(x => x.Post.PostedDate).ToList());
        }

        public Task<IEnumerable<Label>> Get(Func<Label, bool> predicate)
        {
            return Task.FromResult(Get().Result.Where(predicate));
        }

        public Task<Label> Get(string postId)
        {
            // Returns null when no label's post has this id.
            return Task.FromResult(Get().Result.FirstOrDefault(x => x.Post.PostId == postId));
        }

        private Task Add(string labelName, string author, string title, string content, bool isDraft)
        {
            using var context = new DordStreamContext(_Configuration);
            // Adding the label also inserts the new Post it references, in the same SaveChanges.
            context.Labels.Add(new Label
            {
                Name = labelName,
                Post = new Post
                {
                    PostId = Guid.NewGuid().ToString(),
                    Title = title,
                    Content = content,
                    Author = author,
                    PostedDate = DateTime.Now,
                    IsDraft = isDraft
                }
            });
            context.SaveChanges();
            return Task.CompletedTask;
        }

        public Task Publish(string labelName, string author, string title, string content)
        {
            return Add(labelName, author, title, content, false);
        }

        public Task UnPublish(string labelName, string author, string title, string content)
        {
            // Creates a new draft post; it does not touch existing posts.
            return Add(labelName, author, title, content, true);
        }

        private Task Change(string postId, Action<DordStreamContext, Label> change, EventHandler<ValueEventArgs<Label>> handler)
        {
            using var context = new DordStreamContext(_Configuration);
            // Single throws if no label, or more than one, refers to this PostId, and nothing is
            // saved in that case.
            var label = context.Labels.Include(x => x.Post).Single(x => x.Post.PostId == postId);
            change(context, label);
            context.SaveChanges();
            // The event fires only after SaveChanges, with the label and its post as they were
            // changed.
            handler?.Invoke(this, new ValueEventArgs<Label> { Value = label });
            return Task.CompletedTask;
        }

        public Task UnPublish(string postId)
        {
            // Only the draft flag changes; the title, content and label name stay as they were.
            return Change(postId, (context, x) => x.Post.IsDraft = true, OnUnPublish);
        }

        public Task UnPublish(IEnumerable<string> postIds)
        {
            return Task.WhenAll(postIds.Select(x => UnPublish(x)));
        }

        public Task Update(string postId, string labelName, string title, string content, string author, bool isDraft)
        {
            // Passes no handler, so a full update raises no event, whereas UpdateLabelName raises
            // OnUpdate.
            return Change(postId, (context, x) =>
            {
                x.Name = labelName;
                x.Post.Title = title;
                x.Post.Content = content;
                x.Post.Author = author;
                x.Post.IsDraft = isDraft;
            }, null);
        }

        public Task UpdateLabelName(string postId, string labelName)
        {
            return Change(postId, (context, x) => x.Name = labelName, OnUpdate);
        }

        public Task UpdateLabelName(IEnumerable<string> postIds, string labelName)
        {
            // Applies the same label to each id in turn. An unknown id throws and stops the rest,
            // and the posts before it stay renamed.
            return Task.WhenAll(postIds.Select(x => UpdateLabelName(x, labelName)));
        }

        public Task Delete(string postId)
        {
            return Change(postId, (context, x) =>
            {
                // Comments are matched by the post's numeric Id. All three removals go to the
                // database in one SaveChanges, so none of them is saved if that save fails.
                context.Comments.RemoveRange(context.Comments.Where(y => y.Post.Id == x.Post.Id));
                context.Remove(x);
                // The post is removed together with its label.
                context.Remove(x.Post);
            }, OnDelete);
        }

        public Task Delete(IEnumerable<string> postIds)
        {
            return Task.WhenAll(postIds.Select(x => Delete(x)));
        }

        public Task<IEnumerable<Label>> Search(DateTime date)
        {
            // Matches posts from the same calendar day as date, ignoring the time.
            return Get(x => x.Post.PostedDate.Date == date.Date);
        }

        public Task<IEnumerable<Label>> Search(string title)
        {
            // Case-insensitive substring match on the post title.
            return Get(x => x.Post.Title.Contains(title, StringComparison.OrdinalIgnoreCase));
        }
    }
}
