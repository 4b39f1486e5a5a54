using System.Linq.Expressions;
using Dotnetsvcs.DbCtx.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using MyApp.BlazorComponents;

namespace MyApp.CBComponents;

/// <summary>A combo box over one table: loads its rows through IDbCtxWrapperFactory when the filter changes and
/// shows them, as their MinimalRes (text = ToString()), in an AdsComboBox. CodiEmpresa is accepted by all; only the
/// company tables filter by it (0 = all companies).</summary>
public abstract class AdsDbComboBoxBase<TEntity, TRes, TValue> : ComponentBase where TEntity : class
{
    [Inject] public IDbCtxWrapperFactory DbCtxFactory { get; set; } = default!;
    [Parameter] public int CodiEmpresa { get; set; }
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public EventCallback<TRes> SelectedItemChangedAsync { get; set; }

    protected List<TRes> Items { get; private set; } = [];
    private object? _loadedFilter = new();

    protected abstract string ValueFieldName { get; }
    /// <summary>The parameters the rows depend on; the rows are read again when it changes.</summary>
    protected virtual object? Filter => null;
    protected abstract IQueryable<TRes> Query(IQueryable<TEntity> rows);

    protected override async Task OnParametersSetAsync()
    {
        var filter = Filter;
        if (Equals(filter, _loadedFilter)) return;
        // The previous filter's rows go first, so a Value changed meanwhile finds no item among them.
        (_loadedFilter, Items) = (filter, []);
        using var ctx = DbCtxFactory.CreateCtx();
        var items = await Query(ctx.SetAsNoTracking<TEntity>()).ToListAsync();
        if (Equals(filter, _loadedFilter)) Items = items;
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<AdsComboBox<TRes, TValue>>(0);
        b.AddAttribute(1, "Data", Items);
        b.AddAttribute(2, "ValueFieldName", ValueFieldName);
        b.AddAttribute(3, "ReadOnly", ReadOnly);
        b.AddAttribute(4, "Enabled", Enabled);
        b.AddAttribute(5, "Value", Value);
        b.AddAttribute(6, "ValueChanged", ValueChanged);
        b.AddAttribute(7, "ValueExpression", ValueExpression);
        b.AddAttribute(8, "SelectedItemChangedAsync", SelectedItemChangedAsync);
        b.CloseComponent();
    }
}
