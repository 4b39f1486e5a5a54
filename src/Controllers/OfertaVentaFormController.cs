/*
 * Drives an OfertaVenta document form by handing its own new, edit and clone loaders to a
 * form-state context, which decides when to call them. It keeps the loaded EditModel, the currency
 * chosen for it (_selMoneda) and the RootModel derived from both in step. Every load subscribes to
 * the model's property changes, so edits mark the form dirty through the context. Before each save
 * the controller picks a create or update handler, which the context then runs. The
 * GenerarComanda, GenerarAlbara and GenerarFactura actions go through the facade by RootModel's
 * key, reload the model and report the outcome as a toast.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.MonedaCanviFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.SessioFeatures.Projections;
using MyApp.Common;
using MyApp.Common.Data.Models;
using MyApp.Common.Data.Projections;
using MyApp.Common.Enums;
using MyApp.Common.Extensions;
using MyApp.Common.Services;
using MyApp.Common.Wrapper;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddAlbara;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddComanda;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddFactura;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Facade;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaSharedStd.Projections;
using MyApp.UiInteractions.UiStates.FormStates.Contract;
using System.ComponentModel.DataAnnotations;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers;

public partial class OfertaVentaFormController : IOfertaVentaFormController, IDisposable
{    
    private IAdsToastService _adsToastService { get; set; } = default!;

    private IOfertaVentaFormFacade _formFacade { get; set; } = default!;

    private IFormStateContext _formStateContext { get; set; } = default!;

    private IStringLocalizer<OfertaVentaStdPlugin> _appTrad { get; set; } = default!;

    private NavigationManager _navigationManager { get; set; } = default!;

    /// <summary>
    /// Rebuilt on each new, edit or clone load, with every PortsEnum value paired with its
    /// localized display text.
    /// </summary>
    public List<PortTypeWrapper> PortsEnum { get; private set; } = default!;

    /// <summary>
    /// A fixed list of exactly two print options.
    /// </summary>
    public IEnumerable<TipusImpresioEnum> OpcionsImpresio => new[] { TipusImpresioEnum.Previ_pantalla, TipusImpresioEnum.Impressora_per_defecte };

    /// <summary>
    /// Raised whenever the form-state context reports a change, through
    /// OnFormStateHasChangedEventHandler.
    /// </summary>
    public event Action? OnGridFormStateChanged;

    /// <summary>
    /// Built from the loaded document's key, state, company, warehouse and _selMoneda's price and
    /// import decimals. It stays null until an edit load or a successful create, and the Generar
    /// actions read its key.
    /// </summary>
    public OfertaVentaRootModel? RootModel { get; set; }

    public bool ShowAsPopup { get; set; }

    public OfertaVentaTabularFilterDto FilterDto { get; set; } = default!;

    /// <summary>
    /// Document the clone loader copies from. It is set by InitPopupFormAsync and by every edit
    /// load.
    /// </summary>
    private Guid _documentId { get; set; }

    public int ActiveTabIndex { get; set; }

    /// <summary>
    /// Starts as an empty model and is replaced by each load or reload, each time with a fresh
    /// PropertyChanged subscription.
    /// </summary>
    public OfertaVentaModel? EditModel { get; set; } = new();

    public SessioDto SessioDto { get; set; }    

    public string? DecimalsImportMask { get; set; }

    /// <summary>
    /// Supplies the decimals for RootModel. It is set by edit and clone loads, by a client or
    /// currency pick, and by a create that found it still null.
    /// </summary>
    private MonedaMinimalRes? _selMoneda { get; set; } = default!;

    /// <summary>
    /// Fetched again each time the flyout is toggled, so it reflects the stored document at that
    /// moment.
    /// </summary>
    public DocumentImportsReq? ImportsDto { get; set; } = default!;

    public bool MostrarFlyout { get; set; }

    private TipusDocumentEnum _tipusDocument { get; set; }

    private IList<int> _keyDocsReport { get; set; } = default!;

    public bool MostrarReportVisible { get; set; } = false;

    public TipusImpresioEnum OpcioImpresioSel { get; set; }

    public bool ConfirmarMostrarReportOfertaPopupVisible { get; set; }

    public DateTime DataFacturacio { get; set; }

    /// <summary>
    /// Each dependency is required, and a null one throws an Exception with a message naming it.
    /// The session is read once here and kept for the controller's lifetime.
    /// </summary>
    public OfertaVentaFormController(IAdsToastService adsToastService,
                                      IOfertaVentaFormFacade ofertaVentaFormFacade,
                                      IStringLocalizer<OfertaVentaStdPlugin> appTrad,
                                      IFormStateWrapperFactory formStateWrapperFactory,
                                      ISessioInfoService sessioInfoService,
                                      NavigationManager navigationManager)
    {
        _adsToastService = adsToastService ?? throw new Exception("ToastService not injected");
        _formFacade = ofertaVentaFormFacade ?? throw new Exception("FormFacade not injected");
        _appTrad = appTrad ?? throw new Exception("AppTrad not ijected");
        _navigationManager = navigationManager ?? throw new Exception("NavigationManager not ijected");

        // The null-conditional call means a null factory and a factory that returns null both end
        // in the same exception.
        var formStateWrapper = formStateWrapperFactory?.Create();
        if (formStateWrapper == null)
        {
            throw new Exception("StateWrapperFactory not ijected");
        }
        _formStateContext = formStateWrapper;
        // These delegates must be in place before any new, edit or clone action, because the
        // context calls back into them to build the model.
        _formStateContext.NouModelDelegate = InitNouModelAsync;
        _formStateContext.EditModelDelegate = InitEditModelAsync;
        _formStateContext.CloneModelDelegate = InitCloneModelAsync;
        _formStateContext.DisplayToastDelegate = DisplayToast;
        // Detached again in Dispose.
        _formStateContext.OnChange += OnFormStateHasChangedEventHandler;

        var sessioDto = sessioInfoService?.GetSessio();
        if (sessioDto == null)
        {
            throw new Exception("SessioInfoService not ijected");
        }
        SessioDto = sessioDto;
    }

    private void OnFormStateHasChangedEventHandler() => OnGridFormStateChanged?.Invoke();

    /// <summary>
    /// Because it is async void, the event returns before ModelDirtyActionAsync finishes.
    /// </summary>
    private async void OnViewModelPropertyChangedEventHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        await _formStateContext.ModelDirtyActionAsync();
    }

    /// <summary>
    /// The id is stored before dispatching, so a Clone request copies this document. An action that
    /// is none of the three does nothing.
    /// </summary>
    public async Task InitPopupFormAsync(FormAction popupFormAction, Guid id)
    {
        _documentId = id;
        if (popupFormAction == FormAction.Create) await SetNouModelStateAsync();
        if (popupFormAction == FormAction.Update) await SetEditRecordStateAsync(id);
        if (popupFormAction == FormAction.Clone) await SetCloneRecordStateAsync();
    }

    private async Task SetNouModelStateAsync()
    {
        await _formStateContext.NouModelActionAsync();
    }

    private async Task SetEditRecordStateAsync(Guid id)
    {
        await _formStateContext.EditModelActionAsync(id);
    }

    private async Task SetCloneRecordStateAsync()
    {
        await _formStateContext.CloneModelActionAsync();
    }

    /// <summary>
    /// FilterDto must already be set, since its exercise and series codes, together with the first
    /// warehouse the facade returns, seed the new model. No currency is loaded here, so _selMoneda
    /// and RootModel are left as they were.
    /// </summary>
    private async Task<OfertaVentaModel> InitNouModelAsync()
    {
        // Each value's DisplayAttribute Name is used as the localization key, and a null Name
        // falls back to the empty key.
        PortsEnum = Enum.GetValues(typeof(PortsEnum)).OfType<PortsEnum>().Select(t => new PortTypeWrapper { Type = t, DisplayText = _appTrad[t.GetAttribute<DisplayAttribute>().Name ?? string.Empty] }).ToList();

        MagatzemMinimalRes selMagatzem = await _formFacade.GetFirstMagatzemAsync();
        EditModel = await _formFacade.InitNouModelAsync(FilterDto.CodiExercici, FilterDto.CodiSerie, selMagatzem.CodiMagatzem);
        EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;

        // With no currency known yet, the default "N2" mask applies. For example, 1234.5 is shown
        // with two decimals, with separators that depend on the culture.
        DecimalsImportMask = DefDecimalsImportMask;
        return EditModel;
    }

    private async Task<OfertaVentaModel> InitEditModelAsync(params object[] pkeys)
    {
        // A null pkeys reloads the current model's id. Otherwise the first element is cast to
        // Guid, so an empty array or a non-Guid value throws.
        _documentId = pkeys != null ? (Guid)pkeys[0] : EditModel!.Id;

        EditModel = await _formFacade.InitEditModelAsync(_documentId);
        EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;

        _selMoneda = await _formFacade.ObtenirMonedaAsync(EditModel.CodiMoneda);

        // The currency is loaded first because RootModel takes its price and import decimals from
        // it.
        RootModel = new(new(EditModel.KeyDoc), EditModel.Estat, EditModel.CodiEmpresa, EditModel.CodiMagatzem, _selMoneda.DecimalPreu, _selMoneda.DecimalImport);


        PortsEnum = Enum.GetValues(typeof(PortsEnum)).OfType<PortsEnum>().Select(t => new PortTypeWrapper
        { Type = t, DisplayText = _appTrad[t.GetAttribute<DisplayAttribute>().Name ?? string.Empty]}).ToList();

        // The mask follows the currency. For example, DecimalImport 3 gives "N3", which shows
        // 1234.5 with three decimals.
        DecimalsImportMask = $"N{_selMoneda.DecimalImport}";
        return EditModel;
    }

    /// <summary>
    /// Reads _documentId, so an earlier popup init or edit load must have set it. RootModel is not
    /// rebuilt here and keeps whatever an earlier load left.
    /// </summary>
    private async Task<OfertaVentaModel> InitCloneModelAsync()
    {
        EditModel = await _formFacade.InitCloneModelAsync(_documentId);
        EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;

        PortsEnum = Enum.GetValues(typeof(PortsEnum)).OfType<PortsEnum>().Select(t => new PortTypeWrapper
        { Type = t, DisplayText = _appTrad[t.GetAttribute<DisplayAttribute>().Name ?? string.Empty] }).ToList();

        _selMoneda = await _formFacade.ObtenirMonedaAsync(EditModel.CodiMoneda);

        DecimalsImportMask = $"N{_selMoneda.DecimalImport}";
        return EditModel;
    }

    /// <summary>
    /// Read-only only when the state is Cancel_lat; a null model gives false.
    /// </summary>
    public bool GetIsReadOnly()
    {
        return (EditModel?.Estat == EstatsDocumentEnum.Cancel_lat);
    }

    public bool GetMessagePopupVisible() => _formStateContext.MessagePopupVisible;

    /// <summary>
    /// EditModel must be non-null. Saving also needs the Pendent state on top of the context's own
    /// CanSave.
    /// </summary>
    public bool GetCanSave() => _formStateContext.CanSave && (EditModel!.Estat == EstatsDocumentEnum.Pendent);

    public async Task HandleValidSubmitAsync()
    {
        if (!_formStateContext.CanSave) return;
        // The handler is chosen on each submit from IsNewModel and set before
        // SaveModelActionAsync, so the context runs create for a new model and update otherwise.
        _formStateContext.SaveModelAsyncDelegate = _formStateContext.IsNewModel ? AltaNouModelHandlerAsync : SaveExistentModelHandlerAsync;
        await _formStateContext.SaveModelActionAsync();
    }

    /// <summary>
    /// A failure returns 0 with the first message, or null if there is none. On success the stored
    /// record is reloaded by the returned Id, so EditModel then holds the saved data.
    /// </summary>
    private async Task<Result<int>> AltaNouModelHandlerAsync()
    {
        var response = await _formFacade.AltaNovaOfertaAsync(EditModel!);
        if (!response.Succeeded) return await Result<int>.FailAsync(0, response.Messages.FirstOrDefault());
        // RootModel is built before the reload and uses _selMoneda, which a client or currency pick
        // sets; without one it is the model's own currency.
        _selMoneda ??= await _formFacade.ObtenirMonedaAsync(EditModel!.CodiMoneda);
        // Key and state come from the create response rather than from the model that was sent.
        RootModel = new(response.Data.OfertaVentaPkeysDto, response.Data.Estat, EditModel!.CodiEmpresa, EditModel!.CodiMagatzem, _selMoneda!.DecimalPreu, _selMoneda!.DecimalImport);

        EditModel = await _formFacade.InitEditModelAsync(response.Data.Id);
        EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;

        // In page mode the browser moves to the saved record's address and adds a history entry
        // without a full reload; in popup mode it stays put.
        if (!ShowAsPopup)
        {
            _navigationManager.NavigateTo($"/ofertes_venta_form/{EditModel!.Id}", forceLoad: false, replace: false);
        }

        return await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault());
    }

    /// <summary>
    /// Refreshing after the update relies on _selMoneda, which the load that opened this record
    /// set.
    /// </summary>
    private async Task<Result<int>> SaveExistentModelHandlerAsync()
    {
        var response = await _formFacade.SaveExistentModelAsync(EditModel!);
        if (!response.Succeeded) return await Result<int>.FailAsync(0, response.Messages.FirstOrDefault());

        await RefreshModelsAsync();

        return await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault());
    }

    /// <summary>
    /// Shown straight as a toast with value -1, without going through the form-state context.
    /// </summary>
    public async Task HandleInvalidSubmitAsync()
    {
        var result = await Result<int>.FailAsync(-1, _appTrad["Registre invàlid, revisa els camps!"]);
        DisplayToast(result);
    }

    public async Task OnRejectMessagePopupClickAsync()
    {
        await _formStateContext.RejectMessagePopupActionAsync();
    }

    public async Task OnCancelFormClickAsync()
    {
        await _formStateContext.CloseFormActionAsync();
    }

    /// <summary>
    /// Only hides the report viewer.
    /// </summary>
    public Task OnClosedAsync()
    {
        MostrarReportVisible = false;
        return Task.CompletedTask;
    }

    public string ShowTrad(string trad)
    {
        return _appTrad[trad];
    }

    /// <summary>
    /// A null client, as when the picker is cleared, leaves the model untouched. Otherwise the
    /// client's stored defaults for currency, payment, shipping and related codes overwrite the
    /// model's fields.
    /// </summary>
    public async Task OnSelectedClientEventHandlerAsync(ClientMinimalRes? client)
    {
        if (client == null) return;

        ClientDocumentVentaDto clientExtraInfo = await _formFacade.GetSelClientDataForDocumentVentaAsync(client.CodiClient);

        EditModel!.CodiClient = clientExtraInfo.CodiClient;
        EditModel.Frequencia = clientExtraInfo.Frequencia;
        EditModel.CodiMoneda = clientExtraInfo.CodiMoneda;
        EditModel.CodiFormaPago = clientExtraInfo.CodiFormaPago;
        EditModel.Ports = clientExtraInfo.Ports;
        EditModel.CodiModalitatIva = clientExtraInfo.CodiModalitatIva;
        EditModel.CodiAdreca = clientExtraInfo.CodiAdreca;
        EditModel.NomEnvio = clientExtraInfo.NomEnvio;
        EditModel.Nom2Envio = clientExtraInfo.Nom2Envio;
        EditModel.DirEnvio = clientExtraInfo.DirEnvio;
        EditModel.Dir2Envio = clientExtraInfo.Dir2Envio;
        EditModel.CodiPostalEnvio = clientExtraInfo.CodiPostalEnvio;
        EditModel.PoblacioEnvio = clientExtraInfo.PoblacioEnvio;
        EditModel.ProvinciaEnvio = clientExtraInfo.ProvinciaEnvio;
        EditModel.CodiPaisEnvio = clientExtraInfo.PaisEnvio;
        EditModel.CodiTarifa = clientExtraInfo.CodiTarifa;
        EditModel.CodiRepresentant = clientExtraInfo.CodiRepresentant;
        EditModel.CodiCreditor = clientExtraInfo.CodiCreditor;

        // The exchange rate also comes from the client's data rather than from a separate rate
        // lookup.
        EditModel.CanviDivisa = clientExtraInfo.CanviDivisa;

        // Loading the client's currency makes later RootModel builds use its decimals. The mask,
        // though, is taken from the client data's NumDecimalsImport.
        _selMoneda = await _formFacade.ObtenirMonedaAsync(EditModel.CodiMoneda);
        DecimalsImportMask = $"N{clientExtraInfo.NumDecimalsImport}";
    }

    /// <summary>
    /// A cleared picker keeps the current currency. Otherwise the current exchange rate for the
    /// chosen currency is fetched and written to the model.
    /// </summary>
    public async Task OnSelectedMonedaEventHandlerAsync(MonedaMinimalRes? moneda)
    {
        if (moneda == null) return; // hem clicat neteja

        MonedaCanviMinimalRes monedaCanvi = await _formFacade.ObtenirCanviMonedaAsync(moneda.CodiMoneda);
        EditModel!.CanviDivisa = monedaCanvi.Canvi;

        _selMoneda = moneda;
        DecimalsImportMask = $"N{moneda.DecimalImport}";
    }

    /// <summary>
    /// Overwrites only the shipping fields plus tarifa, representant and creditor codes. Currency
    /// and payment fields keep their values.
    /// </summary>
    public async Task OnSelectedAdrecaEnvioEventHandlerAsync(ClientAdrecaMinimalRes? clientAdreca)
    {
        if (clientAdreca == null) return;

        ClientAdrecaDocumentVentaDto adrecaExtraInfo = await _formFacade.GetSelClientAdrecaDataForDocumentVentaAsync(clientAdreca.CodiClient, clientAdreca.CodiAdreca);

        EditModel!.NomEnvio = adrecaExtraInfo.NomEnvio;
        EditModel.Nom2Envio = adrecaExtraInfo.Nom2Envio;
        EditModel.DirEnvio = adrecaExtraInfo.DirEnvio;
        EditModel.Dir2Envio = adrecaExtraInfo.Dir2Envio;
        EditModel.CodiPostalEnvio = adrecaExtraInfo.CodiPostalEnvio;
        EditModel.PoblacioEnvio = adrecaExtraInfo.PoblacioEnvio;
        EditModel.ProvinciaEnvio = adrecaExtraInfo.ProvinciaEnvio;
        EditModel.CodiPaisEnvio = adrecaExtraInfo.CodiPaisEnvio;

        EditModel.CodiTarifa = adrecaExtraInfo.CodiTarifa;
        EditModel.CodiRepresentant = adrecaExtraInfo.CodiRepresentant;
        EditModel.CodiCreditor = adrecaExtraInfo.CodiCreditor;
    }

    /// <summary>
    /// The imports are fetched on every toggle, closing included, before the visibility flips.
    /// </summary>
    public async Task ShowHideImportsFlyoutAsync()
    {
        ImportsDto = await _formFacade.GetImportsAsync(EditModel!.KeyDoc);
        MostrarFlyout = !MostrarFlyout;
    }

    /// <summary>
    /// Resetting the flag keeps the next toggle in step after the flyout closes itself.
    /// </summary>
    public void FlyoutExtraInfoClosed(FlyoutClosedEventArgs args) => MostrarFlyout = false;

    /// <summary>
    /// ResultToastModel turns the result into the text and level the toast service shows.
    /// </summary>
    private void DisplayToast(Result<int> result)
    {
        var toastModel = new ResultToastModel(result);
        _adsToastService.ShowToast(toastModel.ResultDescription, toastModel.AdsToastLevel);
    }

    /// <summary>
    /// Hides the confirmation and then shows the report for just this document's key, with type
    /// ReliscOferta.
    /// </summary>
    public async Task OnAcceptMostrarReportOfertaClickAsync()
    {
        ConfirmarMostrarReportOfertaPopupVisible = false;
        _tipusDocument = TipusDocumentEnum.ReliscOferta;
        _keyDocsReport = new List<int>() { EditModel!.KeyDoc };
        MostrarReportVisible = true;
    }

    public void OnRejectMostrarReportOfertaClick() => ConfirmarMostrarReportOfertaPopupVisible = false;

    /// <summary>
    /// All three Generar actions are allowed only while the document is Pendent.
    /// </summary>
    public bool GetCanGenerarComanda() => (EditModel!.Estat == EstatsDocumentEnum.Pendent);

    /// <summary>
    /// Needs RootModel, so the document must have been loaded for edit or saved. On success the
    /// model is reloaded so its new state shows before the toast.
    /// </summary>
    public async Task GenerarComandaAsync()
    {
        Result<GenerarComandaSegonsOfertaCmdResponse> response = await _formFacade.GenerarComandaSegonsOfertaAsync(RootModel!.OfertaVentaPkeysDto.KeyDoc);
        if (response.Succeeded)
        {
            await RefreshModelsAsync();
            DisplayToast(await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault()));
        }
        else
        {
            DisplayToast(await Result<int>.FailAsync(0, response.Messages.FirstOrDefault()));
        }
    }

    public bool GetCanGenerarAlbara() => (EditModel!.Estat == EstatsDocumentEnum.Pendent);

    public async Task GenerarAlbaraAsync()
    {
        Result<GenerarAlbaraSegonsOfertaCmdResponse> response = await _formFacade.GenerarAlbaraSegonsOfertaAsync(RootModel!.OfertaVentaPkeysDto.KeyDoc);
        if (response.Succeeded)
        {
            await RefreshModelsAsync();
            DisplayToast(await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault()));
        }
        else
        {
            DisplayToast(await Result<int>.FailAsync(0, response.Messages.FirstOrDefault()));
        }
    }

    public bool GetCanGenerarFactura() => (EditModel!.Estat == EstatsDocumentEnum.Pendent);

    /// <summary>
    /// Works in two steps. The albarà is generated and the model reloaded first, then the date
    /// popup opens, and the factura is only generated when the user accepts it.
    /// </summary>
    public async Task GenerarFacturaAsync()
    {
        Result<GenerarAlbaraSegonsOfertaCmdResponse> responseAlbara = await _formFacade.GenerarAlbaraSegonsOfertaAsync(RootModel!.OfertaVentaPkeysDto.KeyDoc);
        if (responseAlbara.Succeeded)
        {
            await RefreshModelsAsync();
            ShowFacturarPopup();
        }
        else
        {
            DisplayToast(await Result<int>.FailAsync(0, responseAlbara.Messages.FirstOrDefault()));
        }
    }

    /// <summary>
    /// Reloads by the current Id, resubscribes to the fresh model and rebuilds RootModel from it.
    /// </summary>
    private async Task RefreshModelsAsync()
    {
        EditModel = await _formFacade.InitEditModelAsync(EditModel!.Id);
        EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;
        // Reuses the current _selMoneda, so it must have been set earlier by an edit load, a new
        // quote's save, a client pick or a currency pick.
        RootModel = new(new(EditModel.KeyDoc), EditModel.Estat, EditModel.CodiEmpresa, EditModel.CodiMagatzem, _selMoneda!.DecimalPreu, _selMoneda!.DecimalImport);
    }

    /// <summary>
    /// The billing date defaults to the session's working date, and the accept handler sends
    /// whatever DataFacturacio holds at that time.
    /// </summary>
    private void ShowFacturarPopup()
    {
        if (EditModel is not null)
        {
            DataFacturacio = SessioDto.DataTreball;
            _facturarMessagePopupVisible = true;
        }
    }

    private bool _facturarMessagePopupVisible = false;

    public bool GetFacturarPopup() => _facturarMessagePopupVisible;

    /// <summary>
    /// The popup is hidden before the call. No reload follows, so EditModel keeps the state from
    /// the reload done after the albarà step.
    /// </summary>
    public async Task OnAcceptFacturarMessagePopupClickAsync()
    {
        _facturarMessagePopupVisible = false;

        Result<GenerarFacturaSegonsOfertaCmdResponse> responseFactura = await _formFacade.GenerarFacturaSegonsOfertaAsync(RootModel!.OfertaVentaPkeysDto.KeyDoc, DataFacturacio);
        if (responseFactura.Succeeded)
        {
            DisplayToast(await Result<int>.SuccessAsync(1, responseFactura.Messages.FirstOrDefault()));
        }
        else
        {
            DisplayToast(await Result<int>.FailAsync(0, responseFactura.Messages.FirstOrDefault()));
        }
    }

    /// <summary>
    /// Rejecting only hides the popup, and the albarà already generated stays.
    /// </summary>
    public void OnRejectFacturarMessagePopupClick() => _facturarMessagePopupVisible = false;

    #region IDisposable interface

    /// <summary>
    /// Mask for new models, which have no currency loaded yet.
    /// </summary>
    private const string DefDecimalsImportMask = "N2";
    private bool disposed = false;

    /// <summary>
    /// The disposed flag makes repeat calls do nothing. Unsubscribing runs only on an explicit
    /// Dispose, not from the finalizer.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                _formStateContext.OnChange -= OnFormStateHasChangedEventHandler;
                // Detaches only the current EditModel, so it must be non-null here.
                EditModel!.PropertyChanged -= OnViewModelPropertyChangedEventHandler;
            }

            disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // An explicit Dispose has already done the cleanup, so the finalizer is skipped.
        GC.SuppressFinalize(this);
    }

    ~OfertaVentaFormController()
    {
        Dispose(false);
    }

    #endregion

}
