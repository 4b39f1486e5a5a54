/*
 * Declares the asynchronous operations a quote form relies on: building a model for a new, edited
 * or cloned quote, saving it as an add or an edit, fetching client, address, currency,
 * exchange-rate and warehouse data, and generating a follow-on document from a quote picked by its
 * integer key.
 */
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.MonedaCanviFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.SessioFeatures.Projections;
using MyApp.Common.Data.Projections;
using MyApp.Common.Wrapper;
using MyApp.Facade.UI.Abstractions.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddAlbara;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddComanda;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddFactura;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Facade;
public interface IOfertaVentaFormFacade : IFacade
{
    /// <summary>
    /// Saves a new quote and returns the add-command response.
    /// </summary>
    Task<Result<OfertaVentaAddCmdResponse>> AltaNovaOfertaAsync(OfertaVentaModel model);
    /// <summary>
    /// Counterpart of AltaNovaOfertaAsync for a model that already exists; the outcome comes back
    /// wrapped in a Result carrying the edit-command response.
    /// </summary>
    Task<Result<OfertaVentaEditCmdResponse>> SaveExistentModelAsync(OfertaVentaModel model);
    Task<SessioDto> GetSessioAsync();
    Task<OfertaVentaModel> InitNouModelAsync(int codiExercici, string codiSerie, int codiMagatzem);
    Task<OfertaVentaModel> InitEditModelAsync(Guid id);
    Task<OfertaVentaModel> InitCloneModelAsync(Guid id);
    Task<ClientDocumentVentaDto> GetSelClientDataForDocumentVentaAsync(int codiClient);
    /// <summary>
    /// The nullable return type allows no currency to come back, as do the exchange-rate and
    /// first-warehouse lookups below, so callers must check for null.
    /// </summary>
    Task<MonedaMinimalRes?> ObtenirMonedaAsync(string codiMoneda);
    Task<MonedaCanviMinimalRes?> ObtenirCanviMonedaAsync(string codiMoneda);
    Task<MagatzemMinimalRes?> GetFirstMagatzemAsync();
    Task<ClientAdrecaDocumentVentaDto> GetSelClientAdrecaDataForDocumentVentaAsync(int codiClient, int codiAdreca);
    Task<DocumentImportsReq> GetImportsAsync(int keyDoc);
    Task<Result<GenerarComandaSegonsOfertaCmdResponse>> GenerarComandaSegonsOfertaAsync(int keyDoc);
    Task<Result<GenerarAlbaraSegonsOfertaCmdResponse>> GenerarAlbaraSegonsOfertaAsync(int keyDoc);
    /// <summary>
    /// Unlike the order and delivery-note variants, generating an invoice also takes the invoicing
    /// date.
    /// </summary>
    Task<Result<GenerarFacturaSegonsOfertaCmdResponse>> GenerarFacturaSegonsOfertaAsync(int keyDoc, DateTime dataFacturacio);
}
