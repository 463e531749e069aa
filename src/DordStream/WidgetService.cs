/*
 * Stores widgets placed in page areas named by ParentTagName and returns them grouped by area in
 * insertion order. A position inside an area is an index into that grouped list, so RemoveWidget
 * depends on the same ordering that GetLayoutWidgets produces.
 */
using DordStream.Configuration;

namespace DordStream
{
    public interface IWidgetService
    {
        Task AddWidget(string parentTagName, string tagName, string widgetName);
        Task<IEnumerable<Widget>> GetWidgets();
        Task<Layout> GetLayoutWidgets();
        Task RemoveWidget(string parentTagName, int index);
    }

    public class WidgetService : IWidgetService
    {
        private IConfiguration _Configuration;

        public WidgetService(IConfiguration configuration)
        {
            _Configuration = configuration;
        }

        public Task AddWidget(string parentTagName, string tagName, string widgetName)
        {
            using var context = new DordStreamContext(_Configuration);
            context.Widgets.Add(new Widget { ParentTagName = parentTagName, TagName = tagName, WidgetName = widgetName });
            context.SaveChanges();
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Widget>> GetWidgets()
        {
            using var context = new DordStreamContext(_Configuration);
            // Ordering by Id keeps insertion order, which the grouped lists and removal indices
            // depend on.
            return Task.FromResult<IEnumerable<Widget>>(context.Widgets.OrderBy(x => x.Id).ToList());
        }

        public Task<Layout> GetLayoutWidgets()
        {
            return Task.FromResult(new Layout
            {
                Widgets = GetWidgets().Result.GroupBy(x => x.ParentTagName).ToDictionary(x => x.Key, x => x.ToList())
            });
        }

        public Task RemoveWidget(string parentTagName, int index)
        {
            using var context = new DordStreamContext(_Configuration);
            // The widget comes from a separate, already disposed context, and Remove attaches it
            // by key. An unknown parent throws KeyNotFoundException and a bad index throws
            // ArgumentOutOfRangeException. For example, with widgets 3, 5 and 9 under aside, index
            // 1 removes widget 5.
            context.Widgets.Remove(GetLayoutWidgets().Result.Widgets[parentTagName][index]);
            context.SaveChanges();
            return Task.CompletedTask;
        }
    }
}
