using Microsoft.Extensions.Configuration;
using MyApp.Application.Features.SessioFeatures.Projections;

namespace MyApp.Common.Services;

public enum AdsToastLevel { Success, Info, Warning, Error }

/// <summary>Sends a message to the page's AdsToast.</summary>
public interface IAdsToastService
{
    event Action<string, AdsToastLevel>? OnShow;
    void ShowToast(string message, AdsToastLevel level);
}

public class AdsToastService : IAdsToastService
{
    public event Action<string, AdsToastLevel>? OnShow;
    public void ShowToast(string message, AdsToastLevel level) => OnShow?.Invoke(message, level);
}

/// <summary>The signed-in user's working session: company, channel and work date.</summary>
public interface ISessioInfoService
{
    SessioDto GetSessio();
}

/// <summary>Reads the session from the "Sessio" settings; with no DataTreball the work date is today.</summary>
public class SessioInfoService(IConfiguration configuration) : ISessioInfoService
{
    public SessioDto GetSessio()
    {
        var section = configuration.GetSection("Sessio");
        return new SessioDto
        {
            CodiEmpresa = section.GetValue("CodiEmpresa", 1),
            CodiCanal = section.GetValue("CodiCanal", 1),
            DataTreball = section.GetValue<DateTime?>("DataTreball") ?? DateTime.Today,
        };
    }
}
