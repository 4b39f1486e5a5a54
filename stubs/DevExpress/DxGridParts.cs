// Stand-in for DevExpress Blazor's DxGridDataColumn and DxGridSummaryItem: they render nothing and only
// register their settings with the enclosing DxGrid. Only the members this project uses.
using Microsoft.AspNetCore.Components;

namespace DevExpress.Blazor;

public class DxGridDataColumn : ComponentBase, IDisposable
{
    [CascadingParameter] public DxGrid Grid { get; set; } = default!;
    [Parameter] public string? FieldName { get; set; }
    [Parameter] public string? Caption { get; set; }
    [Parameter] public string? DisplayFormat { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public RenderFragment<GridDataColumnCellDisplayTemplateContext>? CellDisplayTemplate { get; set; }

    protected override void OnInitialized() =>
        (Grid ?? throw new InvalidOperationException("DxGridDataColumn must be placed inside a DxGrid's Columns.")).Add(this);

    public void Dispose() => Grid?.Remove(this);
}

public class DxGridSummaryItem : ComponentBase, IDisposable
{
    [CascadingParameter] public DxGrid Grid { get; set; } = default!;
    [Parameter] public GridSummaryItemType SummaryType { get; set; }
    [Parameter] public string? FieldName { get; set; }
    [Parameter] public string? FooterColumnName { get; set; }
    [Parameter] public string? ValueDisplayFormat { get; set; }

    protected override void OnInitialized() =>
        (Grid ?? throw new InvalidOperationException("DxGridSummaryItem must be placed inside a DxGrid's TotalSummary.")).Add(this);

    public void Dispose() => Grid?.Remove(this);
}
