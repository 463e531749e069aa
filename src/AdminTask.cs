/*
 * Exposes admin operations over posts, pages, comments, mail, templates, widgets and media files
 * by forwarding each call to a service object built from one shared configuration. Every public
 * member blocks on its service call with Wait or Result and hands back an already completed task,
 * so callers awaiting these methods gain no concurrency. Listing methods share four private
 * mappers that filter a service's records, cap them at MaxCount and project them into view rows.
 * Several mutating methods first subscribe to a service event and collect the refreshed list
 * inside the handler, so their result depends on that event being raised during the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DordStream;
using DordStream.Configuration;
using DordStream.Extension;

namespace DordStreamAdmin
{
    /// <summary>
    /// Each instance creates and owns its own service objects in the constructor, so two instances
    /// do not share service state held in those objects.
    /// </summary>
    public class AdminTask : IAdmin
    {
        private IConfiguration Configuration { get; }

        private IPostService _PostService;
        private ICommentServices _CommentServices;
        private PageService _PageService;
        private MailService _MailService;
        private TemplateService _TemplateService;
        private IWidgetService _WidgetService;
        private IFileService _FileService;


        /// <summary>
        /// Read and parsed on every access rather than cached; a missing or non-numeric "MaxCount"
        /// setting makes int.Parse throw at the first list request, not at construction.
        /// </summary>
        private int MaxCount => int.Parse(Configuration["MaxCount"]);
        /// <summary>
        /// Counts records whose Id is greater than zero, blocking on the query; the draft and
        /// published counts below split the same set by the IsDraft flag.
        /// </summary>
        public int TotalPost => _PostService.Get(x => x.Id > 0).Result.Count();

        public int TotalPostDraft =>
            _PostService.Get(x => x.Post.IsDraft.Equals(true)).Result.Count();

        public int TotalPublishPost =>
            _PostService.Get(x => x.Post.IsDraft.Equals(false)).Result.Count();


        public int TotalPage => _PageService.Get(x => x.Id > 0).Result.Count();

        public int TotalPageDraft =>
            _PageService.Get(x => x.IsDraft.Equals(true)).Result.Count();

        public int TotalPublishPage =>
            _PageService.Get(x => x.IsDraft.Equals(false)).Result.Count();

        /// <summary>
        /// All seven services receive the same configuration instance, which is also kept for
        /// MaxCount and for the content root used when deleting files.
        /// </summary>
        public AdminTask(IConfiguration configuration)
        {
            Configuration = configuration;
            _PostService = new PostService(configuration);
            _CommentServices = new CommentService(configuration);
            _PageService = new PageService(configuration);
            _MailService = new MailService(configuration);
            _TemplateService = new TemplateService(configuration);
            _WidgetService = new WidgetService(configuration);
            _FileService = new FileService(configuration);
        }

        /// <summary>
        /// The service result is fetched eagerly here, but Where, Take and Select are deferred, so
        /// the mapping and the per-post comment count run only when the caller enumerates. No
        /// ordering is applied, so Take keeps the first Count posts in the order the service
        /// returns them. A title of exactly 110 characters fails the length test and goes through
        /// StringLength(110) with four dots appended; 109 characters are kept whole. For an empty
        /// title, FirstOrDefault yields the default char, which is what TitleFirstLetter then
        /// holds.
        /// </summary>
        private IEnumerable<ViewPost> GetPostValue(Func<Label, bool> func, int Count)
        {
            return _PostService.Get().Result.Where(func).Take(Count).Select(x => new ViewPost
            {
                Title = x.Post.Title.Length < 110
                    ? x.Post.Title
                    : x.Post.Title.StringLength(110) + "....",
                TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                Name = x.Name,
                TitleLink = x.Post.Title.StringLength(30),
                FormattedDate = x.Post.PostedDate.ToLongDateString(),
                PostId = x.Post.PostId,
                Type = x.Post.IsDraft?"Draft":"Publish",
                Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
            });
        }

        /// <summary>
        /// Sorts by PageDate newest first before Take, so Count keeps the most recent pages; the
        /// projection stays deferred until enumeration.
        /// </summary>
        private IEnumerable<ViewPage> GetPageValue(Func<Page, bool> func, int Count)
        {
            return _PageService.Get().Result.Where(func).OrderByDescending(x=>x.PageDate).Take(Count).Select(x => new ViewPage
            {
                PageName = x.Title,
                TitleLink = x.Title.StringLength(30),
                TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                FormattedDate = x.PageDate.ToLongDateString(),
                PageId = x.PageId,
                Type = x.IsDraft?"Draft":"Publish"
            });
        }

        /// <summary>
        /// Newest comments first, capped at Count. Each row triggers a GetPost lookup for its
        /// Label, so enumerating N comments makes N post queries. The message test is strictly
        /// greater than 150, so a 150-character comment is kept whole while 151 characters are cut
        /// with four dots appended; Content always holds the full text.
        /// </summary>
        private IEnumerable<ViewComment> GetCommentValue(Func<Comment, bool> func, int Count)
        {
            return _CommentServices.Get().Result.Where(func).OrderByDescending(x=>x.CommemtDate).Take(Count).Select(x => new ViewComment
            {
                Name = x.Name,
                NameFirstLetter = x.Name?.FirstOrDefault().ToString(),
                FormattedDate = x.CommemtDate.ToLongDateString(),
                CommentId = x.CommentId,
                PostId = x.Post.PostId,
                PostTitle = x.Post.Title,
                Message = x.Content.Length > 150 ? x.Content.StringLength(150) + "...." : x.Content,
                Content = x.Content,
                Label = GetPost(x.Post.PostId).Result.Name,
                TitleLink = x.Post.Title.StringLength(30)
            });
        }

        /// <summary>
        /// Type comes from the mailStatus argument, not from each mail, so every row in one result
        /// carries the same Type.
        /// </summary>
        private IEnumerable<ViewMessage> GetMessageValue(Func<Mail, bool> func, int Count,
            MailStatus mailStatus)
        {
            return _MailService.Get(mailStatus).Result.Where(func).OrderByDescending(x=>x.MessageDate).Take(Count).Select(x => new ViewMessage
            {
                FromName = x.FromName,
                Type = EmailService.GetMailStatus(mailStatus),
                Title = x.Subject,
                FormattedDate = x.MessageDate.ToLongDateString()
            });
        }

        /// <summary>
        /// Waits for the label update to finish, then returns a fresh MaxCount-capped list of posts
        /// with Id above zero.
        /// </summary>
        public Task<IEnumerable<ViewPost>> ApplyLabel(IEnumerable<string> postId, string LabelName)
        {
            _PostService.UpdateLabelName(postId, LabelName).Wait();
            return Task.FromResult(GetPostValue(x => x.Post.Id > 0,MaxCount));
        }

        /// <summary>
        /// The list is filled only by the OnUpdate handler, which is attached before the update so
        /// it can run during it; if the event is not raised inside UpdateLabelName, the caller
        /// receives the empty list created here.
        /// </summary>
        public Task<IEnumerable<ViewPost>> ApplyLabel(string postId, string LabelName)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            _PostService.OnUpdate += (sender, args) =>
            {
                viewPosts = GetPostValue(x=>x.Post.Id > 0,MaxCount);
            };
            _PostService.UpdateLabelName(postId, LabelName).Wait();
            return Task.FromResult(viewPosts);
        }

        /// <summary>
        /// Deletes local copies of the files an HTML body links to. Only the last segment of each
        /// URL survives FileInfo.Name, so a link such as "/uploads/a.png" resolves to wwwroot/a.png
        /// under the content root, and subfolders in the link are ignored. Null or empty content
        /// and a null URL list are skipped.
        /// </summary>
        private void DeleteFileFromServer(string HtmlContent)
        {
            if (!string.IsNullOrEmpty(HtmlContent))
            {
                var all = HtmlDocument.CreateFromHtmlContent(HtmlContent, false).GetAllUrls();
                if (all != null)
                {
                    foreach (var url in all)
                    {
                        var fileInfo = new FileInfo(url);
                        var combine = Path.Combine(Path.Combine(Configuration.HostEnvironment.ContentRootPath, "wwwroot"),
                            fileInfo.Name);
                        _FileService.DeleteFileFromUrl(combine).Wait();
                    }
                }
            }
        }

        /// <summary>
        /// On OnDelete the handler removes the files linked from the deleted post's content, then
        /// rebuilds the list; without the event firing during Delete, the empty list is returned
        /// and no files are removed here.
        /// </summary>
        public Task<IEnumerable<ViewPost>> DeletePost(string postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            _PostService.OnDelete += (sender, args) =>
            {
                if (args.Value.Post != null)
                {
                    DeleteFileFromServer(args.Value.Post.Content);
                }
                viewPosts = GetPostValue(x=>x.Post.Id > 0,MaxCount);
            };
            _PostService.Delete(postId).Wait();
            return Task.FromResult(viewPosts);
        }

        /// <summary>
        /// The handler may run once per deleted post; each run reassigns viewPosts, so the last
        /// run's list is returned.
        /// </summary>
        public Task<IEnumerable<ViewPost>> DeletePost(IEnumerable<string> postIds)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            _PostService.OnDelete += (sender, args) =>
            {
                if (args.Value.Post != null)
                {
                    DeleteFileFromServer(args.Value.Post.Content);
                }

                viewPosts = GetPostValue(x=>x.Post.Id > 0,MaxCount);
            };
            _PostService.Delete(postIds).Wait();
            return Task.FromResult(viewPosts);
        }

        public Task<IEnumerable<ViewPost>> GetAllPost()
        {
            return Task.FromResult(GetPostValue(x=>x.Post.Id > 0,MaxCount));
        }

        /// <summary>
        /// DateTime.Parse uses the current culture and throws FormatException for text it cannot
        /// read. Unlike GetPostValue, results are not capped by MaxCount, the title limit is 120
        /// characters, and TitleLink is left unset.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetPostByDate(string date)
        {
            var datetime = DateTime.Parse(date);
            return Task.FromResult(_PostService.Search(datetime).Result.OrderByDescending(x=>x.Post.PostedDate).Select(x=>new ViewPost()
            {
                Title = x.Post.Title.Length < 120
                    ? x.Post.Title
                    : x.Post.Title.StringLength(120) + "....",
                TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                Name = x.Name,
                FormattedDate = x.Post.PostedDate.ToLongDateString(),
                PostId = x.Post.PostId,
                Type = x.Post.IsDraft?"Draft":"Publish",
                Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
            }));
        }

        public Task<IEnumerable<ViewPost>> GetPublishPost()
        {
            return Task.FromResult(GetPostValue(x=>x.Post.IsDraft.Equals(false),MaxCount));
        }

        public Task<IEnumerable<ViewPost>> GetUnPublishPost()
        {
            return Task.FromResult(GetPostValue(x=>x.Post.IsDraft.Equals(true),MaxCount));
        }

        /// <summary>
        /// The service takes label, author, title, content, a different order from this method's
        /// parameters, so keep the mapping when editing either side.
        /// </summary>
        public Task PublishPost(string LableName, string Title, string Content, string Author)
        {
            _PostService.Publish(LableName,Author,Title,Content).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes the same arguments as PublishPost but to the service's UnPublish overload.
        /// </summary>
        public Task SavePost(string LableName, string Title, string Content, string Author)
        {
            _PostService.UnPublish(LableName,Author,Title,Content).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the list only if OnUnPublish fires while UnPublish runs; otherwise the empty
        /// list.
        /// </summary>
        public Task<IEnumerable<ViewPost>> UnPublishPost(string postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            _PostService.OnUnPublish += (sender, args) =>
            {
                viewPosts = GetPostValue(x=>x.Post.Id > 0,MaxCount);
            };
            _PostService.UnPublish(postId).Wait();
            return Task.FromResult(viewPosts);
        }

        /// <summary>
        /// Same event pattern as the single-id version; when the handler runs several times the
        /// last list wins.
        /// </summary>
        public Task<IEnumerable<ViewPost>> UnPublishPost(IEnumerable<string> postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            _PostService.OnUnPublish += (sender, args) =>
            {
                viewPosts = GetPostValue(x=>x.Post.Id > 0,MaxCount);
            };
            _PostService.UnPublish(postId).Wait();
            return Task.FromResult(viewPosts);
        }

        public Task PublishPage(string PageName, string Content)
        {
            _PageService.Publish(PageName,Content).Wait();
            return Task.CompletedTask;
        }

        public Task SavePage(string PageName, string Content)
        {
            _PageService.UnPublish(PageName, Content).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The three page list methods differ only in the filter: IsDraft false, Id above zero, or
        /// IsDraft true.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPublishPage()
        {
            return Task.FromResult(GetPageValue(x=>x.IsDraft.Equals(false),MaxCount));
        }

        public Task<IEnumerable<ViewPage>> GetAllPage()
        {
            return Task.FromResult(GetPageValue(x=>x.Id > 0,MaxCount));
        }

        public Task<IEnumerable<ViewPage>> GetUnPublishPage()
        {
            return Task.FromResult(GetPageValue(x=>x.IsDraft.Equals(true),MaxCount));
        }

        /// <summary>
        /// Uncapped and newest first; TitleLink is not set on these rows, unlike GetPageValue.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPageByDate(string date)
        {
            var datetime = DateTime.Parse(date);
            return Task.FromResult(_PageService.Search(datetime).Result.OrderByDescending(x=>x.PageDate).Select(x=>new ViewPage()
            {
                PageName = x.Title,
                TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                FormattedDate = x.PageDate.ToLongDateString(),
                PageId = x.PageId,
                Type = x.IsDraft?"Draft":"Publish"
            }));
        }

        /// <summary>
        /// args.Value is the deleted page itself, so its Content drives the file cleanup before the
        /// page list is rebuilt.
        /// </summary>
        public Task<IEnumerable<ViewPage>> DeletePage(string pageId)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            _PageService.OnDelete += (sender, args) =>
            {
                if (args.Value != null)
                {
                    DeleteFileFromServer(args.Value.Content);
                }
                viewPages = GetPageValue(x=>x.Id > 0,MaxCount);
            };
            _PageService.Delete(pageId).Wait();
            return Task.FromResult(viewPages);
        }

        public Task<IEnumerable<ViewPage>> DeletePage(IEnumerable<string> pageIds)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            _PageService.OnDelete += (sender, args) =>
            {
                if (args.Value != null)
                {
                    DeleteFileFromServer(args.Value.Content);
                }

                viewPages = GetPageValue(x=>x.Id > 0,MaxCount);
            };
            _PageService.Delete(pageIds).Wait();
            return Task.FromResult(viewPages);
        }

        /// <summary>
        /// Depends on OnUnPublish firing during Unpublish for a non-empty result.
        /// </summary>
        public Task<IEnumerable<ViewPage>> UnPublishPage(string pageId)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            _PageService.OnUnPublish += (sender, args) =>
            {
                viewPages = GetPageValue(x=>x.Id > 0,MaxCount);
            };
            _PageService.Unpublish(pageId).Wait();
            return Task.FromResult(viewPages);
        }

        /// <summary>
        /// Unlike the single-id overload, no event is used: the list is built directly after the
        /// service call completes.
        /// </summary>
        public Task<IEnumerable<ViewPage>> UnPublishPage(IEnumerable<string> pageId)
        {
            _PageService.Unpublish(pageId).Wait();
            return Task.FromResult(GetPageValue(x=>x.Id > 0,MaxCount));
        }

        public Task<Label> GetPost(string postId)
        {
            return Task.FromResult(_PostService.Get(postId).Result);
        }

        public Task UpdatePost(string PostId, string LabelName, string Title, string Content, string Author, bool isDraft)
        {
            _PostService.Update(PostId,LabelName,Title,Content,Author,isDraft).Wait();
            return Task.CompletedTask;
        }

        public Task<Page> GetPage(string pageId)
        {
            return Task.FromResult(_PageService.Get(pageId).Result);
        }

        public Task UpdatePage(string PageId, string PageName, string Content,bool isDraft)
        {
            _PageService.Update(PageId,PageName,Content,isDraft).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The service receives comment ids first and post ids second, the reverse of this method's
        /// parameter order.
        /// </summary>
        public Task<IEnumerable<ViewComment>> DeleteComment(IEnumerable<string> PostIds, IEnumerable<string> CommentIds)
        {
            _CommentServices.Delete(CommentIds,PostIds).Wait();
            return Task.FromResult(GetCommentValue(x=>x.Id > 0,MaxCount));
        }

        /// <summary>
        /// Rows carry no Label, Content or TitleLink and are neither sorted nor capped, unlike
        /// GetCommentValue.
        /// </summary>
        public Task<IEnumerable<ViewComment>> GetCommentByDate(string Date)
        {
            var datetime = DateTime.Parse(Date);
            return Task.FromResult(_CommentServices.Search(datetime).Result.Select(x=>new ViewComment()
            {
                Name = x.Name,
                NameFirstLetter = x.Name?.FirstOrDefault().ToString(),
                FormattedDate = x.CommemtDate.ToLongDateString(),
                CommentId = x.CommentId,
                PostId = x.Post.PostId,
                PostTitle = x.Post.Title,
                Message = x.Content.Length > 150 ? x.Content.StringLength(150) + "...." : x.Content,
            }));
        }

        /// <summary>
        /// The refreshed comment list is captured only if OnPublish fires while Add runs.
        /// </summary>
        public Task<IEnumerable<ViewComment>> AddComment(string PostId, string Name, string Message)
        {
            IEnumerable<ViewComment> viewComments = new List<ViewComment>();
            _CommentServices.OnPublish += (sender, args) =>
            {
                viewComments = GetCommentValue(x=>x.Id > 0,MaxCount);
            };
            _CommentServices.Add(PostId, Name, Message).Wait();
            return Task.FromResult(viewComments);
        }

        public Task SaveMessage(string To, string Subject, string Body)
        {
            _MailService.Save(To,Subject,Body).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both branches send to the To address first; with SubscribersEnable the subscriber
        /// mailing follows, and it is not attempted if the first send throws, because Wait rethrows
        /// the failure wrapped in an AggregateException.
        /// </summary>
        public Task SendMessage(string To, string Subject, string Message, bool SubscribersEnable)
        {
            if (SubscribersEnable)
            {
                _MailService.Send(To,Subject,Message).Wait();
                _MailService.SendSubscriber(Subject, Message).Wait();
            }
            else
            {
                _MailService.Send(To,Subject,Message).Wait();
            }
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// The mail type text is turned into a MailStatus first, and the list keeps the newest
        /// MaxCount messages of that status.
        /// </summary>
        public Task<IEnumerable<ViewMessage>> GetMessageByMailType(string mailType)
        {
            var mailstatus = EmailService.GetMailStatus(mailType);
            return Task.FromResult(GetMessageValue(x=>x.Id > 0,MaxCount,mailstatus));
        }

        /// <summary>
        /// Not capped by MaxCount; Date must be parseable by DateTime.Parse or a FormatException is
        /// thrown before any mail query runs.
        /// </summary>
        public Task<IEnumerable<ViewMessage>> SearchMessageByDate(string Date, string MailType)
        {
            var mailstatus = EmailService.GetMailStatus(MailType);
            var datetime = DateTime.Parse(Date);
            return Task.FromResult(_MailService.Search(datetime, mailstatus).Result.Select(x=>new ViewMessage()
            {
                FromName = x.FromName,
                Type = EmailService.GetMailStatus(mailstatus),
                Title = x.Subject,
                FormattedDate = x.MessageDate.ToLongDateString()
            }));
        }

        public Task<IEnumerable<ViewMessage>> GetMessage(MailStatus mailStatus)
        {
            return Task.FromResult(GetMessageValue(x=>x.Id > 0,MaxCount,mailStatus));
        }

        /// <summary>
        /// The service's Read takes the index before the status, the reverse of this method's
        /// parameters.
        /// </summary>
        public Task<Mail> GetMessage(MailStatus mailStatus, int index)
        {
            return Task.FromResult(_MailService.Read(index,mailStatus).Result);
        }

        public Task<Mail> GetMessage(string MailType, int index)
        {
            var status = EmailService.GetMailStatus(MailType);
            return Task.FromResult(_MailService.Read(index,status).Result);
        }

        /// <summary>
        /// Blocks until the template stream has been handed to the service; the stream stays owned
        /// by the caller.
        /// </summary>
        public Task AddTemplate(Stream DordStreamTemplate, string fileName)
        {
            _TemplateService.AddOperation(DordStreamTemplate,fileName).Wait();
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Template>> GetThemes()
        {
            return Task.FromResult(_TemplateService.GetThemes().Result);
        }

        public Task<Template> GetTemplate(string FileName)
        {
            return Task.FromResult(_TemplateService.GetTemplate(FileName).Result);
        }

        public Task UpdateTemplate(string FileName, string Content)
        {
            _TemplateService.UpdateTemplate(FileName,Content).Wait();
            return Task.CompletedTask;
        }

        public Task DeleteTemplate(string Name)
        {
            _TemplateService.DeleteTemplate(Name).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Apply, Update and Delete all identify a template by the name or file name passed in.
        /// </summary>
        public Task ApplyTemplate(string Name)
        {
            _TemplateService.Apply(Name).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// With a null service the null-conditional yields a completed task whose result is null
        /// rather than throwing.
        /// </summary>
        public Task<IEnumerable<Widget>> GetWidget()
        {
            return Task.FromResult(_WidgetService?.GetWidgets().Result);
        }

        public Task<Layout> GetLayout()
        {
            return Task.FromResult(_WidgetService.GetLayoutWidgets().Result);
        }

        public Task AddWidget(string parentTagName, string TagName, string WidgetName)
        {
            _WidgetService.AddWidget(parentTagName,TagName,WidgetName).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Widgets are removed by their position under the named parent tag, so indexes of later
        /// widgets may refer to different entries after a removal.
        /// </summary>
        public Task RemoveWidget(string ParentTagName, int widgetIndex)
        {
            _WidgetService.RemoveWidget(ParentTagName, widgetIndex).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Filters on Id not equal to zero, so unlike the other comment lists it also keeps records
        /// with a negative Id.
        /// </summary>
        public Task<IEnumerable<ViewComment>> GetComments()
        {
            return Task.FromResult(GetCommentValue(x=>x.Id != 0,MaxCount));
        }

        /// <summary>
        /// Search results are not capped by MaxCount; each row still costs one comment-count query,
        /// run when the caller enumerates.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetPostByName(string Name)
        {
            return Task.FromResult(_PostService.Search(Name).Result.Select(x=>new ViewPost()
            {
                Title = x.Post.Title.Length < 120
                    ? x.Post.Title
                    : x.Post.Title.StringLength(120) + "....",
                TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                Name = x.Name,
                FormattedDate = x.Post.PostedDate.ToLongDateString(),
                PostId = x.Post.PostId,
                Type = x.Post.IsDraft?"Draft":"Publish",
                Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
            }));
        }

        /// <summary>
        /// Uncapped and unsorted; rows lack TitleLink.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPageByName(string PageName)
        {
            return Task.FromResult(_PageService.Search(PageName).Result.Select(x=>new ViewPage()
            {
                PageName = x.Title,
                TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                FormattedDate = x.PageDate.ToLongDateString(),
                PageId = x.PageId,
                Type = x.IsDraft?"Draft":"Publish"
            }));
        }

        public Task AddMedia(Stream sourceStream, string fileNameWithExtension)
        {
            _FileService.CreateFile(sourceStream, fileNameWithExtension).Wait();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns whatever name the file service assigns to the stored file, which callers can use
        /// to refer to the stored media.
        /// </summary>
        public Task<string> AddMediaFileName(Stream sourceStream, string fileNameWithExtension)
        {
            return Task.FromResult(_FileService.CreateFileName(sourceStream, fileNameWithExtension).Result);
        }

        /// <summary>
        /// The URL goes to the file service as given, unlike DeleteFileFromServer, which rebuilds a
        /// wwwroot path from the file name.
        /// </summary>
        public Task DeleteMedia(string Url)
        {
            _FileService.DeleteFileFromUrl(Url).Wait();
            return Task.CompletedTask;
        }

        public Task DeleteMedia(IEnumerable<string> Urls)
        {
            _FileService.DeleteFilesFromUrl(Urls).Wait();
            return Task.CompletedTask;
        }

        public Task<IEnumerable<FileModel>> GetFiles()
        {
            return Task.FromResult(_FileService.GetFiles().Result);
        }

        /// <summary>
        /// Name and Category are passed through unchanged; matching rules belong to the file
        /// service.
        /// </summary>
        public Task<IEnumerable<FileModel>> GetFileByName(string Name, string Category)
        {
            return Task.FromResult(_FileService.GetFileByName(Name, Category).Result);
        }

        public Task<IEnumerable<FileModel>> GetFileByCategory(string Category)
        {
            return Task.FromResult(_FileService.GetFileByCategory(Category).Result);
        }

        /// <summary>
        /// The date stays a string here; parsing, if any, is done inside the file service.
        /// </summary>
        public Task<IEnumerable<FileModel>> GetFileByDate(string Date)
        {
            return Task.FromResult(_FileService.GetFileByDate(Date).Result);
        }
    }
}
