/*
 * Adds a line to an existing sales quote. OfertaVentaArticleCmdHandlerBase gives the line handlers
 * a shared Handle that runs their MainHandleAsync in a ReadCommitted transaction, along with
 * AssignaImports for line amounts and the translation and logging hooks. The add handler loads the
 * quote, numbers the line after the quote's highest Linia, works out its amounts from the quote's
 * exchange rate and inserts it. Only when the insert succeeds does it recalculate the quote's
 * totals, in the same transaction.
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
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Add;

/// <summary>Stores the model as a new line of its quote, numbered after the quote's last line.</summary>
public record OfertaVentaArticleAddCmd(OfertaVentaArticleModel Model) : IFeatureReq, IRequest<Result<OfertaVentaArticleAddCmdResponse>>;

/// <summary>
/// Base of the handlers that store, change or delete a quote line: one transaction, and the
/// quote's amounts worked out again (OfertaVentaImports) in it.
/// </summary>
internal abstract class OfertaVentaArticleCmdHandlerBase<TCmd, TResp>(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger logger)
    : AddCmdHandlerBase<OfertaVentaArticle, TCmd, TResp>(dbCtxWrapperFactory), IRequestHandler<TCmd, Result<TResp>>
    where TCmd : IRequest<Result<TResp>>
    where TResp : IAltaRes
{
    public Task<Result<TResp>> Handle(TCmd command, CancellationToken cancellationToken)
    {
        // Set on every call from the runtime type, so each derived handler reports under its own
        // class name, such as OfertaVentaArticleAddCmdHandler.
        MethodInvoker = GetType().Name;
        return ExecuteHandlerAsync(command, IsolationLevel.ReadCommitted, MainHandleAsync, cancellationToken);
    }

    protected abstract Task<Result<TResp>> MainHandleAsync(TCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken);

    /// <summary>ImportDivisa in the quote's currency; Import in the company's (÷ CanviDivisa, 1 if 0).</summary>
    protected static void AssignaImports(OfertaVentaArticle linia, OfertaVenta oferta)
    {
        linia.ImportDivisa = OfertaVentaImports.ImportDivisa(linia);
        // ImportDivisa 250 with CanviDivisa 2.5 gives Import 100. With CanviDivisa 0 the divisor
        // becomes 1, so Import equals ImportDivisa.
        linia.Import = linia.ImportDivisa / (oferta.CanviDivisa == 0 ? 1 : oferta.CanviDivisa);
    }

    public override string GetTranslation(int dbResult) => trad[DbResultsMap.GetDbMessageMap(dbResult)];

    public override void LogError(Exception ex, string message) => logger.LogError(ex, message);
}

internal class OfertaVentaArticleAddCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger<OfertaVentaArticleAddCmdHandler> logger)
    : OfertaVentaArticleCmdHandlerBase<OfertaVentaArticleAddCmd, OfertaVentaArticleAddCmdResponse>(dbCtxWrapperFactory, trad, logger)
{
    private OfertaVentaArticle _linia = new();

    protected override async Task<Result<OfertaVentaArticleAddCmdResponse>> MainHandleAsync(OfertaVentaArticleAddCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken)
    {
        var oferta = await ctx.FindAsync<OfertaVenta>(command.Model.KeyDoc);
        // A missing quote ends the command with a failed response before anything is written.
        if (oferta == null) return await FailedResponseAsync(0);
        _linia = command.Model.CopyTo(new OfertaVentaArticle());
        _linia.Linia = 1 + (await ctx.SetAsNoTracking<OfertaVentaArticle>().Where(w => w.KeyDoc == oferta.KeyDoc)
            .MaxAsync(m => (int?)m.Linia, cancellationToken) ?? 0);
        // Needs the loaded quote for its CanviDivisa, and runs before the insert so the stored row
        // already holds both amounts.
        AssignaImports(_linia, oferta);
        DbIResult = await ctx.InsertAsync(_linia);
        // When the insert fails, the method returns before the recalculation, so the quote's
        // totals are only reworked once the line is actually stored.
        if (!IsDbSuccess(DbIResult)) return await FailedResponseAsync(DbIResult);
        await OfertaVentaImports.RecalcularAsync(ctx, oferta.KeyDoc);
        return await SuccedResponseAsync();
    }

    /// <summary>
    /// The keys come from _linia, which MainHandleAsync filled, including the Linia number it
    /// worked out.
    /// </summary>
    public override OfertaVentaArticleAddCmdResponse CreateSuccedResponse(string message)
        => new() { OfertaVentaArticlePkeysDto = new(_linia.KeyDoc, _linia.Linia), ResultCode = 1, ResultMessage = message };

    public override OfertaVentaArticleAddCmdResponse CreateFailedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };
}
