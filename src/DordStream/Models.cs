/*
 * Defines the entity types and small carrier types. Seven entity types are the tables of
 * DordStreamContext, each keyed by an integer Id. Layout, Template, FileModel and ValueEventArgs
 * are not stored in the database.
 */
namespace DordStream
{
    /// <summary>
    /// PostId is the GUID string that the services use to find a post, while Id is the database
    /// key. IsDraft false means the post is published.
    /// </summary>
    public class Post
    {
        public int Id { get; set; }
        public string PostId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Author { get; set; }
        public DateTime PostedDate { get; set; }
        public bool IsDraft { get; set; }
    }

    /// <summary>
    /// Pairs a label name with one Post. PostService creates one label per post and reaches each
    /// post through its label.
    /// </summary>
    public class Label
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Post Post { get; set; }
    }

    public class Page
    {
        public int Id { get; set; }
        public string PageId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime PageDate { get; set; }
        public bool IsDraft { get; set; }
    }

    /// <summary>
    /// Belongs to a single post through Post. PostService removes a post's comments in the same
    /// save as the post itself.
    /// </summary>
    public class Comment
    {
        public int Id { get; set; }
        public string CommentId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public DateTime CommemtDate { get; set; }
        public Post Post { get; set; }
    }

    /// <summary>
    /// Handled by name through EmailService. Draft has the value 0 and Sent has the value 1.
    /// </summary>
    public enum MailStatus
    {
        Draft,
        Sent
    }

    public class Mail
    {
        public int Id { get; set; }
        public string FromName { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime MessageDate { get; set; }
        public MailStatus Status { get; set; }
    }

    public class Subscriber
    {
        public int Id { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// ParentTagName groups widgets into layout areas, and the row Id sets their order within a
    /// group.
    /// </summary>
    public class Widget
    {
        public int Id { get; set; }
        public string ParentTagName { get; set; }
        public string TagName { get; set; }
        public string WidgetName { get; set; }
    }

    /// <summary>
    /// Keyed by ParentTagName. Each list is in ascending Id order, as WidgetService builds it.
    /// </summary>
    public class Layout
    {
        public Dictionary<string, List<Widget>> Widgets { get; set; }
    }

    public class Template
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// Describes one file in wwwroot. Category is the extension without its dot, and Date is the
    /// last write time.
    /// </summary>
    public class FileModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string Category { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Carries the affected entity to event handlers.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public T Value { get; set; }
    }
}
