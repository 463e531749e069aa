/*
 * Manages uploaded files in a wwwroot folder under the content root. Save writes a stream into a
 * folder, creating the folder if needed, and TemplateService reuses it. CreateFileName stores an
 * upload under a fresh GUID name that keeps the original extension. GetFiles builds FileModel
 * entries from the folder's top-level files, and the name, category and date lookups each filter
 * that list in memory. Deletion maps a URL to a file through its last path segment.
 */
using DordStream.Configuration;

namespace DordStream
{
    public interface IFileService
    {
        Task CreateFile(Stream stream, string fileName);
        Task<string> CreateFileName(Stream stream, string fileName);
        Task DeleteFileFromUrl(string url);
        Task DeleteFilesFromUrl(IEnumerable<string> urls);
        Task<IEnumerable<FileModel>> GetFiles();
        Task<IEnumerable<FileModel>> GetFileByName(string name, string category);
        Task<IEnumerable<FileModel>> GetFileByCategory(string category);
        Task<IEnumerable<FileModel>> GetFileByDate(string date);
    }

    public class FileService : IFileService
    {
        private string _Root;

        public FileService(IConfiguration configuration)
        {
            _Root = Path.Combine(configuration.HostEnvironment.ContentRootPath, "wwwroot");
        }

        /// <summary>
        /// Copies from the stream's current position to its end. File.Create overwrites an existing
        /// file with the same name.
        /// </summary>
        internal static Task Save(Stream stream, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            using var file = File.Create(Path.Combine(folder, fileName));
            stream.CopyTo(file);
            return Task.CompletedTask;
        }

        public Task CreateFile(Stream stream, string fileName)
        {
            return Save(stream, _Root, fileName);
        }

        public Task<string> CreateFileName(Stream stream, string fileName)
        {
            // The N format gives 32 hex digits with no hyphens. photo.PNG becomes that GUID
            // followed by .PNG, and the extension keeps its case.
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(fileName);
            CreateFile(stream, name);
            return Task.FromResult(name);
        }

        public Task DeleteFileFromUrl(string url)
        {
            // Only the last segment of the URL is used, so "/img/a.png" and "a.png" both target
            // wwwroot/a.png. File.Delete does nothing when the file is absent but the folder
            // exists.
            File.Delete(Path.Combine(_Root, Path.GetFileName(url)));
            return Task.CompletedTask;
        }

        public Task DeleteFilesFromUrl(IEnumerable<string> urls)
        {
            return Task.WhenAll(urls.Select(x => DeleteFileFromUrl(x)));
        }

        public Task<IEnumerable<FileModel>> GetFiles()
        {
            Directory.CreateDirectory(_Root);
            // Category is the extension without its dot, so a.png gets category png. Url is the
            // file name with a leading /.
            return Task.FromResult<IEnumerable<FileModel>>(new DirectoryInfo(_Root).GetFiles().Select(x => new FileModel
            {
                Name = x.Name,
                Url = "/" + x.Name,
                Category = x.Extension.TrimStart('.'),
                Date = x.LastWriteTime
            }).ToList());
        }

        public Task<IEnumerable<FileModel>> GetFileByName(string name, string category)
        {
            // The name matches by a case-insensitive substring test, limited to the given
            // category.
            return Task.FromResult(GetFileByCategory(category).Result.Where(x => x.Name.Contains(name, StringComparison.OrdinalIgnoreCase)));
        }

        public Task<IEnumerable<FileModel>> GetFileByCategory(string category)
        {
            return Task.FromResult(GetFiles().Result.Where(x => x.Category.Equals(category, StringComparison.OrdinalIgnoreCase)));
        }

        public Task<IEnumerable<FileModel>> GetFileByDate(string date)
        {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // parse. Only the day part is compared with each file's last write time.
            var day = DateTime.Parse(date).Date;
            return Task.FromResult(GetFiles().Result.Where(x => x.Date.Date == day));
        }
    }
}
