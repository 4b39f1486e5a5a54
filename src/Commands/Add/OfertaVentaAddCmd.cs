/*
 * Adds a sales quote through MediatR, running MainHandleAsync in the ReadCommitted transaction
 * that AddCmdHandlerBase provides. MainHandleAsync copies the model onto a new OfertaVenta and
 * gives it a fresh Id, the Pendent state and the next quote number for its company, exercise and
 * series. It then inserts the row, reads it back to learn its database KeyDoc, and has
 * OfertaVentaImports recalculate its amounts. The re-read row stays in _oferta so the success
 * response can report its Id, keys and state.
 */
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Infrastructure.DbMessages;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Enums;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaSharedStd.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Add;

/// <summary>Response for adding a quote: the new quote's Id, keys and state.</summary>
public record OfertaVentaAddCmdResponse : IAltaRes
{
    public Guid Id { get; init; }
    public OfertaVentaPkeysDto OfertaVentaPkeysDto { get; init; } = default!;
    public EstatsDocumentEnum Estat { get; init; }
    public int ResultCode { get; init; }
    public string ResultMessage { get; init; } = string.Empty;
}

/// <summary>Stores the model as a new quote, with the next number of its company, exercise and series.</summary>
public record OfertaVentaAddCmd(OfertaVentaModel Model) : IFeatureReq, IRequest<Result<OfertaVentaAddCmdResponse>>;

internal class OfertaVentaAddCmdHandler
: AddCmdHandlerBase<OfertaVenta, OfertaVentaAddCmd, OfertaVentaAddCmdResponse>,
  IRequestHandler<OfertaVentaAddCmd, Result<OfertaVentaAddCmdResponse>>
{
    private readonly ILogger<OfertaVentaAddCmdHandler> _logger;
    private readonly IStringLocalizer<AppTranslation> _myTrad;
    /// <summary>
    /// Shared between MainHandleAsync and CreateSuccedResponse. The response builder reads whatever
    /// quote MainHandleAsync last stored here, so it must run after that method.
    /// </summary>
    private OfertaVenta _oferta = new();

    public OfertaVentaAddCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger<OfertaVentaAddCmdHandler> logger)
        : base(dbCtxWrapperFactory)
    {
        _logger = logger;
        _myTrad = trad;
        MainHandleDelegate = MainHandleAsync;
        MethodInvoker = nameof(OfertaVentaAddCmdHandler);
    }

    public async Task<Result<OfertaVentaAddCmdResponse>> Handle(OfertaVentaAddCmd command, CancellationToken cancellationToken)
        => await ExecuteHandlerAsync(command, IsolationLevel.ReadCommitted, MainHandleDelegate, cancellationToken);

    public async Task<Result<OfertaVentaAddCmdResponse>> MainHandleAsync(OfertaVentaAddCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken)
    {
        var model = command.Model;
        _oferta = model.CopyTo(new OfertaVenta());
        _oferta.Id = Guid.NewGuid();
        // Zeroed so the insert leaves the key to the database, whatever value the model carried.
        _oferta.KeyDoc = 0;
        _oferta.Estat = EstatsDocumentEnum.Pendent;
        // MaxAsync over int? yields null when the series is still empty, and ?? 0 turns that into
        // a first number of 1. A highest number of 41 gives 42.
        _oferta.CodiOferta = 1 + (await ctx.SetAsNoTracking<OfertaVenta>()
            .Where(w => w.CodiEmpresa == model.CodiEmpresa && w.CodiExercici == model.CodiExercici && w.CodiSerie == model.CodiSerie)
            .MaxAsync(m => (int?)m.CodiOferta, cancellationToken) ?? 0);
        await ctx.InsertAsync(_oferta);
        // The KeyDoc comes from the table's trigger; the new row is found again by its Id.
        _oferta = await ctx.SetAsNoTracking<OfertaVenta>().FirstAsync(w => w.Id == _oferta.Id, cancellationToken);
        // Runs after the re-read because it needs the KeyDoc the database assigned, and it runs in
        // the same transaction as the insert.
        await OfertaVentaImports.RecalcularAsync(ctx, _oferta.KeyDoc);
        DbIResult = 1;
        return await SuccedResponseAsync();
    }

    /// <summary>
    /// ResultCode is always 1 here, whatever DbIResult holds.
    /// </summary>
    public override OfertaVentaAddCmdResponse CreateSuccedResponse(string message) => new()
    {
        Id = _oferta.Id,
        OfertaVentaPkeysDto = new(_oferta.KeyDoc),
        Estat = _oferta.Estat,
        ResultCode = 1,
        ResultMessage = message,
    };

    /// <summary>
    /// The failure response reports DbIResult as ResultCode and sets no Id or keys, so
    /// OfertaVentaPkeysDto is null in it.
    /// </summary>
    public override OfertaVentaAddCmdResponse CreateFailedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };

    public override string GetTranslation(int dbResult) => _myTrad[DbResultsMap.GetDbMessageMap(dbResult)];

    public override void LogError(Exception ex, string message) => _logger.LogError(ex, message);
}
