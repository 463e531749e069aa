/*
 * Flat display records for posts, pages, comments and messages. They hold preformatted strings
 * such as dates, first letters and links rather than entities. The example program prints
 * ViewPost's Type, Name, Title, Comments and FormattedDate, and the tests read ViewMessage's
 * Title, FromName and Type.
 */
namespace DordStream
{
    public class ViewPost
    {
        public string Title { get; set; }
        public string TitleFirstLetter { get; set; }
        public string Name { get; set; }
        public string TitleLink { get; set; }
        public string FormattedDate { get; set; }
        public string PostId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// A count of the post's comments, not the comments themselves.
        /// </summary>
        public int Comments { get; set; }
    }

    public class ViewPage
    {
        public string PageName { get; set; }
        public string TitleLink { get; set; }
        public string TitleFirstLetter { get; set; }
        public string FormattedDate { get; set; }
        public string PageId { get; set; }
        public string Type { get; set; }
    }

    public class ViewComment
    {
        public string Name { get; set; }
        public string NameFirstLetter { get; set; }
        public string FormattedDate { get; set; }
        public string CommentId { get; set; }
        public string PostId { get; set; }
        public string PostTitle { get; set; }
        public string Message { get; set; }
        public string Content { get; set; }
        public string Label { get; set; }
        public string TitleLink { get; set; }
    }

    public class ViewMessage
    {
        public string FromName { get; set; }
        /// <summary>
        /// In the tests this holds the mail status name, such as Draft.
        /// </summary>
        public string Type { get; set; }
        public string Title { get; set; }
        public string FormattedDate { get; set; }
    }
}
