/*
 * Saves the edited header of an existing quote and recalculates its amounts inside a
 * read-committed transaction opened by AddCmdHandlerBase. MediatR calls Handle, which passes
 * MainHandleAsync to ExecuteHandlerAsync; the constructor wires MainHandleAsync in as
 * MainHandleDelegate. ExecuteHandlerAsync commits when the returned Result succeeded and rolls
 * back otherwise. Messages come from the localizer through DbResultsMap, and errors go to this
 * handler's logger.
 */
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Infrastructure.DbMessages;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;

public record OfertaVentaEditCmdResponse : IAltaRes
{
    public int ResultCode { get; init; }
    public string ResultMessage { get; init; } = string.Empty;
}

/// <summary>Stores the model's header fields over the stored quote with its KeyDoc.</summary>
public record OfertaVentaEditCmd(OfertaVentaModel Model) : IFeatureReq, IRequest<Result<OfertaVentaEditCmdResponse>>;

internal class OfertaVentaEditCmdHandler
: AddCmdHandlerBase<OfertaVenta, OfertaVentaEditCmd, OfertaVentaEditCmdResponse>,
  IRequestHandler<OfertaVentaEditCmd, Result<OfertaVentaEditCmdResponse>>
{
    private readonly ILogger<OfertaVentaEditCmdHandler> _logger;
    private readonly IStringLocalizer<AppTranslation> _myTrad;

    public OfertaVentaEditCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger<OfertaVentaEditCmdHandler> logger)
        : base(dbCtxWrapperFactory)
    {
        _logger = logger;
        _myTrad = trad;
        // MainHandleDelegate must be set here because Handle passes it to ExecuteHandlerAsync, and
        // MethodInvoker prefixes the logged error messages.
        MainHandleDelegate = MainHandleAsync;
        MethodInvoker = nameof(OfertaVentaEditCmdHandler);
    }

    public async Task<Result<OfertaVentaEditCmdResponse>> Handle(OfertaVentaEditCmd command, CancellationToken cancellationToken)
        => await ExecuteHandlerAsync(command, IsolationLevel.ReadCommitted, MainHandleDelegate, cancellationToken);

    public async Task<Result<OfertaVentaEditCmdResponse>> MainHandleAsync(OfertaVentaEditCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken)
    {
        var oferta = await ctx.FindAsync<OfertaVenta>(command.Model.KeyDoc);
        // An unknown KeyDoc fails with result 0, which also sets DbIResult to 0 for the failed
        // response.
        if (oferta == null) return await FailedResponseAsync(0);
        // Identity, number and state stay as stored; the amounts are worked out from the lines.
        var (id, codiOferta, estat) = (oferta.Id, oferta.CodiOferta, oferta.Estat);
        // CopyTo overwrites every writable property that has a same-typed model property,
        // including the stored ones, which is why the saved values are put back right after it.
        command.Model.CopyTo(oferta);
        (oferta.Id, oferta.CodiOferta, oferta.Estat) = (id, codiOferta, estat);
        DbIResult = await ctx.UpdateAsync(oferta);
        if (!IsDbSuccess(DbIResult)) return await FailedResponseAsync(DbIResult);
        // The recalculation follows the header update, so it uses the newly saved discounts,
        // ports, IRPF and currency rate.
        await OfertaVentaImports.RecalcularAsync(ctx, oferta.KeyDoc);
        return await SuccedResponseAsync();
    }

    public override OfertaVentaEditCmdResponse CreateSuccedResponse(string message) => new() { ResultCode = 1, ResultMessage = message };

    public override OfertaVentaEditCmdResponse CreateFailedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };

    /// <summary>
    /// Turns a database result into a translation key through DbResultsMap and looks that key up in
    /// the localizer.
    /// </summary>
    public override string GetTranslation(int dbResult) => _myTrad[DbResultsMap.GetDbMessageMap(dbResult)];

    public override void LogError(Exception ex, string message) => _logger.LogError(ex, message);
}
