/*
 * Stores and queries blog comments attached to posts. Each call opens and disposes its own
 * DordStreamContext, so the comments it returns are detached from any context. Get loads every
 * comment with its Post, newest first. Get(postId) and Search filter that list in memory. Add
 * links the new comment to an existing post, saves it and then raises OnPublish. The methods do
 * their work synchronously and return tasks that have already completed.
 */
using DordStream.Configuration;
using Microsoft.EntityFrameworkCore;

namespace DordStream
{
    public interface ICommentServices
    {
        event EventHandler<ValueEventArgs<Comment>> OnPublish;
        Task<IEnumerable<Comment>> Get();
        Task<IEnumerable<Comment>> Get(string postId);
        Task Add(string postId, string name, string message);
        Task Delete(IEnumerable<string> commentIds, IEnumerable<string> postIds);
        Task<IEnumerable<Comment>> Search(DateTime date);
    }

    public class CommentService : ICommentServices
    {
        private IConfiguration _Configuration;

        public event EventHandler<ValueEventArgs<Comment>> OnPublish;

        public CommentService(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        public Task<IEnumerable<Comment>> Get()
        {
            using var context = new DordStreamContext(_Configuration);
            // Include loads the Post navigation so callers can still read x.Post after the context
            // is disposed. ToList materializes the results before disposal.
            return Task.FromResult<IEnumerable<Comment>>(context.Comments.Include(x => x.Post)
                .OrderByDescending(x => x.CommemtDate).ToList());
        }

        public Task<IEnumerable<Comment>> Get(string postId)
        {
            return Task.FromResult(Get().Result.Where(x => x.Post.PostId == postId));
        }

        public Task Add(string postId, string name, string message)
        {
            using var context = new DordStreamContext(_Configuration);
            var comment = new Comment
            {
                CommentId = Guid.NewGuid().ToString(),
                Name = name,
                Content = message,
                CommemtDate = DateTime.Now,
                Post = context.Posts.Single(x => x.PostId == postId)
            };
            context.Comments.Add(comment);
            context.SaveChanges();
            // Raised only after SaveChanges has succeeded. The handlers run on the caller's thread
            // before the task is returned.
            OnPublish?.Invoke(this, new ValueEventArgs<Comment> { Value = comment });
            return Task.CompletedTask;
        }

        public Task Delete(IEnumerable<string> commentIds, IEnumerable<string> postIds)
        {
            using var context = new DordStreamContext(_Configuration);
            // A comment is removed only when both its id and its post's id are listed. For
            // example, comment c1 on post p1, with commentIds [c1] and postIds [p2], is kept.
            context.Comments.RemoveRange(context.Comments
                .Where(x => commentIds.Contains(x.CommentId) && postIds.Contains(x.Post.PostId)));
            context.SaveChanges();
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Comment>> Search(DateTime date)
        {
            // Compares calendar days only, so a comment made at any time of day matches a date
            // value that falls on that same day.
            return Task.FromResult(Get().Result.Where(x => x.CommemtDate.Date == date.Date));
        }
    }
}
