using MyApp.Common.Enums;
using MyApp.OfertesVentaSharedStd.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Models;

/// <summary>
/// What the quote's child parts (its article lines) need of the stored quote: its key, its state,
/// company, warehouse and its currency's price and import decimals.
/// </summary>
public record OfertaVentaRootModel(OfertaVentaPkeysDto OfertaVentaPkeysDto, EstatsDocumentEnum Estat, int CodiEmpresa, int CodiMagatzem, int DecimalPreu, int DecimalImport);

/// <summary>A PortsEnum value with the text its combo box shows.</summary>
public class PortTypeWrapper
{
    public PortsEnum Type { get; set; }
    public string DisplayText { get; set; } = string.Empty;
}
