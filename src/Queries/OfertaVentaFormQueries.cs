/*
 * Answers the quote form's requests for a new or stored quote model and for client, address,
 * currency, exchange-rate, warehouse and amount data. Each handler opens and disposes its own
 * context. Both model handlers pass their model to AssignaRelacionsAsync, which looks up each
 * related record by the model's current codes and hands it, or null when missing, to the model's
 * AssignaRelacio methods. The client handler calls the exchange-rate handler in-process for the
 * latest rate.
 */
using Dotnetsvcs.DbCtx.Abstractions;
using MediatR;
using Microsoft.EntityFrameworkCore;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.MonedaCanviFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Common.Data.Projections;
using MyApp.Common.Enums;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Queries;

/// <summary>A new, unsaved quote of this company, channel, exercise, series and warehouse, dated on the work date.</summary>
public record GetOfertaVentaNouModelQuery(int CodiEmpresa, int CodiCanal, int CodiExercici, string CodiSerie, int CodiMagatzem, DateTime DataTreball) : IRequest<OfertaVentaModel>;

/// <summary>The stored quote with this Id; with PerClonar, as an unsaved copy to store as a new quote.</summary>
public record GetOfertaVentaModelQuery(Guid Id, bool PerClonar) : IRequest<OfertaVentaModel>;

/// <summary>
/// The client's sales-document defaults, with its default address, latest exchange rate and import
/// decimals; throws when the client does not exist.
/// </summary>
public record GetClientDocumentVentaQuery(int CodiEmpresa, int CodiClient) : IRequest<ClientDocumentVentaDto>;

/// <summary>
/// One address of the client; throws when it does not exist.
/// </summary>
public record GetClientAdrecaDocumentVentaQuery(int CodiEmpresa, int CodiClient, int CodiAdreca) : IRequest<ClientAdrecaDocumentVentaDto>;

/// <summary>
/// The currency, or null when its code matches no row.
/// </summary>
public record GetMonedaQuery(string CodiMoneda) : IRequest<MonedaMinimalRes?>;

/// <summary>The currency's latest stored exchange rate.</summary>
public record GetMonedaCanviQuery(string CodiMoneda) : IRequest<MonedaCanviMinimalRes?>;

/// <summary>The company's warehouse with the lowest code.</summary>
public record GetFirstMagatzemQuery(int CodiEmpresa) : IRequest<MagatzemMinimalRes?>;

/// <summary>
/// The stored quote's amounts copied into a DocumentImportsReq; throws when KeyDoc matches no
/// quote.
/// </summary>
public record GetOfertaVentaImportsQuery(int KeyDoc) : IRequest<DocumentImportsReq>;

internal class OfertaVentaFormQueriesHandler(IDbCtxWrapperFactory dbCtxWrapperFactory) :
    IRequestHandler<GetOfertaVentaNouModelQuery, OfertaVentaModel>,
    IRequestHandler<GetOfertaVentaModelQuery, OfertaVentaModel>,
    IRequestHandler<GetClientDocumentVentaQuery, ClientDocumentVentaDto>,
    IRequestHandler<GetClientAdrecaDocumentVentaQuery, ClientAdrecaDocumentVentaDto>,
    IRequestHandler<GetMonedaQuery, MonedaMinimalRes?>,
    IRequestHandler<GetMonedaCanviQuery, MonedaCanviMinimalRes?>,
    IRequestHandler<GetFirstMagatzemQuery, MagatzemMinimalRes?>,
    IRequestHandler<GetOfertaVentaImportsQuery, DocumentImportsReq>
{
    public async Task<OfertaVentaModel> Handle(GetOfertaVentaNouModelQuery request, CancellationToken cancellationToken)
    {
        // Only the header fields from the request are set; codes not set here keep the model's
        // defaults and are still looked up by AssignaRelacionsAsync.
        var model = new OfertaVentaModel
        {
            CodiEmpresa = request.CodiEmpresa,
            CodiCanal = request.CodiCanal,
            CodiExercici = request.CodiExercici,
            CodiSerie = request.CodiSerie,
            CodiMagatzem = request.CodiMagatzem,
            Data = request.DataTreball,
            Estat = EstatsDocumentEnum.Pendent,
        };
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        await AssignaRelacionsAsync(ctx, model);
        return model;
    }

    public async Task<OfertaVentaModel> Handle(GetOfertaVentaModelQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        // FirstAsync throws when no quote has this Id.
        var oferta = await ctx.SetAsNoTracking<OfertaVenta>().FirstAsync(w => w.Id == request.Id, cancellationToken);
        var model = oferta.CopyTo(new OfertaVentaModel());
        // A clone is flagged new and has its identity cleared: Id becomes empty, KeyDoc and
        // CodiOferta become 0 and Estat goes back to Pendent. Every other copied field, client and
        // amounts included, is kept.
        model.SetIsNewState(request.PerClonar);
        if (request.PerClonar)
        {
            model.Id = Guid.Empty;
            model.KeyDoc = 0;
            model.CodiOferta = 0;
            model.Estat = EstatsDocumentEnum.Pendent;
        }
        await AssignaRelacionsAsync(ctx, model);
        return model;
    }

    /// <summary>Fills the model's one-row lookup lists with its current client, warehouse, currency and so on.</summary>
    private static async Task AssignaRelacionsAsync(IDbCtxWrapper ctx, OfertaVentaModel model)
    {
        // A missing client gives null; then no addresses are read and AssignaRelacioClient
        // receives null.
        var client = await ctx.FindAsync<Client>(model.CodiEmpresa, model.CodiClient);
        // The client's addresses are attached to the found entity first, so the model receives the
        // client together with all its addresses.
        if (client != null) client.Adreces = await ctx.SetAsNoTracking<ClientAdreca>().Where(w => w.CodiEmpresa == client.CodiEmpresa && w.CodiClient == client.CodiClient).ToListAsync();
        model.AssignaRelacioClient(client);
        model.AssignaRelacioMagatzem(await ctx.FindAsync<Magatzem>(model.CodiEmpresa, model.CodiMagatzem));
        model.AssignaRelacioCreditor(await ctx.FindAsync<Creditor>(model.CodiEmpresa, model.CodiCreditor));
        // Currency, country, payment method and IVA modality are found by their code alone; the
        // other relations are found by company and code.
        model.AssignaRelacioMoneda(await ctx.FindAsync<Moneda>(model.CodiMoneda));
        model.AssignaRelacioPais(await ctx.FindAsync<Pais>(model.CodiPaisEnvio));
        model.AssignaRelacioTarifa(await ctx.FindAsync<Tarifa>(model.CodiEmpresa, model.CodiTarifa));
        model.AssignaRelacioFormaPago(await ctx.FindAsync<FormaPago>(model.CodiFormaPago));
        model.AssignaRelacioRepresentant(await ctx.FindAsync<Representant>(model.CodiEmpresa, model.CodiRepresentant));
        model.AssignaRelacioModIva(await ctx.FindAsync<ModalitatIva>(model.CodiModalitatIva));
    }

    public async Task<ClientDocumentVentaDto> Handle(GetClientDocumentVentaQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var client = await ctx.FindAsync<Client>(request.CodiEmpresa, request.CodiClient)
            ?? throw new InvalidOperationException($"Client {request.CodiClient} no trobat");
        var dto = client.CopyTo(new ClientDocumentVentaDto());
        // The default address is the one numbered by the client's CodiAdreca. When it exists, it
        // is copied into the same DTO after the client, and its shipping country becomes
        // PaisEnvio.
        var adreca = await ctx.FindAsync<ClientAdreca>(client.CodiEmpresa, client.CodiClient, client.CodiAdreca);
        if (adreca != null)
        {
            adreca.CopyTo(dto);
            dto.PaisEnvio = adreca.CodiPaisEnvio;
        }
        // No stored rate gives 1, and no currency row gives 2 import decimals; a client whose
        // currency has no rates gets CanviDivisa 1.
        dto.CanviDivisa = (await Handle(new GetMonedaCanviQuery(client.CodiMoneda), cancellationToken))?.Canvi ?? 1;
        dto.NumDecimalsImport = (await ctx.FindAsync<Moneda>(client.CodiMoneda))?.DecimalImport ?? 2;
        return dto;
    }

    public async Task<ClientAdrecaDocumentVentaDto> Handle(GetClientAdrecaDocumentVentaQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var adreca = await ctx.FindAsync<ClientAdreca>(request.CodiEmpresa, request.CodiClient, request.CodiAdreca)
            ?? throw new InvalidOperationException($"Adreça {request.CodiAdreca} no trobada");
        return adreca.CopyTo(new ClientAdrecaDocumentVentaDto());
    }

    public async Task<MonedaMinimalRes?> Handle(GetMonedaQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        return (await ctx.FindAsync<Moneda>(request.CodiMoneda))?.CopyTo(new MonedaMinimalRes());
    }

    public async Task<MonedaCanviMinimalRes?> Handle(GetMonedaCanviQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        // The latest by Data: of two rates, the one with the later Data is returned; a currency
        // with no rates gives null.
        var canvi = await ctx.SetAsNoTracking<MonedaCanvi>().Where(w => w.CodiMoneda == request.CodiMoneda)
            .OrderByDescending(o => o.Data).FirstOrDefaultAsync(cancellationToken);
        return canvi?.CopyTo(new MonedaCanviMinimalRes());
    }

    public async Task<MagatzemMinimalRes?> Handle(GetFirstMagatzemQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        // The lowest code of the company: warehouses 3, 1 and 7 give 1, and a company with none
        // gives null.
        var magatzem = await ctx.SetAsNoTracking<Magatzem>().Where(w => w.CodiEmpresa == request.CodiEmpresa)
            .OrderBy(o => o.CodiMagatzem).FirstOrDefaultAsync(cancellationToken);
        return magatzem?.CopyTo(new MagatzemMinimalRes());
    }

    public async Task<DocumentImportsReq> Handle(GetOfertaVentaImportsQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var oferta = await ctx.FindAsync<OfertaVenta>(request.KeyDoc) ?? throw new InvalidOperationException($"Oferta {request.KeyDoc} no trobada");
        // Copies the quote's stored amounts; nothing is recalculated from its lines.
        return oferta.CopyTo(new DocumentImportsReq());
    }
}
