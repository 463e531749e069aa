/*
 * Keeps theme archives as zip files in a Templates folder under the content root and unpacks one
 * at a time into an Installed folder. Apply must run before GetTemplate or UpdateTemplate, because
 * those two search the installed tree for a file by name.
 */
using System.IO.Compression;
using DordStream.Configuration;

namespace DordStream
{
    public class TemplateService
    {
        private string _Templates;
        private string _Installed;

        public TemplateService(IConfiguration configuration)
        {
            _Templates = Path.Combine(configuration.HostEnvironment.ContentRootPath, "Templates");
            _Installed = Path.Combine(configuration.HostEnvironment.ContentRootPath, "Installed");
        }

        public Task AddOperation(Stream stream, string fileName)
        {
            return FileService.Save(stream, _Templates, fileName);
        }

        public Task<IEnumerable<Template>> GetThemes()
        {
            Directory.CreateDirectory(_Templates);
            // Lists only .zip files, and the theme name is the file name without its extension, so
            // Dark.zip gives Dark. The Select runs lazily over an array that has already been
            // read.
            return Task.FromResult(Directory.GetFiles(_Templates, "*.zip")
                .Select(x => new Template { Name = Path.GetFileNameWithoutExtension(x) }));
        }

        public Task Apply(string name)
        {
            if (Directory.Exists(_Installed))
            {
                // The previous installation is deleted first because ExtractToDirectory throws
                // when a target file already exists.
                Directory.Delete(_Installed, true);
            }
            ZipFile.ExtractToDirectory(Path.Combine(_Templates, name + ".zip"), _Installed);
            return Task.CompletedTask;
        }

        private string FindTemplate(string fileName)
        {
            // Searches all subfolders and takes the first match. First throws when no file has
            // this name, and GetFiles throws while nothing is installed.
            return Directory.GetFiles(_Installed, fileName, SearchOption.AllDirectories).First();
        }

        public Task<Template> GetTemplate(string fileName)
        {
            return Task.FromResult(new Template { Name = fileName, Content = File.ReadAllText(FindTemplate(fileName)) });
        }

        public Task UpdateTemplate(string fileName, string content)
        {
            File.WriteAllText(FindTemplate(fileName), content);
            return Task.CompletedTask;
        }

        public Task DeleteTemplate(string name)
        {
            // Removes only the archive; an installed copy of that theme stays in Installed.
            File.Delete(Path.Combine(_Templates, name + ".zip"));
            return Task.CompletedTask;
        }
    }
}
