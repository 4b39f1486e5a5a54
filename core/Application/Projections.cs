/*
 * Plain classes that carry master-data rows and session values to the UI. Each *MinimalRes holds a
 * row's keys and a display name, and its ToString gives "code - name"; the combo boxes in
 * AdsDbComboBoxes fill these through their Select projections. The two *DocumentVentaDto classes
 * carry a client's defaults and shipping-address data for a sales document. SessioDto is built by
 * SessioInfoService from settings. String properties start as empty strings, so a freshly created
 * object formats without nulls.
 */
using MyApp.Common.Enums;

namespace MyApp.Application.Features.ClientFeatures.Projections
{
    /// <summary>
    /// AdsClientComboBox fills this. CodiEmpresa travels with each row because, with CodiEmpresa 0,
    /// that combo lists the clients of every company, so the same CodiClient can appear once per
    /// company.
    /// </summary>
    public class ClientMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiClient { get; set; }
        public string NomFiscal { get; set; } = string.Empty;
        /// <summary>
        /// For CodiClient 42 and NomFiscal "X" this gives "42 - X". With the name left empty it
        /// gives "42 - ".
        /// </summary>
        public override string ToString() => $"{CodiClient} - {NomFiscal}";
    }

    /// <summary>
    /// AdsClientAdrecaComboBox fills this with one client's addresses and uses CodiAdreca as the
    /// selected value.
    /// </summary>
    public class ClientAdrecaMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiClient { get; set; }
        public int CodiAdreca { get; set; }
        public string Descripcio { get; set; } = string.Empty;
        public override string ToString() => $"{CodiAdreca} - {Descripcio}";
    }

    /// <summary>A shipping address's data, for filling in a sales document.</summary>
    public class ClientAdrecaDocumentVentaDto
    {
        public string NomEnvio { get; set; } = string.Empty;
        public string Nom2Envio { get; set; } = string.Empty;
        public string DirEnvio { get; set; } = string.Empty;
        public string Dir2Envio { get; set; } = string.Empty;
        public string CodiPostalEnvio { get; set; } = string.Empty;
        public string PoblacioEnvio { get; set; } = string.Empty;
        public string ProvinciaEnvio { get; set; } = string.Empty;
        public string CodiPaisEnvio { get; set; } = string.Empty;
        /// <summary>
        /// These three codes start at 0 until a caller sets them.
        /// </summary>
        public int CodiTarifa { get; set; }
        public int CodiRepresentant { get; set; }
        public int CodiCreditor { get; set; }
    }

    /// <summary>A client's defaults, with its default shipping address, for a sales document.</summary>
    public class ClientDocumentVentaDto
    {
        public int CodiClient { get; set; }
        public string Frequencia { get; set; } = string.Empty;
        public string CodiMoneda { get; set; } = string.Empty;
        public string CodiFormaPago { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to Pagats, PortsEnum's 0 member.
        /// </summary>
        public PortsEnum Ports { get; set; }
        public int CodiModalitatIva { get; set; }
        public int CodiAdreca { get; set; }
        public string NomEnvio { get; set; } = string.Empty;
        public string Nom2Envio { get; set; } = string.Empty;
        public string DirEnvio { get; set; } = string.Empty;
        public string Dir2Envio { get; set; } = string.Empty;
        public string CodiPostalEnvio { get; set; } = string.Empty;
        public string PoblacioEnvio { get; set; } = string.Empty;
        public string ProvinciaEnvio { get; set; } = string.Empty;
        public string PaisEnvio { get; set; } = string.Empty;
        public int CodiTarifa { get; set; }
        public int CodiRepresentant { get; set; }
        public int CodiCreditor { get; set; }
        public decimal CanviDivisa { get; set; }
        public int NumDecimalsImport { get; set; }
    }
}

namespace MyApp.Application.Features.MagatzemFeatures.Projections
{
    /// <summary>
    /// AdsMagatzemComboBox fills this, filtered by company unless CodiEmpresa is 0.
    /// </summary>
    public class MagatzemMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiMagatzem { get; set; }
        public string NomMagatzem { get; set; } = string.Empty;
        public override string ToString() => $"{CodiMagatzem} - {NomMagatzem}";
    }
}

namespace MyApp.Application.Features.MonedaFeatures.Projections
{
    /// <summary>
    /// Has no company key, because AdsMonedaComboBox lists every currency. DecimalImport and
    /// DecimalPreu ride along with the item, so a handler of SelectedItemChangedAsync receives them
    /// without a second query.
    /// </summary>
    public class MonedaMinimalRes
    {
        public string CodiMoneda { get; set; } = string.Empty;
        public string NomMoneda { get; set; } = string.Empty;
        public int DecimalImport { get; set; }
        public int DecimalPreu { get; set; }
        public override string ToString() => $"{CodiMoneda} - {NomMoneda}";
    }
}

namespace MyApp.Application.Features.MonedaCanviFeatures.Projections
{
    /// <summary>
    /// Has no ToString override, so its text form is the type's full name.
    /// </summary>
    public class MonedaCanviMinimalRes
    {
        public string CodiMoneda { get; set; } = string.Empty;
        public decimal Canvi { get; set; }
    }
}

namespace MyApp.Application.Features.SessioFeatures.Projections
{
    /// <summary>
    /// SessioInfoService.GetSessio fills this. CodiEmpresa and CodiCanal fall back to 1, and
    /// DataTreball to today, when the "Sessio" settings lack them.
    /// </summary>
    public class SessioDto
    {
        public int CodiEmpresa { get; set; }
        public int CodiCanal { get; set; }
        public DateTime DataTreball { get; set; }
    }
}

namespace MyApp.Application.Features.CreditorFeatures.Projections
{
    /// <summary>
    /// AdsCreditorComboBox fills this, in the same company-filtered way as the client projection.
    /// </summary>
    public class CreditorMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiCreditor { get; set; }
        public string NomFiscal { get; set; } = string.Empty;
        public override string ToString() => $"{CodiCreditor} - {NomFiscal}";
    }
}

namespace MyApp.Application.Features.RepresentantFeatures.Projections
{
    /// <summary>
    /// AdsRepresentantComboBox fills this.
    /// </summary>
    public class RepresentantMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiRepresentant { get; set; }
        public string NomFiscal { get; set; } = string.Empty;
        public override string ToString() => $"{CodiRepresentant} - {NomFiscal}";
    }
}

namespace MyApp.Application.Features.TarifaFeatures.Projections
{
    /// <summary>
    /// AdsTarifaComboBox fills this.
    /// </summary>
    public class TarifaMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public int CodiTarifa { get; set; }
        public string NomTarifa { get; set; } = string.Empty;
        public override string ToString() => $"{CodiTarifa} - {NomTarifa}";
    }
}

namespace MyApp.Application.Features.FormaPagoFeatures.Projections
{
    /// <summary>
    /// Keyed by a string code with no company, matching AdsFormaPagoComboBox, which lists every
    /// row.
    /// </summary>
    public class FormaPagoMinimalRes
    {
        public string CodiFormaPago { get; set; } = string.Empty;
        public string NomFormaPago { get; set; } = string.Empty;
        public override string ToString() => $"{CodiFormaPago} - {NomFormaPago}";
    }
}

namespace MyApp.Application.Features.ModalitatIvaFeatures.Projections
{
    public class ModalitatIvaMinimalRes
    {
        public int CodiModalitatIva { get; set; }
        public string Descripcio { get; set; } = string.Empty;
        public override string ToString() => $"{CodiModalitatIva} - {Descripcio}";
    }
}

namespace MyApp.Application.Features.PaisFeatures.Projections
{
    public class PaisMinimalRes
    {
        public string CodiPais { get; set; } = string.Empty;
        public string NomPais { get; set; } = string.Empty;
        public override string ToString() => $"{CodiPais} - {NomPais}";
    }
}

namespace MyApp.Application.Features.TipusIvaFeatures.Projections
{
    /// <summary>
    /// PercentIva and PercentRecarrec travel with the item, so the selected row carries its rates
    /// to the caller.
    /// </summary>
    public class TipusIvaMinimalRes
    {
        public int CodiTipusIva { get; set; }
        public string Descripcio { get; set; } = string.Empty;
        public decimal PercentIva { get; set; }
        public decimal PercentRecarrec { get; set; }
        public override string ToString() => $"{CodiTipusIva} - {Descripcio}";
    }
}

namespace MyApp.Application.Features.ArticleFeatures.Projections
{
    /// <summary>
    /// The key CodiArticle is a string, so the article combo's value type is string rather than
    /// int.
    /// </summary>
    public class ArticleMinimalRes
    {
        public int CodiEmpresa { get; set; }
        public string CodiArticle { get; set; } = string.Empty;
        public string Descripcio { get; set; } = string.Empty;
        public override string ToString() => $"{CodiArticle} - {Descripcio}";
    }
}
