/*
 * Tracks an edit form as one of three IFormState objects (new, stored and clean, stored with
 * changes) and runs the form's delegates when the user acts. The context holds the current state
 * and the popup flag; each action first awaits the form's delegate, then swaps the state, which
 * hides the popup and raises OnChange so the form re-renders. CanSave and IsNewModel are read
 * straight from the current state. The new, edit and clone delegates must be set before their
 * actions run, because they are called without a null check.
 */
using MyApp.Common.Wrapper;
using MyApp.UiInteractions.UiStates.FormStates.Contract;
using MyApp.UiInteractions.UiStates.FormStates.States;

namespace MyApp.UiInteractions.UiStates.FormStates.Contract
{
    /// <summary>A state of an edit form: whether it may save and whether its model is not stored yet.</summary>
    public interface IFormState
    {
        bool CanSave { get; }
        bool IsNewModel { get; }
    }

    /// <summary>
    /// The state machine of an edit form. The form hands it the delegates that build, save and close
    /// its model; the context decides when each runs and in which state the form is.
    /// </summary>
    public interface IFormStateContext
    {
        Func<Task>? NouModelDelegate { get; set; }
        Func<object[], Task>? EditModelDelegate { get; set; }
        Func<Task>? CloneModelDelegate { get; set; }
        Func<Task<Result<int>>>? SaveModelAsyncDelegate { get; set; }
        Action<Result<int>>? DisplayToastDelegate { get; set; }
        Func<Task>? CloseAsyncDelegate { get; set; }
        event Action? OnChange;
        bool CanSave { get; }
        bool IsNewModel { get; }
        bool MessagePopupVisible { get; }
        IFormState GetState();
        Task NouModelActionAsync();
        Task EditModelActionAsync(params object[] pkeys);
        Task CloneModelActionAsync();
        Task ModelDirtyActionAsync();
        Task SaveModelActionAsync();
        Task SaveCloseModelActionAsync();
        Task CloseFormActionAsync();
        Task MessagePopupActionAsync();
        Task RejectMessagePopupActionAsync();
    }

    public interface IFormStateWrapperFactory
    {
        IFormStateContext Create();
    }
}

namespace MyApp.UiInteractions.UiStates.FormStates.States
{
    /// <summary>A model not stored yet (new or cloned).</summary>
    public class NewFormState : IFormState
    {
        public bool CanSave => true;
        public bool IsNewModel => true;
    }

    /// <summary>A stored model with no unsaved changes.</summary>
    public class EditFormState : IFormState
    {
        public bool CanSave => false;
        public bool IsNewModel => false;
    }

    /// <summary>A stored model with unsaved changes.</summary>
    public class DirtyModelState : IFormState
    {
        public bool CanSave => true;
        public bool IsNewModel => false;
    }

    public class FormStateContext : IFormStateContext
    {
        /// <summary>
        /// A fresh context starts as new, so CanSave is true before any model has been loaded.
        /// </summary>
        private IFormState _state = new NewFormState();

        public Func<Task>? NouModelDelegate { get; set; }
        public Func<object[], Task>? EditModelDelegate { get; set; }
        public Func<Task>? CloneModelDelegate { get; set; }
        public Func<Task<Result<int>>>? SaveModelAsyncDelegate { get; set; }
        public Action<Result<int>>? DisplayToastDelegate { get; set; }
        public Func<Task>? CloseAsyncDelegate { get; set; }
        public event Action? OnChange;
        public bool CanSave => _state.CanSave;
        public bool IsNewModel => _state.IsNewModel;
        public bool MessagePopupVisible { get; private set; }

        public IFormState GetState() => _state;

        public async Task NouModelActionAsync()
        {
            // The delegate runs before the state swap, so if it throws, the previous state stays.
            await NouModelDelegate!();
            SetState(new NewFormState());
        }

        public async Task EditModelActionAsync(params object[] pkeys)
        {
            await EditModelDelegate!(pkeys);
            SetState(new EditFormState());
        }

        public async Task CloneModelActionAsync()
        {
            await CloneModelDelegate!();
            SetState(new NewFormState());
        }

        public Task ModelDirtyActionAsync()
        {
            // Only a clean stored model turns dirty; a new or already dirty model keeps its state,
            // so a new model still reports IsNewModel true.
            if (_state is EditFormState) SetState(new DirtyModelState());
            return Task.CompletedTask;
        }

        public async Task SaveModelActionAsync() => await SaveAsync();

        public async Task SaveCloseModelActionAsync()
        {
            // The form closes only after a successful save; with no close delegate it stays open
            // in the edit state.
            if (await SaveAsync() && CloseAsyncDelegate != null) await CloseAsyncDelegate();
        }

        /// <summary>A stored model turns clean; a failed save keeps the state and its changes.</summary>
        private async Task<bool> SaveAsync()
        {
            // EditFormState has CanSave false, so saving a clean stored model returns false
            // without calling the save delegate or showing a toast.
            if (!CanSave || SaveModelAsyncDelegate == null) return false;
            var result = await SaveModelAsyncDelegate();
            DisplayToastDelegate?.Invoke(result);
            // A successful save of a new model also moves to EditFormState, so IsNewModel turns
            // false and the next save is skipped until a change arrives.
            if (result.Succeeded) SetState(new EditFormState());
            else OnChange?.Invoke();
            return result.Succeeded;
        }

        /// <summary>Unsaved changes ask first; otherwise the form closes.</summary>
        public async Task CloseFormActionAsync()
        {
            // Only the dirty state asks before closing; a new model closes at once even with
            // filled fields.
            if (_state is DirtyModelState) await MessagePopupActionAsync();
            else if (CloseAsyncDelegate != null) await CloseAsyncDelegate();
        }

        public Task MessagePopupActionAsync() => SetPopup(true);

        /// <summary>
        /// Hiding the popup leaves the dirty state as it is, so the next close asks again.
        /// </summary>
        public Task RejectMessagePopupActionAsync() => SetPopup(false);

        private Task SetPopup(bool visible)
        {
            MessagePopupVisible = visible;
            OnChange?.Invoke();
            return Task.CompletedTask;
        }

        private void SetState(IFormState state)
        {
            _state = state;
            // Every state swap hides the unsaved-changes popup, for example after a successful
            // save while it is showing.
            MessagePopupVisible = false;
            OnChange?.Invoke();
        }
    }

    public class FormStateWrapperFactory : IFormStateWrapperFactory
    {
        /// <summary>
        /// Each call returns a separate context, so each form keeps its own state and delegates.
        /// </summary>
        public IFormStateContext Create() => new FormStateContext();
    }
}
