using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Pridevo.HttpTransfer.Gui.ViewModels;

/// <summary>
/// Base view model object for implementing <see cref="INotifyPropertyChanged"/> interface
/// </summary>
public class BaseViewModel : ObservableValidator
{
    private readonly Dispatcher _dispatcher;
    private string _displayName;

    protected BaseViewModel()
    {
        // default the display name, user can override
        _displayName = string.Empty;

        // Falls back to the current thread's dispatcher when no Application exists, for example in
        // design mode or tests.
        _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        // NoErrors is computed from HasErrors, so it must be raised whenever the errors change.
        ErrorsChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(NoErrors));
        };
    }

    /// <summary>
    /// Gets the view model object type
    /// </summary>
    public Type Type => GetType();

    public bool NoErrors => !HasErrors;

    /// <summary>
    /// The name of the view model object, which can be different from <see cref="Type"/> name. The display name
    /// typically is used as a UI element value, such as TabItem header text
    /// </summary>
    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public void OnUIThread(Action action)
    {
        _dispatcher.Invoke(action);
    }

    public Task OnUIThreadAsync(Func<Task> action)
    {
        // Unwrap makes the returned task complete when the inner async action finishes, not just
        // when it was dispatched.
        return _dispatcher.InvokeAsync(action).Task.Unwrap();
    }
}
