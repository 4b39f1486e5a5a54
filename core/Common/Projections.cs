/*
 * A plain request object for one document's amounts: the currency code, then nine amounts, each
 * with an AmbDivisa counterpart. Nothing here computes or checks them. Decimals start at 0 and
 * CodiMoneda starts empty until a caller fills them.
 */
namespace MyApp.Common.Data.Projections;

/// <summary>A document's amounts, in the company's currency and in the document's.</summary>
public class DocumentImportsReq
{
    public string CodiMoneda { get; set; } = string.Empty;
    public decimal ImportBrut { get; set; }
    public decimal TotalDescompteEspecial { get; set; }
    public decimal TotalDescompteProntoPago { get; set; }
    public decimal SumaBases { get; set; }
    public decimal SumaIva { get; set; }
    public decimal SumaRecarrec { get; set; }
    public decimal ImportPorts { get; set; }
    public decimal ImportIrpf { get; set; }
    public decimal ImportTotal { get; set; }
    /// <summary>
    /// From here on, each field mirrors one amount above, in the same order.
    /// </summary>
    public decimal ImportBrutAmbDivisa { get; set; }
    public decimal DescompteEspecialAmbDivisa { get; set; }
    public decimal DescompteProntoPagoAmbDivisa { get; set; }
    public decimal SumaBasesAmbDivisa { get; set; }
    public decimal SumaIvaAmbDivisa { get; set; }
    public decimal SumaRecarrecAmbDivisa { get; set; }
    public decimal PortsAmbDivisa { get; set; }
    public decimal IrpfAmbDivisa { get; set; }
    public decimal TotalAmbDivisa { get; set; }
}
