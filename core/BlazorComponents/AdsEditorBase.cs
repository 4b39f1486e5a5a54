using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace MyApp.BlazorComponents;

/// <summary>Shared base of the Ads editors: enabled/read-only state, the bound value's change (with the
/// EditContext notified) and, inside an EditForm, the field's validation message.</summary>
public abstract class AdsEditorBase<T> : ComponentBase
{
    [CascadingParameter] public EditContext? EditContext { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    protected async Task CommitAsync(T value, EventCallback<T> changed, Expression<Func<T>>? expression)
    {
        await changed.InvokeAsync(value);
        if (EditContext != null && expression != null) EditContext.NotifyFieldChanged(FieldIdentifier.Create(expression));
    }

    protected RenderFragment ValidationFor(Expression<Func<T>>? expression) => b =>
    {
        if (EditContext == null || expression == null) return;
        b.OpenComponent<ValidationMessage<T>>(0);
        b.AddAttribute(1, "For", expression);
        b.CloseComponent();
    };
}
