using System;
using System.Collections.Generic;

namespace Pridevo.HttpTransfer.Shared.Entities;

/// <summary>
/// A URL template whose {placeholders} are filled by its date and date-macro parameters.
/// </summary>
public class HttpConnectionEntity
{
    public string UrlTemplate { get; set; } = string.Empty;

    public List<DateTimeUrlParameter> DateTimeParameters { get; set; } = new();

    public List<DateTimeMacroUrlParameter> DateTimeMacroParameters { get; set; } = new();

    /// <summary>
    /// Placeholders are matched case-sensitively and replaced by their escaped values. A result
    /// that is not an absolute URL throws.
    /// </summary>
    public Uri EvaluateUrl()
    {
        var url = UrlTemplate;

        foreach (var parameter in DateTimeParameters)
        {
            url = url.Replace(parameter.Name, Uri.EscapeDataString(parameter.Value));
        }

        foreach (var macro in DateTimeMacroParameters)
        {
            url = url.Replace(macro.Name, Uri.EscapeDataString(macro.Evaluate()));
        }

        return new Uri(url, UriKind.Absolute);
    }
}
