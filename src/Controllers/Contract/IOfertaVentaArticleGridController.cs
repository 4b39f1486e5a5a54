/*
 * Declares what the grid of a quote's lines needs from its controller. This covers an
 * instant-feedback data source, the key field names, the loading flags, the state of the line
 * popup form and of the delete confirmation, and a callback that refreshes the parent quote form.
 */
using DevExpress.Blazor;
using DevExpress.Data.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;

/// <summary>The controller of the grid of a quote's article lines, as the grid component sees it.</summary>
public interface IOfertaVentaArticleGridController : IDisposable
{
    event Action? OnStateChanged;
    EntityInstantFeedbackSource DataSource { get; set; }
    bool PanelLoading { get; set; }
    bool Skeleton { get; set; }
    bool ShowPopupForm { get; set; }
    FormAction PopupFormAction { get; set; }
    OfertaVentaRootModel? RootModel { get; set; }
    OfertaVentaArticlePkeysDto OfertaVentaArticlePkeys { get; set; }
    IReadOnlyList<string> KeyFieldNames { get; set; }
    IGrid? GridRef { get; set; }
    EventCallback RefreshParentForm { get; set; }
    string DecimalsImportMask { get; set; }
    Task SetPkeyFieldNamesAsync(string entityType);
    Task LoadGridDataStateAsync();
    void CustomizeSummaryDisplayText(GridCustomizeSummaryDisplayTextEventArgs e);
    bool CanNewRecord();
    /// <summary>
    /// CanNewRecord and CanDeleteRecord are checks the grid can make before it calls NewRecord or
    /// DeleteRecordAsync.
    /// </summary>
    void NewRecord();
    void EditRecord(object editModel);
    bool CanDeleteRecord();
    Task DeleteRecordAsync(object model);
    bool ShowDeletePopup();
    Task OnAcceptMessagePopupClickAsync();
    Task OnRejectMessagePopupClickAsync();
    void OnKeyDown(KeyboardEventArgs e);
    /// <summary>
    /// Its parameterless Task signature matches the popupFormIsClosed EventCallback taken by the
    /// line form controller's InitPopupFormAsync.
    /// </summary>
    Task PopupFormIsClosedAsync();
    string ShowTrad(string trad);
}
