/*
 * Combines a source and a destination HttpConfigViewModel with a Guid, a name and a
 * form-attachment flag into one transfer configuration. It listens to each child's ErrorsChanged
 * and to changes of UrlTemplate or UrlQueryParametersValid. On each such change it re-raises
 * TransferSettingsValid and InvalidTransferSettings so bindings recompute them. Initialize loads
 * both children from a TransferConfigEntity, and MapToEntity assembles one from the current state.
 */
using System;
using Pridevo.HttpTransfer.Shared.Entities;

namespace Pridevo.HttpTransfer.Gui.ViewModels.TransferSettings;

public class HttpTransferConfigViewModel : BaseViewModel
{
    private string _name;
    private bool _attachDestinationContentToForm;

    /// <summary>
    /// Both children are created here and kept for the object's lifetime; only Initialize reloads
    /// their contents.
    /// </summary>
    public HttpTransferConfigViewModel(Guid id, string name)
    {
        Id = id;
        _name = name;

        SourceHttpConfigViewModel = new HttpConfigViewModel();
        DestinationHttpConfigViewModel = new HttpConfigViewModel();

        // ErrorsChanged covers URL errors; parameter validity surfaces only as
        // UrlQueryParametersValid, hence the property filter.
        SourceHttpConfigViewModel.ErrorsChanged += (_, _) => NotifyChanges();
        SourceHttpConfigViewModel.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(SourceHttpConfigViewModel.UrlQueryParametersValid)
                || args.PropertyName == nameof(SourceHttpConfigViewModel.UrlTemplate))
            {
                NotifyChanges();
            }
        };

        DestinationHttpConfigViewModel.ErrorsChanged += (_, _) => NotifyChanges();

        DestinationHttpConfigViewModel.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(SourceHttpConfigViewModel.UrlQueryParametersValid)
                || args.PropertyName == nameof(SourceHttpConfigViewModel.UrlTemplate))
            {
                NotifyChanges();
            }
        };
    }

    public HttpTransferConfigViewModel()
    {
        DesignerHelper.ThrowIfNotInDesignMode();

        Name = "Design mode";
    }

    public Guid Id { get; }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public bool AttachDestinationContentToForm
    {
        get => _attachDestinationContentToForm;
        set => SetProperty(ref _attachDestinationContentToForm, value);
    }

    public HttpConfigViewModel SourceHttpConfigViewModel { get; }

    public HttpConfigViewModel DestinationHttpConfigViewModel { get; }

    /// <summary>
    /// All four must hold: both children have no errors, and every query parameter in each child is
    /// valid.
    /// </summary>
    public bool TransferSettingsValid =>
        SourceHttpConfigViewModel.NoErrors
        && DestinationHttpConfigViewModel.NoErrors
        && SourceHttpConfigViewModel.UrlQueryParametersValid
        && DestinationHttpConfigViewModel.UrlQueryParametersValid;

    public bool InvalidTransferSettings => !TransferSettingsValid;

    public void Initialize(TransferConfigEntity config)
    {
        SourceHttpConfigViewModel.Initialize(config.SourceHttpConfig);
        DestinationHttpConfigViewModel.Initialize(config.DestinationHttpConfig);
        // Raised explicitly so the validity bindings update after both children are loaded.
        NotifyChanges();
    }

    /// <summary>
    /// Each child maps itself, so a parameter of an unknown type in either child makes this throw.
    /// </summary>
    public TransferConfigEntity MapToEntity() =>
        new()
        {
            Id = Id,
            Name = _name,
            SourceHttpConfig = SourceHttpConfigViewModel.MapToEntity(),
            DestinationHttpConfig = DestinationHttpConfigViewModel.MapToEntity(),
            AttachDestinationContentToForm = _attachDestinationContentToForm,
        };

    private void NotifyChanges()
    {
        OnPropertyChanged(nameof(TransferSettingsValid));
        OnPropertyChanged(nameof(InvalidTransferSettings));
    }
}
