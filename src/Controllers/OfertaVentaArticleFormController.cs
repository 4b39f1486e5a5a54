/*
 * Drives the popup form for one article line of a sales offer by wiring a form state context to
 * this controller's load, save, toast and close methods. InitPopupFormAsync must run first. It
 * stores the root document and the close callback, then asks the state context to enter its new or
 * edit state. That state calls back into InitNouModelAsync or InitEditModelAsync, which load
 * EditModel through the facade and subscribe to its property changes so any edit marks the form
 * dirty. On submit the state context saves with the handler chosen for a new or existing line and
 * then closes. Its changes are forwarded through OnGridFormStateChanged, and Dispose removes the
 * subscriptions.
 */
using MyApp.Application.Abstractions.Dtos;
using MyApp.Application.Features.ArticleFeatures.Projections;
using MyApp.Application.Features.TipusIvaFeatures.Projections;
using MyApp.Common.Services;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Add;
using MyApp.OfertesVentaFormStd.Plugin.Commands.Edit;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Facade;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using MyApp.OfertesVentaFormStd.Plugin.Projections;
using MyApp.OfertesVentaFormStd.Plugin.Queries.GetAll;
using MyApp.UiInteractions.UiStates.FormStates.Contract;
using MyApp.UiInteractions.UiStates.FormStates.States;
using Microsoft.AspNetCore.Components;
using MyApp.Common.Enums;
using DevExpress.Blazor;
using MyApp.Common.Wrapper;
using MyApp.Common.Data.Models;
using Microsoft.Extensions.Localization;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers
{
    public class OfertaVentaArticleFormController : IOfertaVentaArticleFormController
    {
        #region "Injected Services"
        private IAdsToastService _adsToastService { get; set; }

        private IOfertaVentaArticleFormFacade _formFacade { get; set; }

        /// <summary>
        /// Each controller gets its own context from the factory in the constructor. The delegates
        /// assigned there are how the context calls back into this class.
        /// </summary>
        private IFormStateContext _formStateContext { get; set; }

        private IStringLocalizer<OfertaVentaStdPlugin> _appTrad { get; set; }
        #endregion
        #region "Events from external controllers"
        /// <summary>
        /// Raised on every change the form state context reports, so subscribers can refresh their
        /// display.
        /// </summary>
        public event Action? OnGridFormStateChanged;
        #endregion

        #region "Properties"

        /// <summary>
        /// Only InitPopupFormAsync writes this and only GetPopupVisible reads it; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool _showPopupForm { get; set; } = false;

        public int ActiveTabIndex { get; set; } = 0;

        public OfertaVentaArticleModel EditModel { get; set; } = new OfertaVentaArticleModel();

        public OfertaVentaRootModel? RootModel { get; set; }

        public string? DecimalsPreuMask { get; set; }

        public string? DecimalsImportMask { get; set; }

        /// <summary>
        /// Invoked by CloseFormAsync, which every close path in this class goes through.
        /// </summary>
        public EventCallback OnFormIsClosing { get; set; }

        #endregion

        #region "Ctor, Init"
        public OfertaVentaArticleFormController(IAdsToastService adsToastService, IOfertaVentaArticleFormFacade ofertaVentaArticleFormFacade, IStringLocalizer<OfertaVentaStdPlugin> appTrad, IFormStateWrapperFactory formStateWrapperFactory)
        {
            _adsToastService = adsToastService ?? throw new Exception("ToastService not ijected");
            _formFacade = ofertaVentaArticleFormFacade ?? throw new Exception("FormFacade not ijected");
            _appTrad = appTrad ?? throw new Exception("AppTrad not ijected");
            // If the factory is null, the null-conditional call yields null and the throw fires,
            // just as for the other services.
            _formStateContext = formStateWrapperFactory?.Create() ?? throw new Exception("StateWrapperFactory not ijected");
            #region "State delegates"
            // On entering the new or edit state the context calls these to load the model; it also
            // uses them to show result toasts and to close the form.
            _formStateContext.NouModelDelegate = InitNouModelAsync;
            _formStateContext.EditModelDelegate = InitEditModelAsync;
            _formStateContext.DisplayToastDelegate = DisplayToast;
            _formStateContext.CloseAsyncDelegate = CloseFormAsync;
            #endregion

            // Removed again in Dispose.
            _formStateContext.OnChange += OnFormStateHasChangedEventHandler;
        }


        public bool GetIsReadOnly()
        {
            // With no root set this gives false, because null is not equal to Aprovat, so the form
            // counts as editable.
            return RootModel?.Estat == EstatsDocumentEnum.Aprovat;
        }

        public async Task InitPopupFormAsync(OfertaVentaRootModel rootModel, bool showPopupForm, FormAction popupFormAction, OfertaVentaArticlePkeysDto ofertaVentaArticlePkeys, EventCallback popupFormIsClosed)
        {
            RootModel = rootModel;
            _showPopupForm = showPopupForm;
            OnFormIsClosing = popupFormIsClosed;

            // Only Insert and Update load a model; any other action leaves EditModel as it was.
            if (popupFormAction == FormAction.Insert)
                await SetNouModelStateAsync();
            if (popupFormAction == FormAction.Update)
                await SetEditRecordStateAsync(ofertaVentaArticlePkeys);

            // Masks are built from the root's decimal counts, e.g. DecimalPreu 3 gives "N3" and
            // DecimalImport 2 gives "N2".
            DecimalsPreuMask = "N" + RootModel.DecimalPreu.ToString();
            DecimalsImportMask = "N" + RootModel.DecimalImport.ToString();
        }
        #endregion

        #region "View State Machine"
        private async Task SetNouModelStateAsync()
        {
            await _formStateContext.NouModelActionAsync();
        }
        private async Task SetEditRecordStateAsync(IPksDto pksDto)
        {
            // The key values are passed on as params; InitEditModelAsync reads the first two of
            // them.
            await _formStateContext.EditModelActionAsync(pksDto.GetPksArray());
        }

        #endregion

        #region "Aux methods"
        public bool GetPopupVisible() { return _showPopupForm; }

        public bool GetMessagePopupVisible() { return _formStateContext.MessagePopupVisible; }

        //Estats
        private async Task<OfertaVentaArticleModel> InitNouModelAsync()
        {
            // The new line is created under the root document's keys, so RootModel must already be
            // set, as InitPopupFormAsync does before changing state.
            EditModel = await _formFacade.InitNouModelAsync(RootModel.OfertaVentaPkeysDto);
            EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;       // Subscribe to property changes in the model
            return EditModel;
        }
        private async Task<OfertaVentaArticleModel> InitEditModelAsync(params object[] pkeys)
        {
            // The keys must come as document key then line number, both boxed ints; any other
            // boxed type fails the cast.
            int keyDoc = (int)pkeys[0];
            int linia = (int)pkeys[1];
            EditModel = await _formFacade.InitEditModelAsync(keyDoc, linia);
            EditModel.PropertyChanged += OnViewModelPropertyChangedEventHandler;       // Subscribe to property changes in the model
            return EditModel;
        }

        private void OnFormStateHasChangedEventHandler()
        {
            OnGridFormStateChanged?.Invoke();
        }

        /// <summary>
        /// Every property change, including those made by the article and tax type handlers below,
        /// reports the model as dirty to the state context.
        /// </summary>
        private async void OnViewModelPropertyChangedEventHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            await _formStateContext.ModelDirtyActionAsync();
        }
        /// <summary>
        /// Saving needs both the state context's permission and a document still pending
        /// (Pendent). An approved document or any other state blocks it.
        /// </summary>
        public bool GetCanSave() => _formStateContext.CanSave && RootModel.Estat == EstatsDocumentEnum.Pendent;
        /// <summary>
        /// Maps the facade result for a new line: failure gives Fail with data 0 and the first
        /// message, or null if there are none; success gives Success with data 1.
        /// </summary>
        protected async Task<Result<int>> AltaNouModelHandlerAsync()
        {
            var response = await _formFacade.AltaArticleAsync(EditModel);
            if (!response.Succeeded)
                return await Result<int>.FailAsync(0, response.Messages.FirstOrDefault());

            return await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault());
        }
        /// <summary>
        /// Same mapping as for a new line, but the facade updates the existing line.
        /// </summary>
        protected async Task<Result<int>> SaveExistentModelHandlerAsync()
        {
            var response = await _formFacade.SaveExistentModelAsync(EditModel);
            if (!response.Succeeded)
                return await Result<int>.FailAsync(0, response.Messages.FirstOrDefault());

            return await Result<int>.SuccessAsync(1, response.Messages.FirstOrDefault());
        }
        public async Task HandleValidSubmitAsync()
        {
            // This checks only the state context's permission, not the document state that
            // GetCanSave also requires.
            if (!_formStateContext.CanSave)
                return;
            // The handler is chosen at each submit because the same form serves both new and
            // existing lines.
            _formStateContext.SaveModelAsyncDelegate = _formStateContext.IsNewModel ? AltaNouModelHandlerAsync : SaveExistentModelHandlerAsync;
            await _formStateContext.SaveCloseModelActionAsync();

        }
        public async Task HandleInvalidSubmitAsync()
        {
            // Uses data -1 and a localized message, and is shown at once without a state change.
            Result<int> result = await Result<int>.FailAsync(-1, _appTrad["Registre invàlid, revisa els camps!"]);
            DisplayToast(result);


        }
        public void DisplayToast(Result<int> result)
        {
            // ResultToastModel turns the result into the toast text and level.
            ResultToastModel resultToast = new ResultToastModel(result);
            _adsToastService.ShowToast(resultToast.ResultDescription, resultToast.AdsToastLevel);
        }
        public async Task CloseFormAsync()
        {
            await OnFormIsClosing.InvokeAsync();
        }
        public async Task OnAcceptMessagePopupClickAsync()
        {
            // Accepting the message popup closes the form straight away without saving EditModel.
            await CloseFormAsync();
        }
        public async Task OnRejectMessagePopupClickAsync()
        {
            await _formStateContext.RejectMessagePopupActionAsync();
        }
        public async Task OnCancelFormClickAsync()
        {
            await _formStateContext.CloseFormActionAsync();
        }
        /// <summary>
        /// In the new or edit state the popup closes and the close callback runs. In the dirty
        /// state the close is cancelled and the confirmation message popup is shown instead. In any
        /// other state the popup closes without the callback.
        /// </summary>
        public async Task PopupClosingAsync(PopupClosingEventArgs args)
        {
            switch (_formStateContext.GetState())
            {
                case NewFormState:
                    await CloseFormAsync();
                    break;
                case EditFormState:
                    await CloseFormAsync();
                    break;
                case DirtyModelState:
                    args.Cancel = true;
                    await _formStateContext.MessagePopupActionAsync();
                    break;
            }
        }


        /// <summary>
        /// True only when the article manages serials or lots and an article code is set;
        /// TipusSerial NoGestionar always gives false.
        /// </summary>
        public bool GetArticleTeNSerieLot() => EditModel.TipusSerial !=  TipusSerialEnum.NoGestionar && !string.IsNullOrEmpty(EditModel.CodiArticle);

        public async Task OnSelectedArticleEventHandlerAsync(ArticleMinimalRes? article)
        {
            // A cleared selection leaves the line unchanged.
            if (article == null)
                return;

            // Article data is fetched for this document's KeyDoc and the chosen article code.
            ArticleDocumentVentaDto articleExtraInfo = await _formFacade.GetSelArticleDataForDocumentVentaAsync(RootModel.OfertaVentaPkeysDto.KeyDoc, article.CodiArticle);

            #region Filling the complementary fields for the updated article
            // These assignments overwrite any price, discount or description already entered on
            // the line.
            EditModel.CodiArticle = articleExtraInfo.CodiArticle;
            EditModel.Data = articleExtraInfo.Data;
            EditModel.CodiMagatzem = articleExtraInfo.CodiMagatzem;
            EditModel.CodiFamilia = articleExtraInfo.CodiFamilia;
            EditModel.TipoUnitat = articleExtraInfo.TipoUnitat;
            EditModel.Descripcio = articleExtraInfo.Descripcio;
            EditModel.PreuDivisa = articleExtraInfo.PreuDivisa;
            EditModel.DescompteUnitat = articleExtraInfo.DescompteUnitat;
            EditModel.PercentDescompte1 = articleExtraInfo.PercentDescompte1;
            EditModel.PercentDescompte2 = articleExtraInfo.PercentDescompte2;
            EditModel.PercentComissio = articleExtraInfo.PercentComissio;
            EditModel.PreuCostMig = articleExtraInfo.PreuCostMig;
            EditModel.DescompteEspecial = articleExtraInfo.DescompteEspecial;
            EditModel.DescompteProntoPago = articleExtraInfo.DescompteProntoPago;
            // Only the tax type code is copied here; PercentIva and PercentRecarrec are set by
            // OnSelectedTipusIvaEventHandler, which the tax type combo raises when this code changes.
            EditModel.CodiTipusIva = articleExtraInfo.CodiTipusIva;
            EditModel.TipusSerial = articleExtraInfo.TipusSerial;
            #endregion
        }

        public void OnSelectedTipusIvaEventHandler(TipusIvaMinimalRes? tipusIva)
        {
            // A cleared tax type selection keeps the current code and percentages.
            if (tipusIva == null)
                return;

            EditModel.CodiTipusIva = tipusIva.CodiTipusIva;
            EditModel.PercentIva = tipusIva.PercentIva;
            EditModel.PercentRecarrec = tipusIva.PercentRecarrec;
        }


        #endregion

        /// <summary>
        /// Looks up the text by key through the plugin's localizer.
        /// </summary>
        public string ShowTrad(string trad)
        {
            return _appTrad[trad];
        }

        #region "IDispose implementation"
        /// <summary>
        /// Only the disposing path removes the subscriptions; from the finalizer only the flag is
        /// set. Only the current EditModel is unsubscribed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Unsubscribe from OnChange event
                    _formStateContext.OnChange -= OnFormStateHasChangedEventHandler;
                    EditModel.PropertyChanged -= OnViewModelPropertyChangedEventHandler;
                }

                // Set the disposed flag
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~OfertaVentaArticleFormController()
        {
            Dispose(false);
        }
        private bool disposed = false; // Track whether Dispose has been called
        #endregion

    }
}
