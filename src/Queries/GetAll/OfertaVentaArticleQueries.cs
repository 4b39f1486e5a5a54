/*
 * Answers the quote-line requests, each handler opening its own database context for the one call
 * and disposing it before returning. Lines are read without tracking, so results are detached
 * copies. The single-line and new-line requests turn a missing quote or line into an
 * InvalidOperationException rather than a null. The key-name request works by reflection on the
 * entity types and never touches the database.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Dotnetsvcs.DbCtx.Abstractions;
using MediatR;
using Microsoft.EntityFrameworkCore;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Queries.GetAll;

/// <summary>The [Key] property names of the entity MyApp.Domain.Entities.EntityType, in key order.</summary>
public record GetPKeyFieldsQuery(string EntityType) : IRequest<IReadOnlyList<string>>;

/// <summary>The quote's lines by Linia, already read: the context is gone when they are enumerated.</summary>
public record GetAllOfertaVentaArticleQuery(int KeyDoc) : IRequest<IQueryable<OfertaVentaArticle>>;

/// <summary>A new line of the quote: its company, warehouse and date, quantity 1.</summary>
public record GetOfertaVentaArticleNouModelQuery(int KeyDoc) : IRequest<OfertaVentaArticleModel>;

/// <summary>
/// One stored line as an edit model marked as not new; throws InvalidOperationException when KeyDoc
/// and Linia match no line.
/// </summary>
public record GetOfertaVentaArticleModelQuery(int KeyDoc, int Linia) : IRequest<OfertaVentaArticleModel>;

internal class OfertaVentaArticleQueriesHandler(IDbCtxWrapperFactory dbCtxWrapperFactory) :
    IRequestHandler<GetPKeyFieldsQuery, IReadOnlyList<string>>,
    IRequestHandler<GetAllOfertaVentaArticleQuery, IQueryable<OfertaVentaArticle>>,
    IRequestHandler<GetOfertaVentaArticleNouModelQuery, OfertaVentaArticleModel>,
    IRequestHandler<GetOfertaVentaArticleModelQuery, OfertaVentaArticleModel>
{
    public Task<IReadOnlyList<string>> Handle(GetPKeyFieldsQuery request, CancellationToken cancellationToken)
    {
        // The type is looked up by name in the entities' namespace and assembly; throwOnError true
        // makes an unknown name throw instead of giving null. Ordering by MetadataToken follows
        // declaration order in practice, so a type declaring KeyDoc before Linia gives ["KeyDoc",
        // "Linia"].
        var type = typeof(OfertaVentaArticle).Assembly.GetType($"{typeof(OfertaVentaArticle).Namespace}.{request.EntityType}", true)!;
        return Task.FromResult<IReadOnlyList<string>>(type.GetProperties().Where(p => p.IsDefined(typeof(KeyAttribute)))
            .OrderBy(p => p.MetadataToken).Select(p => p.Name).ToList());
    }

    public async Task<IQueryable<OfertaVentaArticle>> Handle(GetAllOfertaVentaArticleQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        // The rows are read while the context is still open; the returned IQueryable wraps that
        // in-memory list, so any further LINQ on it runs in memory. A KeyDoc with no lines gives
        // an empty sequence.
        return (await ctx.SetAsNoTracking<OfertaVentaArticle>().Where(w => w.KeyDoc == request.KeyDoc)
            .OrderBy(o => o.Linia).ToListAsync(cancellationToken)).AsQueryable();
    }

    public async Task<OfertaVentaArticleModel> Handle(GetOfertaVentaArticleNouModelQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        // The new line takes the quote's company, warehouse and date; a missing quote throws
        // rather than giving a line with no parent.
        var oferta = await ctx.FindAsync<OfertaVenta>(request.KeyDoc) ?? throw new InvalidOperationException($"Oferta {request.KeyDoc} no trobada");
        return new() { KeyDoc = oferta.KeyDoc, CodiEmpresa = oferta.CodiEmpresa, CodiMagatzem = oferta.CodiMagatzem, Data = oferta.Data, Quantitat2 = 1 };
    }

    public async Task<OfertaVentaArticleModel> Handle(GetOfertaVentaArticleModelQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var model = (await ctx.FindAsync<OfertaVentaArticle>(request.KeyDoc, request.Linia)
            ?? throw new InvalidOperationException($"Línia {request.KeyDoc}/{request.Linia} no trobada")).CopyTo(new OfertaVentaArticleModel());
        // Marks the copy as not new, which sets it apart from the model returned by the new-line
        // query, whose state is left untouched.
        model.SetIsNewState(false);
        return model;
    }
}
