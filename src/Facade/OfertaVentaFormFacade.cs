/*
 * Turns each quote-form operation into one MediatR request and returns its reply, filling in the
 * company, channel and work date from the user session where a request needs them. Saving uses
 * OfertaVentaAddCmd for a new quote and OfertaVentaEditCmd for an existing one. Loading uses
 * GetOfertaVentaModelQuery for both edit and clone, and its flag tells the two apart.
 */
using MediatR;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.MonedaCanviFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.SessioFeatures.Projections;
using MyApp.Common.Data.Projections;
using MyApp.Common.Services;
using MyApp.Common.Wrapper;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddAlbara;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddComanda;
using MyApp.OfertesVentaFormStd.Plugin.Commands.AddFactura;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaFormStd.Plugin.Queries;

namespace MyApp.OfertesVentaFormStd.Plugin.Facade;

/// <summary>The quote form's operations as MediatR requests, in the signed-in user's session.</summary>
public class OfertaVentaFormFacade(IMediator mediator, ISessioInfoService sessioInfoService) : IOfertaVentaFormFacade
{
    /// <summary>
    /// GetSessio runs on each access, so every call reads the session afresh; InitNouModelAsync
    /// reads it three times.
    /// </summary>
    private SessioDto Sessio => sessioInfoService.GetSessio();

    public Task<Result<OfertaVentaAddCmdResponse>> AltaNovaOfertaAsync(OfertaVentaModel model) => mediator.Send(new OfertaVentaAddCmd(model));

    public Task<Result<OfertaVentaEditCmdResponse>> SaveExistentModelAsync(OfertaVentaModel model) => mediator.Send(new OfertaVentaEditCmd(model));

    /// <summary>
    /// Completes synchronously with the current session.
    /// </summary>
    public Task<SessioDto> GetSessioAsync() => Task.FromResult(Sessio);

    public Task<OfertaVentaModel> InitNouModelAsync(int codiExercici, string codiSerie, int codiMagatzem)
        => mediator.Send(new GetOfertaVentaNouModelQuery(Sessio.CodiEmpresa, Sessio.CodiCanal, codiExercici, codiSerie, codiMagatzem, Sessio.DataTreball));

    public Task<OfertaVentaModel> InitEditModelAsync(Guid id) => mediator.Send(new GetOfertaVentaModelQuery(id, false));

    /// <summary>
    /// Sends the same query as InitEditModelAsync, but with the flag set to true.
    /// </summary>
    public Task<OfertaVentaModel> InitCloneModelAsync(Guid id) => mediator.Send(new GetOfertaVentaModelQuery(id, true));

    /// <summary>
    /// Client data and delivery addresses are looked up within the session's company.
    /// </summary>
    public Task<ClientDocumentVentaDto> GetSelClientDataForDocumentVentaAsync(int codiClient) => mediator.Send(new GetClientDocumentVentaQuery(Sessio.CodiEmpresa, codiClient));

    public Task<MonedaMinimalRes?> ObtenirMonedaAsync(string codiMoneda) => mediator.Send(new GetMonedaQuery(codiMoneda));

    public Task<MonedaCanviMinimalRes?> ObtenirCanviMonedaAsync(string codiMoneda) => mediator.Send(new GetMonedaCanviQuery(codiMoneda));

    /// <summary>
    /// Asks for the first warehouse of the session's company, and the result may be null.
    /// </summary>
    public Task<MagatzemMinimalRes?> GetFirstMagatzemAsync() => mediator.Send(new GetFirstMagatzemQuery(Sessio.CodiEmpresa));

    public Task<ClientAdrecaDocumentVentaDto> GetSelClientAdrecaDataForDocumentVentaAsync(int codiClient, int codiAdreca)
        => mediator.Send(new GetClientAdrecaDocumentVentaQuery(Sessio.CodiEmpresa, codiClient, codiAdreca));

    public Task<DocumentImportsReq> GetImportsAsync(int keyDoc) => mediator.Send(new GetOfertaVentaImportsQuery(keyDoc));

    /// <summary>
    /// The order and delivery-note commands take the session's work date, while the invoice command
    /// takes the date the caller passes in.
    /// </summary>
    public Task<Result<GenerarComandaSegonsOfertaCmdResponse>> GenerarComandaSegonsOfertaAsync(int keyDoc)
        => mediator.Send(new GenerarComandaSegonsOfertaCmd(keyDoc, Sessio.DataTreball));

    public Task<Result<GenerarAlbaraSegonsOfertaCmdResponse>> GenerarAlbaraSegonsOfertaAsync(int keyDoc)
        => mediator.Send(new GenerarAlbaraSegonsOfertaCmd(keyDoc, Sessio.DataTreball));

    public Task<Result<GenerarFacturaSegonsOfertaCmdResponse>> GenerarFacturaSegonsOfertaAsync(int keyDoc, DateTime dataFacturacio)
        => mediator.Send(new GenerarFacturaSegonsOfertaCmd(keyDoc, dataFacturacio));
}
