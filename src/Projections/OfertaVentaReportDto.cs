namespace MyApp.OfertesVentaFormStd.Plugin.Projections;

/// <summary>The data of a quote's printed report: its header fields and its lines.</summary>
public record OfertaVentaReportDto
{
    public string Oferta { get; init; } = string.Empty;
    public DateTime Data { get; init; }
    public int CodiClient { get; init; }
    public string NomClient { get; init; } = string.Empty;
    public string CodiMoneda { get; init; } = string.Empty;
    public decimal ImportBrut { get; init; }
    public decimal SumaBases { get; init; }
    public decimal SumaIva { get; init; }
    public decimal ImportTotal { get; init; }
    public List<OfertaVentaReportLiniaDto> Linies { get; init; } = new();
}

/// <summary>One line of the quote's report; amounts in the quote's currency.</summary>
public record OfertaVentaReportLiniaDto(int Linia, string CodiArticle, string Descripcio, decimal Quantitat, decimal Preu, decimal Import);
