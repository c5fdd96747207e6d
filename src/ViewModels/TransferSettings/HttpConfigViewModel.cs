/*
 * Edits one HTTP endpoint: a trimmed URL template plus a list of date-time query parameters,
 * loaded through Initialize and saved through MapToEntity. URL validity and the preview both come
 * from BuildQuery, which maps the current state to an entity and evaluates its URL. Because of
 * that, any parameter change must revalidate the URL, and any URL change must revalidate the
 * parameters. Each parameter gets a closure that reads _urlTemplate, so it always sees the current
 * template. Parameters must go through SubscribeToQueryParamEvents before being added, or their
 * edits and delete requests go unnoticed.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Pridevo.HttpTransfer.Shared.Entities;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Input;

namespace Pridevo.HttpTransfer.Gui.ViewModels.TransferSettings;

public class HttpConfigViewModel : BaseViewModel
{
    private string? _urlTemplate;
    private ObservableCollection<BaseParameterViewModel> _queryParameters;

    public HttpConfigViewModel()
    {
        _queryParameters = new ObservableCollection<BaseParameterViewModel>();
        // Fires on every Add, Remove and Clear, including each Add in Initialize. The URL is
        // rechecked here because its check builds the full query from these parameters.
        _queryParameters.CollectionChanged += (_, _) =>
        {
            ValidateQueryParameters();
            ValidateProperty(_urlTemplate, nameof(UrlTemplate));
            OnPropertyChanged(nameof(UrlPreview));
            OnPropertyChanged(nameof(UrlQueryParametersValid));
        };

        AddDateQueryParameterCommand = new RelayCommand(OnAddDateQueryParameter);
        AddMacroQueryParameterCommand = new RelayCommand(OnAddMacroQueryParameterCommand);

        // Runs before any template is set, so UrlTemplate starts with its [Required] error.
        ValidateAllProperties();

        // Designer sample rows are added without SubscribeToQueryParamEvents, so editing them
        // refreshes nothing.
        if (DesignerHelper.IsInDesignMode)
        {
            QueryParameters.Add(new DateTimeParameterViewModel(() => _urlTemplate));
            QueryParameters.Add(new DateTimeMacroParameterViewModel(() => _urlTemplate));
        }
    }

    public void Initialize(HttpConnectionEntity? httpConfig)
    {
        // A null config leaves an empty template and no parameters.
        if (httpConfig == null)
        {
            UrlTemplate = null;
            QueryParameters.Clear();
            return;
        }

        UrlTemplate = httpConfig.UrlTemplate;

        QueryParameters.Clear();

        foreach (var dt in httpConfig.DateTimeParameters)
        {
            // The stored text is parsed with its own format under the invariant culture. Text that
            // doesn't exactly match the format makes ParseExact throw out of Initialize.
            var dateTimeParameterViewModel = new DateTimeParameterViewModel(() => _urlTemplate)
            {
                Name = dt.Name,
                Value = DateTime.ParseExact(dt.Value, dt.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture),
                DateTimeFormat = dt.DateTimeFormat
            };

            // Subscribed before Add so that later edits and delete requests reach this view model.
            SubscribeToQueryParamEvents(dateTimeParameterViewModel);
            QueryParameters.Add(dateTimeParameterViewModel);
        }

        foreach (var dtm in httpConfig.DateTimeMacroParameters)
        {
            var dateTimeMacroParameterViewModel = new DateTimeMacroParameterViewModel(() => _urlTemplate)
            {
                Name = dtm.Name,
                Value = dtm.Value,
                DateTimeFormat = dtm.DateTimeFormat,
                DaysOffset = dtm.DaysOffset,
                HoursOffset = dtm.HoursOffset,
                MinutesOffset = dtm.MinutesOffset
            };

            SubscribeToQueryParamEvents(dateTimeMacroParameterViewModel);
            QueryParameters.Add(dateTimeMacroParameterViewModel);
        }

        // Rechecks the URL against the complete parameter list, since the template was assigned
        // before the parameters were loaded.
        ValidateProperty(_urlTemplate, nameof(UrlTemplate));
    }

    public HttpConnectionEntity MapToEntity()
    {
        // Null view-model text becomes an empty string, so the entity holds no null strings.
        var httpConnectionEntity = new HttpConnectionEntity
        {
            UrlTemplate = UrlTemplate ?? string.Empty,
        };

        foreach (var queryParam in QueryParameters)
        {
            switch (queryParam)
            {
                // The macro case is tested first, so a parameter matching both patterns is stored
                // as a macro. Any other parameter type reaches the throw below.
                case DateTimeMacroParameterViewModel dtm:
                    httpConnectionEntity.DateTimeMacroParameters.Add(new DateTimeMacroUrlParameter
                    {
                        Name = dtm.Name ?? string.Empty,
                        Value = dtm.Value ?? string.Empty,
                        DateTimeFormat = dtm.DateTimeFormat ?? string.Empty,
                        DaysOffset = dtm.DaysOffset,
                        HoursOffset = dtm.HoursOffset,
                        MinutesOffset = dtm.MinutesOffset
                    });
                    continue;

                case DateTimeParameterViewModel dt:
                    httpConnectionEntity.DateTimeParameters.Add(new DateTimeUrlParameter
                    {
                        Name = dt.Name ?? string.Empty,
                        DateTimeFormat = dt.DateTimeFormat ?? string.Empty,
                        Value = dt.Value?.ToString(dt.DateTimeFormat) ?? string.Empty,
                    });
                    continue;
            }

            throw new ArgumentOutOfRangeException(nameof(queryParam));
        }

        return httpConnectionEntity;
    }

    [Required]
    [CustomValidation(typeof(HttpConfigViewModel), nameof(UrlValidator))]
    public string? UrlTemplate
    {
        get => _urlTemplate;
        set
        {
            SetProperty(ref _urlTemplate, value?.Trim(), true);
            ValidateQueryParameters();
            OnPropertyChanged(nameof(UrlPreview));
        }
    }

    private void ValidateQueryParameters()
    {
        foreach (var qp in QueryParameters)
        {
            qp.Validate();
        }
    }

    /// <summary>
    /// Static so [CustomValidation] can call it; it reuses ValidateUrl's message for the error.
    /// </summary>
    public static ValidationResult? UrlValidator(string? url,
        ValidationContext context)
    {
        var viewModel = (HttpConfigViewModel)context.ObjectInstance;

        if (!viewModel.ValidateUrl(url, out string? errorMessage))
        {
            return new ValidationResult(errorMessage);
        }

        return ValidationResult.Success;
    }

    /// <summary>
    /// True for an empty list; otherwise every parameter must report NoErrors.
    /// </summary>
    public bool UrlQueryParametersValid =>
        QueryParameters.Count == 0 || QueryParameters.All(qp => qp.NoErrors);

    public string UrlPreview
    {
        get
        {
            try
            {
                // Shows the validation message instead, for example "URL cannot be empty." for a
                // null template. An exception from BuildQuery gives the fixed fallback text rather
                // than escaping the getter.
                if (ValidateUrl(_urlTemplate, out var errorMessage))
                {
                    return BuildQuery().ToString();
                }

                return errorMessage!;
            }
            catch
            {
                return "No preview available. Please fix errors first.";
            }
        }
    }

    private bool ValidateUrl(string? url,
        out string? errorMessage)
    {
        try
        {
            errorMessage = "";

            if (string.IsNullOrWhiteSpace(url))
            {
                errorMessage = "URL cannot be empty.";
                return false;
            }

            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                errorMessage = "URL is missing protocol, it should start with either http:// or https://";
                return false;
            }

            var uri = BuildQuery();

            if (!Uri.IsWellFormedUriString(uri.ToString(), UriKind.Absolute))
            {
                errorMessage = "Invalid HTTP/S URL.";
                return false;
            }

            return true;
        }
        catch
        {
            errorMessage = "URL is invalid.";
            return false;
        }
    }

    public ObservableCollection<BaseParameterViewModel> QueryParameters
    {
        get => _queryParameters;
        set => SetProperty(ref _queryParameters, value);
    }

    public RelayCommand AddDateQueryParameterCommand { get; }

    /// <summary>
    /// Adding the parameter raises CollectionChanged, which rechecks the URL and refreshes the
    /// preview.
    /// </summary>
    private void OnAddDateQueryParameter()
    {
        var viewModel = new DateTimeParameterViewModel(() => _urlTemplate);
        SubscribeToQueryParamEvents(viewModel);
        QueryParameters.Add(viewModel);
    }

    public RelayCommand AddMacroQueryParameterCommand { get; }

    private void OnAddMacroQueryParameterCommand()
    {
        var viewModel = new DateTimeMacroParameterViewModel(() => _urlTemplate);
        SubscribeToQueryParamEvents(viewModel);
        QueryParameters.Add(viewModel);
    }

    private void SubscribeToQueryParamEvents(BaseParameterViewModel param)
    {
        // PropertyChanged, not ErrorsChanged: a valid value changed to another valid one raises no
        // ErrorsChanged, yet changes the preview and the saved state. NoErrors is raised on every
        // ErrorsChanged, so validity changes still come through here.
        param.PropertyChanged += (_, _) =>
        {
            // Rechecks UrlTemplate, whose validation depends on the parameter values.
            ValidateAllProperties();
            OnPropertyChanged(nameof(UrlQueryParametersValid));
            OnPropertyChanged(nameof(UrlPreview));
        };

        // Removing the parameter raises CollectionChanged, which refreshes validation and the
        // preview.
        param.RequestDelete += (sender, _) =>
        {
            if (sender is BaseParameterViewModel vm)
            {
                QueryParameters.Remove(vm);
            }
        };
    }

    /// <summary>
    /// Doesn't validate first, so exceptions from mapping or from URL evaluation reach the caller.
    /// </summary>
    public Uri BuildQuery()
    {
        var entity = MapToEntity();
        return entity.EvaluateUrl();
    }
}
