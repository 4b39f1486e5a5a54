using MediatR;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Delete;
using MyApp.OfertesVentaFormStd.Plugin.Queries.GetAll;

namespace MyApp.OfertesVentaFormStd.Plugin.Facade;

/// <summary>The line grid's operations as MediatR requests.</summary>
public class OfertaVentaArticleGridFacade(IMediator mediator) : IOfertaVentaArticleGridFacade
{
    public Task<IReadOnlyList<string>> GetPKeyFieldsAsync(string entityType) => mediator.Send(new GetPKeyFieldsQuery(entityType));

    public Task<IQueryable<OfertaVentaArticle>> LoadDataSourceAsync(int keyDoc) => mediator.Send(new GetAllOfertaVentaArticleQuery(keyDoc));

    /// <summary>The deletion's outcome as a Result of int: 1 when deleted, 0 otherwise, with the message.</summary>
    public async Task<Result<int>> DeleteItemAsync(int keyDoc, int linia)
    {
        var response = await mediator.Send(new OfertaVentaArticleDeleteCmd(keyDoc, linia));
        var message = response.Messages.FirstOrDefault();
        return response.Succeeded ? Result<int>.Success(1, message) : Result<int>.Fail(0, message);
    }
}
