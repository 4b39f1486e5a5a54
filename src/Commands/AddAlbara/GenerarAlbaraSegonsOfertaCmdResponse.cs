using MyApp.Application.Infrastructure.Interfaces.Commands;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddAlbara;

/// <summary>
/// Result of creating a delivery note: code, translated message and delivery note Id.
/// </summary>
public record GenerarAlbaraSegonsOfertaCmdResponse : IAltaRes
{
    public int ResultCode { get; init; } = default!;
    public string ResultMessage { get; init; } = string.Empty;
    public Guid Id { get; init; } = default!;
}
