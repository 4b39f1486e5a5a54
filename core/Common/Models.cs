using MyApp.Common.Services;
using MyApp.Common.Wrapper;

namespace MyApp.Common.Data.Models;

/// <summary>
/// Turns a Result into a toast: its first message, and the level from its outcome (code -1, an
/// invalid record, is a warning).
/// </summary>
public class ResultToastModel(Result<int> result)
{
    public string ResultDescription { get; } = result.Messages.FirstOrDefault() ?? string.Empty;
    public AdsToastLevel AdsToastLevel { get; } =
        result.Succeeded ? AdsToastLevel.Success : result.Data == -1 ? AdsToastLevel.Warning : AdsToastLevel.Error;
}
