/*
 * Overwrites one stored quote line with the values of an edited model and then recalculates the
 * quote that owns it. The line is loaded by KeyDoc and Linia, filled from the model and given its
 * amounts against the header. It is then written back, and the header recalculation follows only
 * if that write reports a positive result.
 */
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;

public record OfertaVentaArticleEditCmdResponse : IAltaRes
{
    public int ResultCode { get; init; }
    public string ResultMessage { get; init; } = string.Empty;
}

/// <summary>Stores the model over the stored line with its KeyDoc and Linia.</summary>
public record OfertaVentaArticleEditCmd(OfertaVentaArticleModel Model) : IFeatureReq, IRequest<Result<OfertaVentaArticleEditCmdResponse>>;

internal class OfertaVentaArticleEditCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory, IStringLocalizer<AppTranslation> trad, ILogger<OfertaVentaArticleEditCmdHandler> logger)
    : OfertaVentaArticleCmdHandlerBase<OfertaVentaArticleEditCmd, OfertaVentaArticleEditCmdResponse>(dbCtxWrapperFactory, trad, logger)
{
    protected override async Task<Result<OfertaVentaArticleEditCmdResponse>> MainHandleAsync(OfertaVentaArticleEditCmd command, IDbCtxWrapper ctx, ITxWrapper tx, CancellationToken cancellationToken)
    {
        var oferta = await ctx.FindAsync<OfertaVenta>(command.Model.KeyDoc);
        var linia = await ctx.FindAsync<OfertaVentaArticle>(command.Model.KeyDoc, command.Model.Linia);
        // If either the quote or the line is missing, the command fails with result 0 before
        // anything is written.
        if (oferta == null || linia == null) return await FailedResponseAsync(0);
        // Copies the model's properties of the same name and type onto the loaded line;
        // AssignaImports runs after this, so it works on the copied values.
        command.Model.CopyTo(linia);
        AssignaImports(linia, oferta);
        DbIResult = await ctx.UpdateAsync(linia);
        if (!IsDbSuccess(DbIResult)) return await FailedResponseAsync(DbIResult);
        // Uses the loaded header's KeyDoc and runs after the line update, so the totals include
        // the new values.
        await OfertaVentaImports.RecalcularAsync(ctx, oferta.KeyDoc);
        return await SuccedResponseAsync();
    }

    /// <summary>
    /// Success always reports ResultCode 1, whatever the update returned, while failure reports
    /// DbIResult.
    /// </summary>
    public override OfertaVentaArticleEditCmdResponse CreateSuccedResponse(string message) => new() { ResultCode = 1, ResultMessage = message };

    public override OfertaVentaArticleEditCmdResponse CreateFailedResponse(string message) => new() { ResultCode = DbIResult, ResultMessage = message };
}
