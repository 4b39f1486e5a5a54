/*
 * Declares what the popup that edits one quote line needs from its controller. This covers the
 * edited line model and its parent quote model, the number masks, the popup and read-only state,
 * and handlers for submit, the confirm message, cancel, close and the article and VAT-type
 * pickers.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using MyApp.Application.Features.ArticleFeatures.Projections;
using MyApp.Application.Features.TipusIvaFeatures.Projections;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;

/// <summary>The controller of the popup form of one article line, as its component sees it.</summary>
public interface IOfertaVentaArticleFormController : IDisposable
{
    event Action? OnGridFormStateChanged;
    int ActiveTabIndex { get; set; }
    OfertaVentaArticleModel EditModel { get; set; }
    OfertaVentaRootModel? RootModel { get; set; }
    string? DecimalsPreuMask { get; set; }
    string? DecimalsImportMask { get; set; }
    /// <summary>
    /// Receives the parent quote model, the line's keys and a callback to invoke when the popup
    /// closes.
    /// </summary>
    Task InitPopupFormAsync(OfertaVentaRootModel rootModel, bool showPopupForm, FormAction popupFormAction, OfertaVentaArticlePkeysDto ofertaVentaArticlePkeys, EventCallback popupFormIsClosed);
    bool GetIsReadOnly();
    bool GetPopupVisible();
    bool GetMessagePopupVisible();
    bool GetCanSave();
    Task HandleValidSubmitAsync();
    Task HandleInvalidSubmitAsync();
    Task OnAcceptMessagePopupClickAsync();
    Task OnRejectMessagePopupClickAsync();
    Task OnCancelFormClickAsync();
    Task PopupClosingAsync(PopupClosingEventArgs args);
    bool GetArticleTeNSerieLot();
    /// <summary>
    /// The picker handlers accept null, as their nullable parameter types allow.
    /// </summary>
    Task OnSelectedArticleEventHandlerAsync(ArticleMinimalRes? article);
    void OnSelectedTipusIvaEventHandler(TipusIvaMinimalRes? tipusIva);
    string ShowTrad(string trad);
}
