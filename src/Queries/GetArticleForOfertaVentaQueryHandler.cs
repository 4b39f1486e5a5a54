using Dotnetsvcs.DbCtx.Abstractions;
using MediatR;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Queries;

/// <summary>
/// The article's data for a line of the quote: the quote's date, warehouse and discounts, and the
/// article's sale price in the quote's currency (× its CanviDivisa, rounded to its price decimals).
/// </summary>
internal class GetArticleForOfertaVentaQueryHandler(IDbCtxWrapperFactory dbCtxWrapperFactory)
    : IRequestHandler<GetArticleForOfertaVentaQuery, Result<ArticleDocumentVentaDto>>
{
    public async Task<Result<ArticleDocumentVentaDto>> Handle(GetArticleForOfertaVentaQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var oferta = await ctx.FindAsync<OfertaVenta>(request.KeyDoc);
        var article = await ctx.FindAsync<Article>(request.CodiEmpresa, request.CodiArticle);
        if (oferta == null || article == null)
            return Result<ArticleDocumentVentaDto>.Fail(new() { CodiArticle = request.CodiArticle }, "Article no trobat");
        int decimals = (await ctx.FindAsync<Moneda>(oferta.CodiMoneda))?.DecimalPreu ?? 2;
        var dto = article.CopyTo(new ArticleDocumentVentaDto());
        (dto.Data, dto.CodiMagatzem, dto.DescompteEspecial, dto.DescompteProntoPago) = (oferta.Data, oferta.CodiMagatzem, oferta.DescompteEspecial, oferta.DescompteProntoPago);
        dto.PreuDivisa = Math.Round(article.PreuVenta * (oferta.CanviDivisa == 0 ? 1 : oferta.CanviDivisa), decimals, MidpointRounding.AwayFromZero);
        return Result<ArticleDocumentVentaDto>.Success(dto);
    }
}
