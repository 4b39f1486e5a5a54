using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.Facade.UI.Abstractions.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaSharedStd.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Facade;

/// <summary>Screen-side operations for the grid of a quote's article lines.</summary>
public interface IOfertaVentaArticleGridFacade : IFacade
{
    /// <summary>The key field names of the entity with this name, in key order.</summary>
    Task<IReadOnlyList<string>> GetPKeyFieldsAsync(string entityType);
    Task<IQueryable<OfertaVentaArticle>> LoadDataSourceAsync(int keyDoc);
    Task<Result<int>> DeleteItemAsync(int keyDoc, int linia);
}

/// <summary>Screen-side operations for the popup form of one article line.</summary>
public interface IOfertaVentaArticleFormFacade : IFacade
{
    Task<OfertaVentaArticleModel> InitNouModelAsync(OfertaVentaPkeysDto pkeys);
    Task<OfertaVentaArticleModel> InitEditModelAsync(int keyDoc, int linia);
    Task<Result<OfertaVentaArticleAddCmdResponse>> AltaArticleAsync(OfertaVentaArticleModel model);
    Task<Result<OfertaVentaArticleEditCmdResponse>> SaveExistentModelAsync(OfertaVentaArticleModel model);
    Task<ArticleDocumentVentaDto> GetSelArticleDataForDocumentVentaAsync(int keyDoc, string codiArticle);
}
