/*
 * Defines a MediatR request keyed by CodiEmpresa, KeyDoc and CodiArticle, whose answer is an
 * ArticleDocumentVentaDto wrapped in a Result.
 */
using MediatR;
using MyApp.Common.Wrapper;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Queries;

public record GetArticleForOfertaVentaQuery(int CodiEmpresa, int KeyDoc, string CodiArticle)
    : IRequest<Result<ArticleDocumentVentaDto>>;
