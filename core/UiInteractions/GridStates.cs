/*
 * Drives a grid page through two states, browsing and confirming a delete, held as a plain object
 * and tested by type. The page sets the three delegates, calls the action methods and redraws on
 * OnChange. The delete popup shows while the state is DeleteItemGridState, whose keys GetPKeys
 * returns. Accepting runs the delete, shows the Result as a toast, returns to browsing and
 * reloads; rejecting only returns to browsing. The factory hands each caller a fresh context that
 * starts out browsing.
 */
using MyApp.Common.Wrapper;
using MyApp.UiInteractions.UiStates.GridStates.Contract;
using MyApp.UiInteractions.UiStates.GridStates.States;

namespace MyApp.UiInteractions.UiStates.GridStates.Contract
{
    /// <summary>
    /// The state machine of a grid of T: it loads through LoadDataDelegate and deletes a row only
    /// after the user confirms, through DeleteItemDelegate.
    /// </summary>
    public interface IGridStateContext<T>
    {
        Func<Task>? LoadDataDelegate { get; set; }
        Func<Task<Result<int>>>? DeleteItemDelegate { get; set; }
        Action<Result<int>>? DisplayToastDelegate { get; set; }
        event Action? OnChange;
        bool DeleteItemMessagePopupVisible { get; }
        object[] GetPKeys();
        Task LoadDataActionAsync();
        Task DeleteItemMessagePopupActionAsync(object[] pkeys);
        Task AcceptDeleteItemMessagePopupActionAsync();
        Task RejectDeleteItemMessagePopupActionAsync();
    }

    public interface IGridStateWrapperFactory<T>
    {
        IGridStateContext<T> Create();
    }
}

namespace MyApp.UiInteractions.UiStates.GridStates.States
{
    /// <summary>The grid shows its rows.</summary>
    public class BrowseGridState;

    /// <summary>The grid asks whether to delete the row whose keys it keeps.</summary>
    public class DeleteItemGridState(object[] pkeys)
    {
        public object[] PKeys { get; } = pkeys;
    }

    public class GridStateContext<T> : IGridStateContext<T>
    {
        private object _state = new BrowseGridState();

        public Func<Task>? LoadDataDelegate { get; set; }
        public Func<Task<Result<int>>>? DeleteItemDelegate { get; set; }
        public Action<Result<int>>? DisplayToastDelegate { get; set; }
        public event Action? OnChange;
        public bool DeleteItemMessagePopupVisible => _state is DeleteItemGridState;

        /// <summary>
        /// Outside the confirm state no keys are kept, so this returns an empty array, never null.
        /// </summary>
        public object[] GetPKeys() => (_state as DeleteItemGridState)?.PKeys ?? [];

        public async Task LoadDataActionAsync()
        {
            // LoadDataDelegate must be set before this is called. OnChange fires only after the
            // load has finished.
            await LoadDataDelegate!();
            OnChange?.Invoke();
        }

        public Task DeleteItemMessagePopupActionAsync(object[] pkeys) => SetState(new DeleteItemGridState(pkeys));

        /// <summary>Deletes the kept row, shows the outcome and reloads.</summary>
        public async Task AcceptDeleteItemMessagePopupActionAsync()
        {
            // Does nothing unless a confirmation is pending, so a repeated accept after the first
            // one has completed deletes nothing.
            if (_state is not DeleteItemGridState) return;
            var result = await DeleteItemDelegate!();
            DisplayToastDelegate?.Invoke(result);
            // No OnChange fires here; the one at the end of the reload hides the popup. If the
            // delete throws, this line is never reached and the popup stays up.
            _state = new BrowseGridState();
            await LoadDataActionAsync();
        }

        public Task RejectDeleteItemMessagePopupActionAsync() => SetState(new BrowseGridState());

        private Task SetState(object state)
        {
            _state = state;
            OnChange?.Invoke();
            return Task.CompletedTask;
        }
    }

    public class GridStateWrapperFactory<T> : IGridStateWrapperFactory<T>
    {
        public IGridStateContext<T> Create() => new GridStateContext<T>();
    }
}
