/*
 * Declares the quote form's controller as the form's components use it. It exposes the edited
 * quote with its session, imports and print options, handlers for saving, cancelling and closing,
 * and actions that turn the quote into an order, a delivery note or an invoice.
 * OfertaVentaFormBase drives it: it sets ShowAsPopup and FilterDto, subscribes to
 * OnGridFormStateChanged, calls InitPopupFormAsync once and reads the report choice when printing.
 */
using DevExpress.Blazor;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.SessioFeatures.Projections;
using MyApp.Common.Data.Projections;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaSharedStd.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;

/// <summary>The quote form's controller, as the form's components see it.</summary>
public interface IOfertaVentaFormController
{
    /// <summary>
    /// OfertaVentaFormBase re-renders through InvokeAsync(StateHasChanged) when this event fires
    /// and unsubscribes in Dispose.
    /// </summary>
    event Action? OnGridFormStateChanged;
    List<PortTypeWrapper> PortsEnum { get; }
    IEnumerable<TipusImpresioEnum> OpcionsImpresio { get; }
    OfertaVentaRootModel? RootModel { get; set; }
    bool ShowAsPopup { get; set; }
    OfertaVentaTabularFilterDto FilterDto { get; set; }
    int ActiveTabIndex { get; set; }
    OfertaVentaModel? EditModel { get; set; }
    SessioDto SessioDto { get; set; }
    string? DecimalsImportMask { get; set; }
    DocumentImportsReq? ImportsDto { get; set; }
    bool MostrarFlyout { get; set; }
    bool MostrarReportVisible { get; set; }
    TipusImpresioEnum OpcioImpresioSel { get; set; }
    bool ConfirmarMostrarReportOfertaPopupVisible { get; set; }
    DateTime DataFacturacio { get; set; }
    Task InitPopupFormAsync(FormAction popupFormAction, Guid id);
    bool GetIsReadOnly();
    /// <summary>
    /// Read right after OnCancelFormClickAsync: false lets the form navigate to the start page,
    /// while true leaves the unsaved-changes popup showing.
    /// </summary>
    bool GetMessagePopupVisible();
    bool GetCanSave();
    Task HandleValidSubmitAsync();
    Task HandleInvalidSubmitAsync();
    Task OnAcceptMessagePopupClickAsync();
    Task OnRejectMessagePopupClickAsync();
    Task OnCancelFormClickAsync();
    Task OnClosedAsync();
    string ShowTrad(string trad);
    Task OnSelectedClientEventHandlerAsync(ClientMinimalRes? client);
    Task OnSelectedMonedaEventHandlerAsync(MonedaMinimalRes? moneda);
    Task OnSelectedAdrecaEnvioEventHandlerAsync(ClientAdrecaMinimalRes? clientAdreca);
    Task ShowHideImportsFlyoutAsync();
    void FlyoutExtraInfoClosed(FlyoutClosedEventArgs args);
    Task OnAcceptMostrarReportOfertaClickAsync();
    void OnRejectMostrarReportOfertaClick();
    TipusDocumentEnum GetTipusDocumentReport();
    /// <summary>
    /// Used together with GetTipusDocumentReport as the input to GetOfertaVentaReportQuery when the
    /// form builds the report.
    /// </summary>
    IList<int> GetKeyDocsReport();
    bool GetCanGenerarComanda();
    Task GenerarComandaAsync();
    bool GetCanGenerarAlbara();
    Task GenerarAlbaraAsync();
    bool GetCanGenerarFactura();
    Task GenerarFacturaAsync();
    bool GetFacturarPopup();
    Task OnAcceptFacturarMessagePopupClickAsync();
    void OnRejectFacturarMessagePopupClick();
}
