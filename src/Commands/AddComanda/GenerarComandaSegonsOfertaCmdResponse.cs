/*
 * Record returned after generating a comanda: result code, localized message and the generated
 * document's Guid.
 */
using MyApp.Application.Infrastructure.Interfaces.Commands;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddComanda;

public record GenerarComandaSegonsOfertaCmdResponse : IAltaRes
{
    public int ResultCode { get; init; } = default!;
    public string ResultMessage { get; init; } = string.Empty;
    public Guid Id { get; init; } = default!;
}
