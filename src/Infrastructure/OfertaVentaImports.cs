/*
 * Recalculates a quote header's line count and amounts from its stored lines and saves them. The
 * article edit and delete handlers and the header edit handler call it after their own writes, on
 * the same context.
 */
using Dotnetsvcs.DbCtx.Abstractions;
using Microsoft.EntityFrameworkCore;
using MyApp.Domain.Entities;

namespace MyApp.OfertesVentaFormStd.Plugin.Infrastructure;

/// <summary>
/// Works out a quote's amounts from its lines. Line percentages are whole percents (21 is 21 %);
/// the header's discounts and IRPF are fractions (0.05 is 5 %). Amounts "AmbDivisa" are in the
/// quote's currency, the others in the company's: the currency amount divided by CanviDivisa.
/// </summary>
internal static class OfertaVentaImports
{
    /// <summary>A line's amount in the quote's currency.</summary>
    public static decimal ImportDivisa(OfertaVentaArticle linia) =>
        linia.Quantitat2 * (linia.PreuDivisa - linia.DescompteUnitat) * (1 - linia.PercentDescompte1 / 100) * (1 - linia.PercentDescompte2 / 100);

    public static async Task RecalcularAsync(IDbCtxWrapper ctx, int keyDoc)
    {
        // A missing header throws InvalidOperationException rather than returning.
        var oferta = await ctx.FindAsync<OfertaVenta>(keyDoc) ?? throw new InvalidOperationException($"Oferta {keyDoc} no trobada");
        var linies = await ctx.SetAsNoTracking<OfertaVentaArticle>().Where(w => w.KeyDoc == keyDoc).ToListAsync();
        var moneda = await ctx.FindAsync<Moneda>(oferta.CodiMoneda);
        // An unknown currency rounds to 2 decimals, and on the next line a zero rate counts as 1,
        // so the divisions below cannot fail.
        int decimals = moneda?.DecimalImport ?? 2;
        decimal canvi = oferta.CanviDivisa == 0 ? 1 : oferta.CanviDivisa;
        decimal Round(decimal value) => Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        decimal factorBase = (1 - oferta.DescompteEspecial) * (1 - oferta.DescompteProntoPago);

        decimal brut = Round(linies.Sum(ImportDivisa));
        decimal dteEspecial = Round(brut * oferta.DescompteEspecial);
        decimal dteProntoPago = Round((brut - dteEspecial) * oferta.DescompteProntoPago);
        // Ports are added after the discounts and are neither discounted nor rounded here.
        decimal bases = brut - dteEspecial - dteProntoPago + oferta.ImportPorts;
        // VAT and surcharge are summed per line over the discounted base and rounded once on the
        // total. Example: a line of 10 × (5 − 1) with 10 % off is 36. With a 5 % special discount
        // of 1.80, the bases are 34.20. At 21 % VAT, 36 × 0.95 × 0.21 = 7.182, which rounds to
        // 7.18, giving a total of 41.38. At CanviDivisa 2, ImportTotal is 20.69.
        decimal iva = Round(linies.Sum(l => ImportDivisa(l) * factorBase * l.PercentIva / 100));
        decimal recarrec = Round(linies.Sum(l => ImportDivisa(l) * factorBase * l.PercentRecarrec / 100));
        // IRPF is taken on the bases, ports included.
        decimal irpf = Round(bases * oferta.ImportIrpf);

        oferta.Linies = linies.Count;
        oferta.ImportBrutAmbDivisa = brut;
        oferta.DescompteEspecialAmbDivisa = dteEspecial;
        oferta.DescompteProntoPagoAmbDivisa = dteProntoPago;
        oferta.PortsAmbDivisa = oferta.ImportPorts;
        oferta.SumaBasesAmbDivisa = bases;
        oferta.SumaIvaAmbDivisa = iva;
        oferta.SumaRecarrecAmbDivisa = recarrec;
        oferta.IrpfAmbDivisa = irpf;
        oferta.TotalAmbDivisa = bases + iva + recarrec - irpf;
        oferta.ImportBrut = Round(brut / canvi);
        oferta.TotalDescompteEspecial = Round(dteEspecial / canvi);
        oferta.TotalDescompteProntoPago = Round(dteProntoPago / canvi);
        oferta.SumaBases = Round(bases / canvi);
        oferta.SumaIva = Round(iva / canvi);
        oferta.SumaRecarrec = Round(recarrec / canvi);
        oferta.ImportTotal = Round(oferta.TotalAmbDivisa / canvi);
        await ctx.UpdateAsync(oferta);
    }
}
