/*
 * Defines the shapes a quote line takes in this plug-in: its two-part key, the bindable line model
 * that the line form edits, and the article data looked up for a new line. The line queries build
 * the line model in one of two ways. For a stored line they copy the stored line into it and mark
 * it not new. For a new line they fill it with the quote's company, warehouse and date and a
 * quantity of 1. ArticleDocumentVentaDto is filled from the article plus the quote's date,
 * warehouse and discounts, with PreuDivisa already converted into the quote's currency.
 */
namespace MyApp.OfertesVentaFormStd.Plugin.Projections;

using MyApp.Application.Abstractions.Dtos;
using MyApp.Application.Infrastructure.Models;
using MyApp.Common.Enums;

/// <summary>A quote line's primary key.</summary>
public record OfertaVentaArticlePkeysDto(int KeyDoc, int Linia) : IPksDto
{
    public object[] GetPksArray() => [KeyDoc, Linia];
}

/// <summary>View model for one article line of a sales quote.</summary>
public class OfertaVentaArticleModel : BaseModel
{
    /// <summary>
    /// Backing fields for the properties below; every setter goes through the inherited SetField,
    /// so changes made by a form or by code all pass through one place. String fields start empty,
    /// so a fresh model never holds null text.
    /// </summary>
    private int keyDoc;
    private int linia;
    private int codiEmpresa;
    private string codiArticle = string.Empty;
    private string descripcio = string.Empty;
    private DateTime data;
    private int codiMagatzem;
    private string codiFamilia = string.Empty;
    private string tipoUnitat = string.Empty;
    private decimal quantitat2;
    private decimal preuDivisa;
    private decimal descompteUnitat;
    private decimal percentDescompte1;
    private decimal percentDescompte2;
    private decimal percentComissio;
    private decimal preuCostMig;
    private decimal descompteEspecial;
    private decimal descompteProntoPago;
    private int codiTipusIva;
    private decimal percentIva;
    private decimal percentRecarrec;
    private TipusSerialEnum tipusSerial;
    private string numSerieLot = string.Empty;
    private decimal import;

    public int KeyDoc { get => keyDoc; set => SetField(ref keyDoc, value); }
    public int Linia { get => linia; set => SetField(ref linia, value); }
    public int CodiEmpresa { get => codiEmpresa; set => SetField(ref codiEmpresa, value); }
    public string CodiArticle { get => codiArticle; set => SetField(ref codiArticle, value); }
    public string Descripcio { get => descripcio; set => SetField(ref descripcio, value); }
    public DateTime Data { get => data; set => SetField(ref data, value); }
    public int CodiMagatzem { get => codiMagatzem; set => SetField(ref codiMagatzem, value); }
    public string CodiFamilia { get => codiFamilia; set => SetField(ref codiFamilia, value); }
    public string TipoUnitat { get => tipoUnitat; set => SetField(ref tipoUnitat, value); }
    /// <summary>
    /// The quantity; the new-line query starts it at 1, and on the stored line this is the value
    /// the report prints as the line's Quantitat.
    /// </summary>
    public decimal Quantitat2 { get => quantitat2; set => SetField(ref quantitat2, value); }
    /// <summary>
    /// Unit price in the quote's currency. For a new line, the article query sets it to the
    /// article's sale price × the quote's CanviDivisa (a CanviDivisa of 0 counts as 1), rounded
    /// half away from zero to the currency's price decimals. Example: 9.99 × 1.085 = 10.83915,
    /// which gives 10.84 with 2 decimals.
    /// </summary>
    public decimal PreuDivisa { get => preuDivisa; set => SetField(ref preuDivisa, value); }
    public decimal DescompteUnitat { get => descompteUnitat; set => SetField(ref descompteUnitat, value); }
    public decimal PercentDescompte1 { get => percentDescompte1; set => SetField(ref percentDescompte1, value); }
    public decimal PercentDescompte2 { get => percentDescompte2; set => SetField(ref percentDescompte2, value); }
    public decimal PercentComissio { get => percentComissio; set => SetField(ref percentComissio, value); }
    public decimal PreuCostMig { get => preuCostMig; set => SetField(ref preuCostMig, value); }
    public decimal DescompteEspecial { get => descompteEspecial; set => SetField(ref descompteEspecial, value); }
    public decimal DescompteProntoPago { get => descompteProntoPago; set => SetField(ref descompteProntoPago, value); }
    public int CodiTipusIva { get => codiTipusIva; set => SetField(ref codiTipusIva, value); }
    public decimal PercentIva { get => percentIva; set => SetField(ref percentIva, value); }
    public decimal PercentRecarrec { get => percentRecarrec; set => SetField(ref percentRecarrec, value); }
    public TipusSerialEnum TipusSerial { get => tipusSerial; set => SetField(ref tipusSerial, value); }
    public string NumSerieLot { get => numSerieLot; set => SetField(ref numSerieLot, value); }
    public decimal Import { get => import; set => SetField(ref import, value); }
}

/// <summary>An article's data for a new line of a sales document.</summary>
public class ArticleDocumentVentaDto
{
    /// <summary>
    /// Unlike the line model, it has no key, company, quantity, IVA or surcharge percent, lot
    /// number or amount; it carries only what comes from the article and the quote.
    /// </summary>
    public string CodiArticle { get; set; } = string.Empty;
    public DateTime Data { get; set; }
    public int CodiMagatzem { get; set; }
    public string CodiFamilia { get; set; } = string.Empty;
    public string TipoUnitat { get; set; } = string.Empty;
    public string Descripcio { get; set; } = string.Empty;
    /// <summary>
    /// Already converted into the quote's currency and rounded by the article query.
    /// </summary>
    public decimal PreuDivisa { get; set; }
    public decimal DescompteUnitat { get; set; }
    public decimal PercentDescompte1 { get; set; }
    public decimal PercentDescompte2 { get; set; }
    public decimal PercentComissio { get; set; }
    public decimal PreuCostMig { get; set; }
    /// <summary>
    /// This and DescompteProntoPago are filled from the quote, not from the article.
    /// </summary>
    public decimal DescompteEspecial { get; set; }
    public decimal DescompteProntoPago { get; set; }
    public int CodiTipusIva { get; set; }
    public TipusSerialEnum TipusSerial { get; set; }
}
