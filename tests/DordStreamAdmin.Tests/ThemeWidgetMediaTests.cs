/*
 * Exercises theme, widget and media administration, building each fixture in the test class
 * constructor so every test starts from the same uploads. Themes are uploaded as zip archives and
 * applied into an Installed folder under ContentRootPath, where their files can be read and
 * edited. Widgets are added under parent keys and grouped by parent in the layout. Media files are
 * written under the web root and found again by name, category or date.
 */
using System.IO.Compression;
using System.Text;
using Xunit;

namespace DordStreamAdmin.Tests
{
    public class ThemeTests : AdminTest
    {
        /// <summary>
        /// Applied themes are expected to land here, below the content root.
        /// </summary>
        private string Installed => Path.Combine(ContentRootPath, "Installed");

        public ThemeTests()
        {
            // Each archive holds a single entry, css/{name}.css, whose text is the theme name.
            // This lets the tests identify a file by its content.
            foreach (var name in new[] { "Blue", "Red" })
            {
                var stream = new MemoryStream();
                // The true argument leaves the MemoryStream open after the archive is disposed,
                // which writes out the zip, so the stream can be rewound and uploaded.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry($"css/{name}.css").Open()))
                {
                    writer.Write(name);
                }
                stream.Position = 0;
                // The theme name comes from the uploaded file name, so Blue.zip becomes "Blue".
                Admin.AddTemplate(stream, name + ".zip").Wait();
            }
        }

        [Fact]
        public void UploadedThemesAreListed()
        {
            // Order() sorts the names, so the test does not depend on the order GetThemes returns
            // them in.
            Assert.Equal(new[] { "Blue", "Red" }, Admin.GetThemes().Result.Select(x => x.Name).Order());
        }

        [Fact]
        public void ApplyReplacesInstalledTheme()
        {
            Admin.ApplyTemplate("Blue").Wait();
            Admin.ApplyTemplate("Red").Wait();
            // After the second apply, only Red's single css file remains anywhere in Installed, so
            // Blue's files were removed.
            Assert.Equal("Red.css", Path.GetFileName(Assert.Single(Directory.GetFiles(Installed, "*", SearchOption.AllDirectories))));
        }

        [Fact]
        public void EditsInstalledFile()
        {
            Admin.ApplyTemplate("Blue").Wait();
            // Installed files are looked up by file name alone, without the css/ folder.
            Assert.Equal("Blue", Admin.GetTemplate("Blue.css").Result.Content);
            Admin.UpdateTemplate("Blue.css", "green").Wait();
            // The change is checked on disk at the file's full path inside the archive folder
            // layout.
            Assert.Equal("green", File.ReadAllText(Path.Combine(Installed, "css/Blue.css")));
        }

        [Fact]
        public void DeletesTheme()
        {
            Admin.DeleteTemplate("Blue").Wait();
            Assert.Equal("Red", Assert.Single(Admin.GetThemes().Result).Name);
        }
    }

    public class WidgetTests : AdminTest
    {
        /// <summary>
        /// The two sidebar widgets are added around a footer widget, so their positions in the full
        /// list differ from their positions within the sidebar.
        /// </summary>
        public WidgetTests()
        {
            Admin.AddWidget("sidebar", "div", "Search").Wait();
            Admin.AddWidget("footer", "p", "Copyright").Wait();
            Admin.AddWidget("sidebar", "div", "Archive").Wait();
        }

        [Fact]
        public void PlacesWidgetsInLayout()
        {
            Assert.Equal(3, Admin.GetWidget().Result.Count());
            var layout = Admin.GetLayout().Result.Widgets;
            // Within each parent, widgets keep the order in which they were added.
            Assert.Equal(new[] { "Search", "Archive" }, layout["sidebar"].Select(x => x.WidgetName));
            Assert.Equal("p", Assert.Single(layout["footer"]).TagName);
        }

        [Fact]
        public void RemovesWidgetAtIndexOfItsParent()
        {
            Admin.RemoveWidget("sidebar", 1).Wait();
            Assert.Equal(new[] { "Search", "Copyright" }, Admin.GetWidget().Result.Select(x => x.WidgetName));
        }
    }

    public class MediaTests : AdminTest
    {
        private static Stream Content(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        public MediaTests()
        {
            Admin.AddMedia(Content("cat"), "Cat.png").Wait();
            Admin.AddMedia(Content("dog"), "dog.png").Wait();
            Admin.AddMedia(Content("owl"), "owl.jpg").Wait();
        }

        [Fact]
        public void UploadsMedia()
        {
            // AddMediaFileName stores the file under a generated name that keeps the ".jpg"
            // extension, while AddMedia keeps "Cat.png" as given.
            var name = Admin.AddMediaFileName(Content("dog"), "dog.jpg").Result;
            Assert.Equal(("cat", ".jpg", "dog"), (File.ReadAllText(Wwwroot("Cat.png")), Path.GetExtension(name), File.ReadAllText(Wwwroot(name))));
            // A second upload of the same content and name gets a different generated name.
            Assert.NotEqual(name, Admin.AddMediaFileName(Content("dog"), "dog.jpg").Result);
        }

        [Fact]
        public void FindsMedia()
        {
            var file = Admin.GetFiles().Result.Single(x => x.Name == "Cat.png");
            // The URL is the file name rooted at "/", and the category is the extension without
            // its dot.
            Assert.Equal(("/Cat.png", "png"), (file.Url, file.Category));
            // The lowercase "cat" together with the category "png" still matches Cat.png.
            Assert.Equal("Cat.png", Assert.Single(Admin.GetFileByName("cat", "png").Result).Name);
            Assert.Equal(2, Admin.GetFileByCategory("png").Result.Count());
            Assert.Equal(3, Admin.GetFileByDate(Today).Result.Count());
            Assert.Empty(Admin.GetFileByDate("2000-01-01").Result);
        }

        [Fact]
        public void DeletesMedia()
        {
            Admin.DeleteMedia("/Cat.png").Wait();
            // Files can be named by full URL or by a rooted path. Cat.png is already gone at this
            // point, and the call is still expected to complete.
            Admin.DeleteMedia(new[] { "http://blog.test/dog.png", "/Cat.png" }).Wait();
            Assert.Equal("owl.jpg", Assert.Single(Admin.GetFiles().Result).Name);
        }
    }
}
