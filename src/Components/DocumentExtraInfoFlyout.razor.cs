/*
 * Code-behind base for a flyout component. The parent supplies whether it is open, the document's
 * import figures to show and a callback raised when it closes. Two localizers are injected for its
 * text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MyApp.Common.Data.Projections;
using MyApp.Common.Extensions;
using MyApp.OfertesVentaFormStd.Plugin.Components;

namespace MyApp.OfertesVentaFormStd.Plugin.Components;

public class DocumentExtraInfoFlyoutBase : ComponentBase
{
    [Parameter] public bool IsOpen { get; set; }
    [Parameter] public DocumentImportsReq DocumentExtraInfoDto { get; set; } = default!;
    [Parameter] public EventCallback<DevExpress.Blazor.FlyoutClosedEventArgs> Closed { get; set; }
    [Inject] public IStringLocalizer<DocumentExtraInfoFlyout>? Trad { get; set; }
    [Inject] public IStringLocalizer<OfertaVentaStdPlugin> AppTrad { get; set; } = default!;
    /// <summary>
    /// Adds no startup work of its own and only awaits the base initialization.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }
}
