/*
 * Forwards each line-form operation to MediatR as a query or command and returns its reply
 * unchanged. The exception is the article lookup, which takes the company from the current session
 * and turns a missing article into a near-empty DTO.
 */
using MediatR;
using MyApp.Common.Services;
using MyApp.Common.Wrapper;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaFormStd.Plugin.Queries;
using MyApp.OfertesVentaFormStd.Plugin.Queries.GetAll;
using MyApp.OfertesVentaSharedStd.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Facade;

/// <summary>The line form's operations as MediatR requests, in the signed-in user's company.</summary>
public class OfertaVentaArticleFormFacade(IMediator mediator, ISessioInfoService sessioInfoService) : IOfertaVentaArticleFormFacade
{
    /// <summary>
    /// Only the quote's KeyDoc from the keys reaches the new-line query.
    /// </summary>
    public Task<OfertaVentaArticleModel> InitNouModelAsync(OfertaVentaPkeysDto pkeys) => mediator.Send(new GetOfertaVentaArticleNouModelQuery(pkeys.KeyDoc));

    public Task<OfertaVentaArticleModel> InitEditModelAsync(int keyDoc, int linia) => mediator.Send(new GetOfertaVentaArticleModelQuery(keyDoc, linia));

    public Task<Result<OfertaVentaArticleAddCmdResponse>> AltaArticleAsync(OfertaVentaArticleModel model) => mediator.Send(new OfertaVentaArticleAddCmd(model));

    public Task<Result<OfertaVentaArticleEditCmdResponse>> SaveExistentModelAsync(OfertaVentaArticleModel model) => mediator.Send(new OfertaVentaArticleEditCmd(model));

    /// <summary>An unknown article gives only its code back.</summary>
    public async Task<ArticleDocumentVentaDto> GetSelArticleDataForDocumentVentaAsync(int keyDoc, string codiArticle)
    {
        var result = await mediator.Send(new GetArticleForOfertaVentaQuery(sessioInfoService.GetSessio().CodiEmpresa, keyDoc, codiArticle));
        // For code "A1" with no Data, the reply is a DTO whose CodiArticle is "A1" and whose other
        // fields keep their defaults; the result's messages are not passed on.
        return result.Data ?? new ArticleDocumentVentaDto { CodiArticle = codiArticle };
    }
}
