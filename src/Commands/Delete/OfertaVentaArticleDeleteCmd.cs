/*
 * Removes one line of a quote and then recalculates the quote's header from the lines that remain,
 * using the context and transaction the inherited handler base supplies. The row is matched on
 * both KeyDoc and Linia, so other lines of the same quote and lines of other quotes are untouched.
 */
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using FirebirdSql.Data.FirebirdClient;
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Wrapper;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;

namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Delete;

public record OfertaVentaArticleDeleteCmdResponse : IAltaRes
{
    public int ResultCode { get; init; }
    public string ResultMessage { get; init; } = string.Empty;
}

/// <summary>Deletes the quote's line with these keys.</summary>
public record OfertaVentaArticleDeleteCmd(int KeyDoc, int Linia) : IFeatureReq, IRequest<Result<OfertaVentaArticleDeleteCmdResponse>>;

internal class OfertaVentaArticleDeleteCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger<OfertaVentaArticleDeleteCmdHandler> logger)
    : OfertaVentaArticleCmdHandlerBase<OfertaVentaArticleDeleteCmd, OfertaVentaArticleDeleteCmdResponse>(dbCtxWrapperFactory, trad, logger)
{
    protected override async Task<Result<OfertaVentaArticleDeleteCmdResponse>> MainHandleAsync(OfertaVentaArticleDeleteCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken)
    {
        // KeyDoc and Linia are sent as Firebird parameters rather than placed in the SQL text, and
        // DbIResult keeps the statement's result for the responses below.
        DbIResult = await ctx.ExecuteSqlRawAsync("DELETE FROM OFERTA_VENTA_ARTICLE WHERE KEYDOC = @KEYDOC AND LINIA = @LINIA",
            new FbParameter("KEYDOC", command.KeyDoc), new FbParameter("LINIA", command.Linia));
        // A result that is not positive, such as 0 when no row matched, ends here and skips the
        // recalculation.
        if (!IsDbSuccess(DbIResult)) return await FailedResponseAsync(DbIResult);
        // This runs after the delete on the same context, so the recomputed line count and amounts
        // no longer include the removed line.
        await OfertaVentaImports.RecalcularAsync(ctx, command.KeyDoc);
        return await SuccedResponseAsync();
    }

    public override OfertaVentaArticleDeleteCmdResponse CreateSuccedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };

    public override OfertaVentaArticleDeleteCmdResponse CreateFailedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };
}
