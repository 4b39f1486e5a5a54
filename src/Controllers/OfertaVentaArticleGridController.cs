/*
 * Backs the grid of article lines of a sales offer. It loads the lines for the current root
 * document, formats the total summary, decides whether lines can be added or deleted, and handles
 * keyboard paging. A grid state context created in the constructor runs the load and delete flows
 * and calls back into LoadDataAsync, DeleteItemAsync and DisplayToast; its changes are forwarded
 * through OnStateChanged. SetPkeyFieldNamesAsync must run before loading or reading row keys,
 * because KeyFieldNames drives both the data source's key expression and GetPkeyValuesFromItem,
 * and GridRef must be set for reading keys and paging. New and edit only set the popup flag,
 * action and keys for the form; when it closes, PopupFormIsClosedAsync reloads the grid and
 * refreshes the parent.
 */
using MyApp.Common.Data.Models;
using MyApp.Common.Enums;
using MyApp.Common.Services;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Facade;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.UiInteractions.UiStates.GridStates.Contract;
using MyApp.UiInteractions.UiStates.GridStates.States;
using MyApp.Common.Wrapper;
using DevExpress.Blazor;
using DevExpress.Data.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers
{
    public class OfertaVentaArticleGridController : IOfertaVentaArticleGridController
    {
        #region "Injected services"
        private readonly ILogger<OfertaVentaArticleGridController> _logger;
        private IGridStateContext<OfertaVentaModel> stateContext { get; set; }
        public IStringLocalizer<OfertaVentaStdPlugin> AppTrad { get; set; }
        public IOfertaVentaArticleGridFacade GridFacade { get; set; }
        public IAdsToastService AdsToastService { get; set; }

        #endregion

        #region "Events from external controllers"
        public event Action? OnStateChanged;
        #endregion
        #region "Properties"
        /// <summary>
        /// Replaced by a new instant feedback source on each load.
        /// </summary>
        public EntityInstantFeedbackSource DataSource { get; set; }
        public bool PanelLoading { get; set; }
        /// <summary>
        /// Set true in the constructor; nothing in this class clears it.
        /// </summary>
        public bool Skeleton { get; set; }

        public bool ShowPopupForm { get; set; } = false;

        public FormAction PopupFormAction { get; set; } = FormAction.Insert;

        public OfertaVentaRootModel? RootModel { get; set; }
        /// <summary>
        /// Set by EditRecord from the row's first two key values.
        /// </summary>
        public OfertaVentaArticlePkeysDto OfertaVentaArticlePkeys { get; set; }

        public IReadOnlyList<string> KeyFieldNames { get; set; }
        public IGrid? GridRef { get; set; }

        /// <summary>
        /// Invoked after a successful delete and after the popup form closes.
        /// </summary>
        public EventCallback RefreshParentForm { get; set; }

        public string DecimalsImportMask { get; set; }

        #endregion

        #region "Ctor, Init"
        public OfertaVentaArticleGridController(IGridStateWrapperFactory<OfertaVentaModel> stateWrapperFactory, IOfertaVentaArticleGridFacade gridFacade, IStringLocalizer<OfertaVentaStdPlugin> appTrad, IAdsToastService adsToastService, ILogger<OfertaVentaArticleGridController> logger)
        {
            _logger = logger;
            GridFacade = gridFacade ?? throw new Exception("GridFacade not ijected");
            AppTrad = appTrad ?? throw new Exception("AppTrad not ijected");
            AdsToastService = adsToastService ?? throw new Exception("ToastService not ijected");
            // If the factory is null, the null-conditional call yields null and the throw fires.
            stateContext = stateWrapperFactory?.Create() ?? throw new Exception("StateWrapperFactory not ijected");
            stateContext.LoadDataDelegate = LoadDataAsync;
            stateContext.DeleteItemDelegate = DeleteItemAsync;
            stateContext.DisplayToastDelegate = DisplayToast;
            stateContext.OnChange += OnStateHasChangedEventHandler;
            Skeleton = true;
        }

        private void OnStateHasChangedEventHandler()
        {
            OnStateChanged?.Invoke();
        }

        public async Task SetPkeyFieldNamesAsync(string entityType)
        {
            KeyFieldNames = await GridFacade.GetPKeyFieldsAsync(entityType);
        }
        public async Task LoadGridDataStateAsync()
        {
            await stateContext.LoadDataActionAsync();
        }

        public async Task LoadDataAsync()
        {
            // Without a root or its keys this returns, leaving DataSource and PanelLoading
            // unchanged.
            if (RootModel == null || RootModel.OfertaVentaPkeysDto == null)
                return;

            PanelLoading = true;
            var data = await GridFacade.LoadDataSourceAsync(RootModel.OfertaVentaPkeysDto.KeyDoc);

            // The key expression joins the key field names with ';', e.g. names Key1 and Key2 give
            // "Key1;Key2".
            DataSource = new DevExpress.Data.Linq.EntityInstantFeedbackSource(e =>
                         {
                             e.KeyExpression = string.Join(";", KeyFieldNames);
                             e.QueryableSource = data;
                         });
            //https: //docs.devexpress.com/Blazor/401484/common-features/feedback-modes/example-2
            PanelLoading = false;
        }



        public void CustomizeSummaryDisplayText(GridCustomizeSummaryDisplayTextEventArgs e)
        {
            // With no summary value the text is the localized TOTAL followed by ": 0".
            string outputFormat = ShowTrad("TOTAL") + ": " + "0";
            if (e.Value != null)
            {
                // Decimals fall back to 2 without a root; with 3 the format is "0.000", so 12.5
                // shows as "12.500". The value must be a boxed decimal for the cast.
                int decimalsImport = RootModel?.DecimalImport ?? 2;
                string strFormatCeros = "".PadRight(decimalsImport, '0');
                string numFmt = "0." + strFormatCeros;
                string outputNumFmt = ((decimal)e.Value).ToString(numFmt);
                outputFormat = ShowTrad("TOTAL") + ": " + outputNumFmt;
            }
            e.DisplayText = outputFormat;

        }


        public bool CanNewRecord()
        {
            // New lines are allowed only for a saved document in pending state with at least one
            // primary key value.
            if (RootModel == null || RootModel.OfertaVentaPkeysDto == null || RootModel.OfertaVentaPkeysDto.GetPksArray().Count() == 0 || RootModel.Estat != EstatsDocumentEnum.Pendent)
                return false;
            else
                return true;
        }
        public void NewRecord()
        {
            ShowPopupForm = true;
            PopupFormAction = FormAction.Insert;
        }
        public void EditRecord(object editModel)
        {
            // A null item is ignored and leaves the popup state unchanged.
            if (editModel != null)
            {
                ShowPopupForm = true;
                PopupFormAction = FormAction.Update;
                //send the primary key of the db entity instead of passing directly the dto.
                //dtoModel does not have a selectAll of fields from the database.
                object[] pkeys = GetPkeyValuesFromItem(editModel);
                // The first two key values are taken as document key and line number and must be
                // boxed ints.
                int keyDoc = (int)pkeys[0];
                int linia = (int)pkeys[1];
                OfertaVentaArticlePkeys = new OfertaVentaArticlePkeysDto(keyDoc, linia);
            }
        }
        /// <summary>
        /// Deletion needs a saved document, meaning KeyDoc is not 0, that is still pending.
        /// </summary>
        public bool CanDeleteRecord() => RootModel?.OfertaVentaPkeysDto != null && RootModel.OfertaVentaPkeysDto.KeyDoc != 0 && RootModel.Estat == EstatsDocumentEnum.Pendent;

        public async Task DeleteRecordAsync(object model)
        {
            // This only opens the confirmation popup with the row's keys; the delete itself runs
            // in DeleteItemAsync once the popup is accepted.
            await stateContext.DeleteItemMessagePopupActionAsync(GetPkeyValuesFromItem(model));
        }

        private async Task<Result<int>> DeleteItemAsync()
        {
            // Reads back the keys the state context received from DeleteRecordAsync.
            object[] pkeys = stateContext.GetPKeys();
            int keyDoc = (int)pkeys[0];
            int linia = (int)pkeys[1];
            var result = await GridFacade.DeleteItemAsync(keyDoc, linia);
            // The parent is refreshed only on success; the result goes back to the state context
            // either way.
            if (result.Succeeded)
                await RefreshParentForm.InvokeAsync();
            return result;
        }



        private object[] GetPkeyValuesFromItem(object item)
        {
            // Values are collected in KeyFieldNames order, so their positions match the order the
            // callers unpack.
            object[] keyValues = Array.Empty<object>();
            foreach (string keyFieldName in KeyFieldNames)
            {
                keyValues = keyValues.Append(GridRef.GetDataItemValue(item, keyFieldName)).ToArray();
            }
            return keyValues;
        }

        public bool ShowDeletePopup() => stateContext.DeleteItemMessagePopupVisible;

        public async Task OnAcceptMessagePopupClickAsync()
        {
            await stateContext.AcceptDeleteItemMessagePopupActionAsync();
        }
        public async Task OnRejectMessagePopupClickAsync()
        {
            await stateContext.RejectDeleteItemMessagePopupActionAsync();
        }

        public void DisplayToast(Result<int> result)
        {
            ResultToastModel resultToast = new ResultToastModel(result);
            AdsToastService.ShowToast(resultToast.ResultDescription, resultToast.AdsToastLevel);
        }


        public void OnKeyDown(KeyboardEventArgs e)
        {
            var pageIndex = GridRef.PageIndex;
            // Row indexes assume 20 rows per page: page 2 gives rows 40 to 59.
            var pageBasedRowIndex = 20 * pageIndex;
            var lastPageBasedRowIndex = pageBasedRowIndex + 19;

            if (e.CtrlKey && e.Key == "ArrowUp")
            {
                GridRef.SetFocusedRowIndex(pageBasedRowIndex);
            }
            if (e.CtrlKey && e.Key == "ArrowDown")
            {
                GridRef.SetFocusedRowIndex(lastPageBasedRowIndex);
            }
            if (e.CtrlKey && e.Key == "ArrowLeft")
            {
                var pageToGo = pageIndex - 1;
                // Ctrl+ArrowLeft and Ctrl+ArrowRight stay within page 0 and the last page.
                if (pageToGo >= 0)
                {
                    SetFocusedPage(pageToGo);
                }
            }
            if (e.CtrlKey && e.Key == "ArrowRight")
            {
                var pageToGo = pageIndex + 1;
                if (pageToGo < GridRef.GetPageCount())
                {
                    SetFocusedPage(pageToGo);
                }
            }
            if (e.CtrlKey && e.Key == "Home")
            {
                SetFocusedPage(0);
            }
            if (e.CtrlKey && e.Key == "End")
            {
                // Math.Max keeps the target at page 0 when the grid has no pages.
                var lastPage = Math.Max(GridRef.GetPageCount() - 1, 0);
                SetFocusedPage(lastPage);
            }
        }

        private void SetFocusedPage(int pageIndex)
        {
            // The page change is wrapped in BeginUpdate and EndUpdate so the grid applies it as
            // one update.
            GridRef.BeginUpdate();
            GridRef.PageIndex = pageIndex;
            GridRef.EndUpdate();
        }

        public async Task PopupFormIsClosedAsync()
        {
            // The grid reloads before the popup is hidden, and the parent is refreshed last.
            await LoadGridDataStateAsync();
            ShowPopupForm = false;
            await RefreshParentForm.InvokeAsync();
        }

        #endregion
        public string ShowTrad(string trad)
        {
            return AppTrad[trad];
        }

        #region "IDispose implementation"
        /// <summary>
        /// Only the disposing path unsubscribes; from the finalizer only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Unsubscribe from OnChange event
                    stateContext.OnChange -= OnStateHasChangedEventHandler;
                }
            }

            // Set the disposed flag
            disposed = true;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~OfertaVentaArticleGridController()
        {
            Dispose(false);
        }
        private bool disposed = false; // Track whether Dispose has been called
        #endregion

    }
}
