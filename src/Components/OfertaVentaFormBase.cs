using MediatR;
using Microsoft.AspNetCore.Components;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Queries;
using MyApp.OfertesVentaSharedStd.Projections;
using XtraReport = DevExpress.XtraReports.UI.XtraReport;

namespace MyApp.OfertesVentaFormStd.Plugin.Components;

/// <summary>
/// Base of the quote form: hands the controller its parameters, opens the quote for the page's
/// action and re-renders whenever the controller's form state changes.
/// </summary>
public class OfertaVentaFormBase : ComponentBase, IDisposable
{
    [Inject] public IOfertaVentaFormController FormController { get; set; } = default!;
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] public IMediator Mediator { get; set; } = default!;

    [Parameter] public bool ShowAsPopup { get; set; }
    [Parameter] public Guid Id { get; set; }
    [Parameter] public OfertaVentaTabularFilterDto FilterDto { get; set; } = default!;
    [Parameter] public FormAction PopupFormAction { get; set; }

    protected override async Task OnInitializedAsync()
    {
        FormController.ShowAsPopup = ShowAsPopup;
        FormController.FilterDto = FilterDto;
        FormController.OnGridFormStateChanged += OnFormStateChanged;
        await FormController.InitPopupFormAsync(PopupFormAction, Id);
    }

    private void OnFormStateChanged() => InvokeAsync(StateHasChanged);

    /// <summary>A clean form leaves for the start page; one with unsaved changes asks first.</summary>
    protected async Task TancarFormulariAsync()
    {
        await FormController.OnCancelFormClickAsync();
        if (!FormController.GetMessagePopupVisible()) NavigationManager.NavigateTo("/");
    }

    protected bool GetMostrarReportOfertaPopup() => FormController.ConfirmarMostrarReportOfertaPopupVisible;

    /// <summary>The report of the document type and KeyDocs the controller set when printing was accepted.</summary>
    protected Task<XtraReport> GetReportAsync() =>
        Mediator.Send(new GetOfertaVentaReportQuery(FormController.GetTipusDocumentReport(), FormController.GetKeyDocsReport()));

    public void Dispose() => FormController.OnGridFormStateChanged -= OnFormStateChanged;
}
