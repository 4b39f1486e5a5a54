// Stand-in for DevExpress types without markup (enums, event args, IGrid, the instant feedback source,
// XtraReport): only the members this project uses.
namespace DevExpress.Blazor
{
    public enum CaptionPosition { Horizontal, Vertical }
    public enum TabsRenderMode { AllTabs, OnDemand }
    public enum ButtonRenderStyle { Primary, Secondary, Info, Success, Warning, Danger, Light, Dark, Link, None }
    public enum MemoResizeMode { Disabled, Vertical, Horizontal, Auto }
    public enum GridSummaryItemType { Sum, Min, Max, Avg, Count, Custom, None }

    public class FlyoutClosedEventArgs { }

    public class PopupClosingEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridCustomizeSummaryDisplayTextEventArgs
    {
        public object? Value { get; set; }
        public string? DisplayText { get; set; }
        public string? FieldName { get; set; }
    }

    public class GridDataColumnCellDisplayTemplateContext(object dataItem, object? value)
    {
        public object DataItem { get; } = dataItem;
        public object? Value { get; } = value;
    }

    public interface IGrid
    {
        int PageIndex { get; set; }
        int GetPageCount();
        void SetFocusedRowIndex(int visibleIndex);
        int GetFocusedRowIndex();
        void BeginUpdate();
        void EndUpdate();
        object? GetDataItemValue(object dataItem, string fieldName);
        void Reload();
        Task RefreshDataAsync();
    }
}

namespace DevExpress.Data.Linq
{
    public class GetQueryableEventArgs : EventArgs
    {
        public string? KeyExpression { get; set; }
        public IQueryable? QueryableSource { get; set; }
    }

    /// <summary>Runs the callback once and keeps the query it hands back; the grid enumerates it.</summary>
    public class EntityInstantFeedbackSource
    {
        public EntityInstantFeedbackSource(Action<GetQueryableEventArgs> getQueryable)
        {
            var args = new GetQueryableEventArgs();
            getQueryable(args);
            KeyExpression = args.KeyExpression;
            QueryableSource = args.QueryableSource;
        }

        public string? KeyExpression { get; }
        public IQueryable? QueryableSource { get; }
    }
}

namespace DevExpress.XtraReports.UI
{
    /// <summary>No renderer: a report only carries its names and data.</summary>
    public class XtraReport
    {
        public string? Name { get; set; }
        public string? DisplayName { get; set; }
        public object? DataSource { get; set; }
    }
}
