// The master-data combo boxes, one namespace per area as the callers import them.
using Microsoft.AspNetCore.Components;
using MyApp.Application.Features.ArticleFeatures.Projections;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.CreditorFeatures.Projections;
using MyApp.Application.Features.FormaPagoFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.ModalitatIvaFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.PaisFeatures.Projections;
using MyApp.Application.Features.RepresentantFeatures.Projections;
using MyApp.Application.Features.TarifaFeatures.Projections;
using MyApp.Application.Features.TipusIvaFeatures.Projections;
using E = MyApp.Domain.Entities;

namespace MyApp.CBComponents.Client
{
    /// <summary>
    /// Filter is CodiEmpresa boxed as object. Boxed ints compare by value, so the rows load on the
    /// first parameter set (the base starts with a fresh object as the loaded filter) and again
    /// only when the company changes. For example, CodiEmpresa 1 loads, a later set with 1 skips,
    /// and a change to 2 reloads.
    /// </summary>
    public class AdsClientComboBox : AdsDbComboBoxBase<E.Client, ClientMinimalRes, int>
    {
        /// <summary>
        /// Passed to AdsComboBox as ValueFieldName. Because it uses nameof, it always names the
        /// property that the Select below fills.
        /// </summary>
        protected override string ValueFieldName => nameof(ClientMinimalRes.CodiClient);
        protected override object? Filter => CodiEmpresa;
        /// <summary>
        /// The test CodiEmpresa == 0 sits inside the expression, so a single query serves both
        /// cases. With 0, clients of every company come back, ordered by CodiClient only, so equal
        /// codes from different companies end up next to each other.
        /// </summary>
        protected override IQueryable<ClientMinimalRes> Query(IQueryable<E.Client> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiClient)
                .Select(x => new ClientMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiClient = x.CodiClient, NomFiscal = x.NomFiscal });
    }

    /// <summary>The addresses of client CodiClient.</summary>
    public class AdsClientAdrecaComboBox : AdsDbComboBoxBase<E.ClientAdreca, ClientAdrecaMinimalRes, int>
    {
        /// <summary>
        /// Part of Filter, so changing the client reloads the address list.
        /// </summary>
        [Parameter] public int CodiClient { get; set; }
        protected override string ValueFieldName => nameof(ClientAdrecaMinimalRes.CodiAdreca);
        /// <summary>
        /// A value tuple compares both items, so (1, 10) to (1, 11) reloads while (1, 10) again
        /// does not. The client condition in Query applies even when CodiEmpresa is 0.
        /// </summary>
        protected override object? Filter => (CodiEmpresa, CodiClient);
        protected override IQueryable<ClientAdrecaMinimalRes> Query(IQueryable<E.ClientAdreca> rows) =>
            rows.Where(x => (CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa) && x.CodiClient == CodiClient).OrderBy(x => x.CodiAdreca)
                .Select(x => new ClientAdrecaMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiClient = x.CodiClient, CodiAdreca = x.CodiAdreca, Descripcio = x.Descripcio });
    }
}

namespace MyApp.CBComponents.Magatzem
{
    /// <summary>
    /// Same company filter and reload rule as the client combo, keyed by CodiMagatzem.
    /// </summary>
    public class AdsMagatzemComboBox : AdsDbComboBoxBase<E.Magatzem, MagatzemMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(MagatzemMinimalRes.CodiMagatzem);
        protected override object? Filter => CodiEmpresa;
        protected override IQueryable<MagatzemMinimalRes> Query(IQueryable<E.Magatzem> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiMagatzem)
                .Select(x => new MagatzemMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiMagatzem = x.CodiMagatzem, NomMagatzem = x.NomMagatzem });
    }
}

namespace MyApp.CBComponents.Tarifa
{
    /// <summary>
    /// Same pattern as the client combo, keyed by CodiTarifa.
    /// </summary>
    public class AdsTarifaComboBox : AdsDbComboBoxBase<E.Tarifa, TarifaMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(TarifaMinimalRes.CodiTarifa);
        protected override object? Filter => CodiEmpresa;
        protected override IQueryable<TarifaMinimalRes> Query(IQueryable<E.Tarifa> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiTarifa)
                .Select(x => new TarifaMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiTarifa = x.CodiTarifa, NomTarifa = x.NomTarifa });
    }
}

namespace MyApp.CBComponents.Representant
{
    /// <summary>
    /// Same pattern, keyed by CodiRepresentant.
    /// </summary>
    public class AdsRepresentantComboBox : AdsDbComboBoxBase<E.Representant, RepresentantMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(RepresentantMinimalRes.CodiRepresentant);
        protected override object? Filter => CodiEmpresa;
        protected override IQueryable<RepresentantMinimalRes> Query(IQueryable<E.Representant> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiRepresentant)
                .Select(x => new RepresentantMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiRepresentant = x.CodiRepresentant, NomFiscal = x.NomFiscal });
    }
}

namespace MyApp.CBComponents.Creditor
{
    /// <summary>
    /// Same pattern, keyed by CodiCreditor.
    /// </summary>
    public class AdsCreditorComboBox : AdsDbComboBoxBase<E.Creditor, CreditorMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(CreditorMinimalRes.CodiCreditor);
        protected override object? Filter => CodiEmpresa;
        protected override IQueryable<CreditorMinimalRes> Query(IQueryable<E.Creditor> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiCreditor)
                .Select(x => new CreditorMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiCreditor = x.CodiCreditor, NomFiscal = x.NomFiscal });
    }
}

namespace MyApp.CBComponents.Article
{
    /// <summary>
    /// TValue is string here, so the bound Value starts as default, which is null for a string,
    /// until the parent sets it.
    /// </summary>
    public class AdsArticleComboBox : AdsDbComboBoxBase<E.Article, ArticleMinimalRes, string>
    {
        protected override string ValueFieldName => nameof(ArticleMinimalRes.CodiArticle);
        protected override object? Filter => CodiEmpresa;
        protected override IQueryable<ArticleMinimalRes> Query(IQueryable<E.Article> rows) =>
            rows.Where(x => CodiEmpresa == 0 || x.CodiEmpresa == CodiEmpresa).OrderBy(x => x.CodiArticle)
                .Select(x => new ArticleMinimalRes { CodiEmpresa = x.CodiEmpresa, CodiArticle = x.CodiArticle, Descripcio = x.Descripcio });
    }
}

namespace MyApp.CBComponents.Moneda
{
    /// <summary>
    /// Filter is not overridden, so it stays null. The first parameter set loads the rows because
    /// the base's initial loaded filter is a new object. Every later set compares null with null
    /// and skips the query, so the currencies are read once per component instance, and CodiEmpresa
    /// has no effect.
    /// </summary>
    public class AdsMonedaComboBox : AdsDbComboBoxBase<E.Moneda, MonedaMinimalRes, string>
    {
        protected override string ValueFieldName => nameof(MonedaMinimalRes.CodiMoneda);
        protected override IQueryable<MonedaMinimalRes> Query(IQueryable<E.Moneda> rows) => rows.OrderBy(x => x.CodiMoneda)
            .Select(x => new MonedaMinimalRes { CodiMoneda = x.CodiMoneda, NomMoneda = x.NomMoneda, DecimalImport = x.DecimalImport, DecimalPreu = x.DecimalPreu });
    }
}

namespace MyApp.CBComponents.Pais
{
    /// <summary>
    /// No Filter override, so the countries are read once per instance, as with currencies.
    /// </summary>
    public class AdsPaisComboBox : AdsDbComboBoxBase<E.Pais, PaisMinimalRes, string>
    {
        protected override string ValueFieldName => nameof(PaisMinimalRes.CodiPais);
        protected override IQueryable<PaisMinimalRes> Query(IQueryable<E.Pais> rows) => rows.OrderBy(x => x.CodiPais)
            .Select(x => new PaisMinimalRes { CodiPais = x.CodiPais, NomPais = x.NomPais });
    }
}

namespace MyApp.CBComponents.FormaPago
{
    /// <summary>
    /// No Filter override, so the rows are read once per instance.
    /// </summary>
    public class AdsFormaPagoComboBox : AdsDbComboBoxBase<E.FormaPago, FormaPagoMinimalRes, string>
    {
        protected override string ValueFieldName => nameof(FormaPagoMinimalRes.CodiFormaPago);
        protected override IQueryable<FormaPagoMinimalRes> Query(IQueryable<E.FormaPago> rows) => rows.OrderBy(x => x.CodiFormaPago)
            .Select(x => new FormaPagoMinimalRes { CodiFormaPago = x.CodiFormaPago, NomFormaPago = x.NomFormaPago });
    }
}

namespace MyApp.CBComponents.ModalitatIva
{
    /// <summary>
    /// No Filter override, so the rows are read once per instance. Keyed by an int code.
    /// </summary>
    public class AdsModalitatIvaComboBox : AdsDbComboBoxBase<E.ModalitatIva, ModalitatIvaMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(ModalitatIvaMinimalRes.CodiModalitatIva);
        protected override IQueryable<ModalitatIvaMinimalRes> Query(IQueryable<E.ModalitatIva> rows) => rows.OrderBy(x => x.CodiModalitatIva)
            .Select(x => new ModalitatIvaMinimalRes { CodiModalitatIva = x.CodiModalitatIva, Descripcio = x.Descripcio });
    }
}

namespace MyApp.CBComponents.TipusIva
{
    /// <summary>
    /// Read once per instance. The projection also carries both percentages.
    /// </summary>
    public class AdsTipusIvaComboBox : AdsDbComboBoxBase<E.TipusIva, TipusIvaMinimalRes, int>
    {
        protected override string ValueFieldName => nameof(TipusIvaMinimalRes.CodiTipusIva);
        protected override IQueryable<TipusIvaMinimalRes> Query(IQueryable<E.TipusIva> rows) => rows.OrderBy(x => x.CodiTipusIva)
            .Select(x => new TipusIvaMinimalRes { CodiTipusIva = x.CodiTipusIva, Descripcio = x.Descripcio, PercentIva = x.PercentIva, PercentRecarrec = x.PercentRecarrec });
    }
}
