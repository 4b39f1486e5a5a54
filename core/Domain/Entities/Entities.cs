// Rows of db/schema.sql, mapped by name: [Table], column = property name upper-cased, [Key]s in declaration order.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using MyApp.Common.Enums;

namespace MyApp.Domain.Entities;

/// <summary>
/// One row per sales quote header. Its lines live in OfertaVentaArticle under the same KeyDoc. The
/// add handler sets Id, KeyDoc, Estat and CodiOferta itself rather than keeping the values copied
/// from the caller's model.
/// </summary>
[Table("OFERTA_VENTA")]
public class OfertaVenta
{
    /// <summary>
    /// Sole key of the quote. The add handler inserts it as 0 and the database supplies the real
    /// value, so the handler must read the row back by Id before it can use the key, for example to
    /// recalculate amounts or to number lines.
    /// </summary>
    [Key] public int KeyDoc { get; set; }
    /// <summary>
    /// Given a new Guid on add. It is the one value the handler knows before the insert that can
    /// find the new row again afterwards.
    /// </summary>
    public Guid Id { get; set; }
    public int CodiEmpresa { get; set; }
    public int CodiCanal { get; set; }
    public string CodiSerie { get; set; } = string.Empty;
    public int CodiExercici { get; set; }
    public TipusDocumentEnum TipusDoc { get; set; }
    /// <summary>
    /// Numbered within CodiEmpresa, CodiExercici and CodiSerie as the highest existing number plus
    /// one. If the highest quote in that company, exercise and series is 41, the new one gets 42;
    /// the first quote of a series gets 1.
    /// </summary>
    public int CodiOferta { get; set; }
    public int CodiClient { get; set; }
    public string Referencia { get; set; } = string.Empty;
    public DateTime Data { get; set; }
    public string CodiFormaPago { get; set; } = string.Empty;
    public string Frequencia { get; set; } = string.Empty;
    public int Bultos { get; set; }
    public int CodiMagatzem { get; set; }
    public int CodiRepresentant { get; set; }
    public int CodiCreditor { get; set; }
    public int CodiTarifa { get; set; }
    public string CodiMoneda { get; set; } = string.Empty;
    /// <summary>
    /// Line amounts in the quote's currency are divided by this rate to get company-currency
    /// amounts, and 0 is treated as 1. A line with ImportDivisa 110 and CanviDivisa 1.1 gets Import
    /// 100; with CanviDivisa 0 both stay 110.
    /// </summary>
    public decimal CanviDivisa { get; set; }
    public PortsEnum Ports { get; set; }
    /// <summary>
    /// ClientAdreca has fields with the same names, NomEnvio through CodiPaisEnvio, and its key
    /// ends in a CodiAdreca of the same type as this one.
    /// </summary>
    public int CodiAdreca { get; set; }
    public string NomEnvio { get; set; } = string.Empty;
    public string Nom2Envio { get; set; } = string.Empty;
    public string DirEnvio { get; set; } = string.Empty;
    public string Dir2Envio { get; set; } = string.Empty;
    public string CodiPaisEnvio { get; set; } = string.Empty;
    public string CodiPostalEnvio { get; set; } = string.Empty;
    public string PoblacioEnvio { get; set; } = string.Empty;
    public string ProvinciaEnvio { get; set; } = string.Empty;
    public int CodiModalitatIva { get; set; }
    public decimal ImportBrut { get; set; }
    public decimal DescompteEspecial { get; set; }
    public decimal TotalDescompteEspecial { get; set; }
    public decimal DescompteProntoPago { get; set; }
    public decimal TotalDescompteProntoPago { get; set; }
    public decimal SumaBases { get; set; }
    public decimal SumaIva { get; set; }
    public decimal SumaRecarrec { get; set; }
    public decimal ImportPorts { get; set; }
    public decimal ImportIrpf { get; set; }
    public decimal ImportTotal { get; set; }
    public int Linies { get; set; }
    public string Notes { get; set; } = string.Empty;
    /// <summary>
    /// The add handler always starts a new quote as EstatsDocumentEnum.Pendent, whatever the model
    /// carries.
    /// </summary>
    public EstatsDocumentEnum Estat { get; set; }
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

// A quote line.
[Table("OFERTA_VENTA_ARTICLE")]
public class OfertaVentaArticle
{
    [Key] public int KeyDoc { get; set; }
    [Key] public int Linia { get; set; }
    public int CodiEmpresa { get; set; }
    public string CodiArticle { get; set; } = string.Empty;
    public string Descripcio { get; set; } = string.Empty;
    public DateTime Data { get; set; }
    public int CodiMagatzem { get; set; }
    public string CodiFamilia { get; set; } = string.Empty;
    public string TipoUnitat { get; set; } = string.Empty;
    public decimal Quantitat2 { get; set; }
    public decimal PreuDivisa { get; set; }
    public decimal DescompteUnitat { get; set; }
    public decimal PercentDescompte1 { get; set; }
    public decimal PercentDescompte2 { get; set; }
    public decimal PercentComissio { get; set; }
    public decimal PreuCostMig { get; set; }
    public decimal DescompteEspecial { get; set; }
    public decimal DescompteProntoPago { get; set; }
    /// <summary>
    /// The line stores its own PercentIva and PercentRecarrec next to CodiTipusIva, the same pair
    /// of percentages that TipusIva holds for each type code.
    /// </summary>
    public int CodiTipusIva { get; set; }
    public decimal PercentIva { get; set; }
    public decimal PercentRecarrec { get; set; }
    public TipusSerialEnum TipusSerial { get; set; }
    public string NumSerieLot { get; set; } = string.Empty;
    /// <summary>
    /// On add this is derived from ImportDivisa by dividing by the quote's CanviDivisa, with 0
    /// taken as 1. It is not taken from the model's own Import.
    /// </summary>
    public decimal Import { get; set; } // company currency
    public decimal ImportDivisa { get; set; } // quote currency
}

// Header of orders, delivery notes and invoices.
public abstract class DocumentVentaBase
{
    /// <summary>
    /// Key of every derived header table. The abstract base has no [Table], so only ComandaVenta,
    /// AlbaraVenta and FacturaVenta are mapped, each adding its own document number to these shared
    /// columns.
    /// </summary>
    [Key] public int KeyDoc { get; set; }
    public Guid Id { get; set; }
    public int CodiEmpresa { get; set; }
    public int CodiCanal { get; set; }
    public int CodiExercici { get; set; }
    public string CodiSerie { get; set; } = string.Empty;
    public int CodiClient { get; set; }
    public string Frequencia { get; set; } = string.Empty;
    public DateTime Data { get; set; }
    public string CodiMoneda { get; set; } = string.Empty;
    public decimal CanviDivisa { get; set; }
    public string CodiFormaPago { get; set; } = string.Empty;
    public int CodiMagatzem { get; set; }
    public EstatsDocumentEnum Estat { get; set; }
    public decimal ImportBrut { get; set; }
    public decimal SumaBases { get; set; }
    public decimal SumaIva { get; set; }
    public decimal SumaRecarrec { get; set; }
    public decimal ImportTotal { get; set; }
}

// Line of orders, delivery notes and invoices.
public abstract class DocumentVentaArticleBase
{
    /// <summary>
    /// Same two-part key as quote lines: the KeyDoc of the header in the matching document table,
    /// plus Linia within it.
    /// </summary>
    [Key] public int KeyDoc { get; set; }
    [Key] public int Linia { get; set; }
    public string CodiArticle { get; set; } = string.Empty;
    public string Descripcio { get; set; } = string.Empty;
    public decimal Quantitat2 { get; set; }
    public decimal PreuDivisa { get; set; }
    public decimal PercentDescompte1 { get; set; }
    public decimal PercentDescompte2 { get; set; }
    public int CodiTipusIva { get; set; }
    public decimal PercentIva { get; set; }
    public decimal PercentRecarrec { get; set; }
    public string NumSerieLot { get; set; } = string.Empty;
    public decimal Import { get; set; }
}

/// <summary>
/// Orders add only their own number, CodiComanda, to the shared header columns.
/// </summary>
[Table("COMANDA_VENTA")]
public class ComandaVenta : DocumentVentaBase { public int CodiComanda { get; set; } }

[Table("ALBARA_VENTA")]
public class AlbaraVenta : DocumentVentaBase
{
    public int CodiAlbara { get; set; }
    public int? KeyDocFactura { get; set; } // null until invoiced
}

[Table("FACTURA_VENTA")]
public class FacturaVenta : DocumentVentaBase
{
    public int CodiFactura { get; set; }
    /// <summary>
    /// With the inherited Data, an invoice row carries three dates: Data, DataEmisio and
    /// DataFactura.
    /// </summary>
    public DateTime DataEmisio { get; set; }
    public DateTime DataFactura { get; set; }
}

[Table("COMANDA_VENTA_ARTICLE")]
public class ComandaVentaArticle : DocumentVentaArticleBase { }

[Table("ALBARA_VENTA_ARTICLE")]
public class AlbaraVentaArticle : DocumentVentaArticleBase { }

/// <summary>
/// KeyDocAlbara is a plain int, unlike AlbaraVenta.KeyDocFactura. Every invoice line therefore
/// holds a value, and it is 0 when none has been assigned.
/// </summary>
[Table("FACTURA_VENTA_ARTICLE")]
public class FacturaVentaArticle : DocumentVentaArticleBase { public int KeyDocAlbara { get; set; } }

// Source document (O) -> generated one (D); types 'OFV','COV','ALV','FAV'.
[Table("RELACIO")]
public class Relacio
{
    /// <summary>
    /// The key is Id alone. A link between two documents is expressed by the four O/D columns
    /// together, and a KeyDoc only identifies a document alongside its type code, because each
    /// document table keys its own KeyDoc values.
    /// </summary>
    [Key] public int Id { get; set; }
    public int OKeyDoc { get; set; }
    public string OTipusDoc { get; set; } = string.Empty;
    public int DKeyDoc { get; set; }
    public string DTipusDoc { get; set; } = string.Empty;
}

[Table("CLIENT")]
public class Client
{
    /// <summary>
    /// Two-part key: CodiClient is unique only within CodiEmpresa, which matches the CodiEmpresa
    /// and CodiClient pair stored on each quote.
    /// </summary>
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiClient { get; set; }
    public string NomFiscal { get; set; } = string.Empty;
    public string Nif { get; set; } = string.Empty;
    public string Frequencia { get; set; } = string.Empty;
    public string CodiMoneda { get; set; } = string.Empty;
    public string CodiFormaPago { get; set; } = string.Empty;
    public PortsEnum Ports { get; set; }
    public int CodiModalitatIva { get; set; }
    public int CodiAdreca { get; set; } // default shipping address
    public int CodiTarifa { get; set; }
    public int CodiRepresentant { get; set; }
    public int CodiCreditor { get; set; }
    public decimal DescompteEspecial { get; set; }
    public decimal DescompteProntoPago { get; set; }
    /// <summary>
    /// Not stored in CLIENT, so it has to be filled separately after loading. It starts as an empty
    /// list, so a client read without its addresses shows none rather than null.
    /// </summary>
    [NotMapped] public IReadOnlyList<ClientAdreca> Adreces { get; set; } = new List<ClientAdreca>();
}

[Table("CLIENT_ADRECA")]
public class ClientAdreca
{
    /// <summary>
    /// Three-part key: addresses are numbered within one client of one company, and
    /// Client.CodiAdreca names one of them by that number.
    /// </summary>
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiClient { get; set; }
    [Key] public int CodiAdreca { get; set; }
    public string Descripcio { get; set; } = string.Empty;
    public string NomEnvio { get; set; } = string.Empty;
    public string Nom2Envio { get; set; } = string.Empty;
    public string DirEnvio { get; set; } = string.Empty;
    public string Dir2Envio { get; set; } = string.Empty;
    public string CodiPostalEnvio { get; set; } = string.Empty;
    public string PoblacioEnvio { get; set; } = string.Empty;
    public string ProvinciaEnvio { get; set; } = string.Empty;
    public string CodiPaisEnvio { get; set; } = string.Empty;
    /// <summary>
    /// An address carries its own CodiTarifa, CodiRepresentant and CodiCreditor, the same three
    /// codes held by Client and OfertaVenta.
    /// </summary>
    public int CodiTarifa { get; set; }
    public int CodiRepresentant { get; set; }
    public int CodiCreditor { get; set; }
}

[Table("MAGATZEM")]
public class Magatzem
{
    /// <summary>
    /// Warehouses are keyed per company, like Creditor, Representant, Tarifa, Article, Serie and
    /// Exercici. A code stored on a quote therefore only identifies a row together with the quote's
    /// CodiEmpresa.
    /// </summary>
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiMagatzem { get; set; }
    public string NomMagatzem { get; set; } = string.Empty;
}

// Shipping agency.
[Table("CREDITOR")]
public class Creditor
{
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiCreditor { get; set; }
    public string NomFiscal { get; set; } = string.Empty;
}

[Table("REPRESENTANT")]
public class Representant
{
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiRepresentant { get; set; }
    public string NomFiscal { get; set; } = string.Empty;
}

[Table("TARIFA")]
public class Tarifa
{
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiTarifa { get; set; }
    public string NomTarifa { get; set; } = string.Empty;
}

[Table("FORMA_PAGO")]
public class FormaPago
{
    /// <summary>
    /// FormaPago, ModalitatIva, Pais, Moneda and TipusIva are keyed without CodiEmpresa, so all
    /// companies share a single list of each.
    /// </summary>
    [Key] public string CodiFormaPago { get; set; } = string.Empty;
    public string NomFormaPago { get; set; } = string.Empty;
}

[Table("MODALITAT_IVA")]
public class ModalitatIva
{
    [Key] public int CodiModalitatIva { get; set; }
    public string Descripcio { get; set; } = string.Empty;
}

[Table("PAIS")]
public class Pais
{
    [Key] public string CodiPais { get; set; } = string.Empty;
    public string NomPais { get; set; } = string.Empty;
}

[Table("MONEDA")]
public class Moneda
{
    [Key] public string CodiMoneda { get; set; } = string.Empty;
    public string NomMoneda { get; set; } = string.Empty;
    public int DecimalImport { get; set; }
    public int DecimalPreu { get; set; }
}

// Rate from a date on; the current one is the latest row.
[Table("MONEDA_CANVI")]
public class MonedaCanvi
{
    /// <summary>
    /// Two-part key of currency and date, so a currency holds at most one rate per Data value, and
    /// its rate history is the set of rows for that CodiMoneda.
    /// </summary>
    [Key] public string CodiMoneda { get; set; } = string.Empty;
    [Key] public DateTime Data { get; set; }
    public decimal Canvi { get; set; }
}

[Table("TIPUS_IVA")]
public class TipusIva
{
    [Key] public int CodiTipusIva { get; set; }
    public string Descripcio { get; set; } = string.Empty;
    public decimal PercentIva { get; set; }
    public decimal PercentRecarrec { get; set; }
}

[Table("ARTICLE")]
public class Article
{
    [Key] public int CodiEmpresa { get; set; }
    /// <summary>
    /// The article code is a string and is unique only within a company. Quote lines carry several
    /// same-named fields, such as Descripcio, CodiFamilia, TipoUnitat, PreuCostMig, CodiTipusIva,
    /// TipusSerial, PercentComissio and PercentDescompte1.
    /// </summary>
    [Key] public string CodiArticle { get; set; } = string.Empty;
    public string Descripcio { get; set; } = string.Empty;
    public string CodiFamilia { get; set; } = string.Empty;
    public string TipoUnitat { get; set; } = string.Empty;
    public decimal PreuVenta { get; set; }
    public decimal PreuCostMig { get; set; }
    public int CodiTipusIva { get; set; }
    public TipusSerialEnum TipusSerial { get; set; }
    public decimal PercentComissio { get; set; }
    public decimal PercentDescompte1 { get; set; }
}

[Table("EXERCICI")]
public class Exercici
{
    /// <summary>
    /// Holds only its keys: a row records that the exercise exists for that company.
    /// </summary>
    [Key] public int CodiEmpresa { get; set; }
    [Key] public int CodiExercici { get; set; }
}

[Table("SERIE")]
public class Serie
{
    /// <summary>
    /// The series code is unique per company, and quote numbers restart in each series, since
    /// CodiOferta is counted per company, exercise and series.
    /// </summary>
    [Key] public int CodiEmpresa { get; set; }
    [Key] public string CodiSerie { get; set; } = string.Empty;
    public string Descripcio { get; set; } = string.Empty;
}
