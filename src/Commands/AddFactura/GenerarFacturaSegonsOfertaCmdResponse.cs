/*
 * Record returned after invoicing an offer's albarà: result code, localized message and the
 * invoice's Guid.
 */
using MyApp.Application.Infrastructure.Interfaces.Commands;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddFactura;

public record GenerarFacturaSegonsOfertaCmdResponse : IAltaRes
{
    public int ResultCode { get; init; } = default!;
    public string ResultMessage { get; init; } = string.Empty;
    public Guid Id { get; init; } = default!;
}
