/*
 * Drives the quote form through both print modes: previews a seeded quote on screen and checks its
 * number, customer and article codes, then switches the controller to the default printer and
 * checks that one job was recorded under the quote's name.
 */
using Bunit;
using DevExpress.XtraReports.UI;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Components;
using MyApp.OfertesVentaFormStd.Plugin.Pages;

namespace Tests;

/// <summary>Print a quote, on screen and on the default printer.</summary>
public class PrintTests : TestHost
{
    [Fact]
    public async Task Print_ShowsTheQuoteReportThenSendsItToThePrinter()
    {
        var id = Guid.Parse("6f1c2a3e-0001-4a5b-9c8d-000000000001");
        var (page, ctl) = Open($"/ofertes_venta_form/{id}", id);

        async Task PrintAsync()
        {
            await page.Find("button[title='Imprimir']").ClickAsync(new());
            // Single fails unless exactly one popup has the header "Info."; its primary button
            // confirms printing.
            var popup = page.FindAll(".ads-message-popup").Single(p => p.QuerySelector(".ads-popup-header")!.TextContent == "Info.");
            await popup.QuerySelector(".ads-popup-primary")!.ClickAsync(new());
        }

        Assert.Equal(TipusImpresioEnum.Previ_pantalla, ctl.OpcioImpresioSel);
        await PrintAsync();
        // Retried until the timeout, because the report popup renders asynchronously.
        page.WaitForAssertion(() => Assert.Contains("A/2026/0000001", page.Find(".ads-report-popup").TextContent));
        var report = page.Find(".ads-report-popup").TextContent;
        Assert.Contains("Comercial Garrotxa SL", report);
        Assert.All(new[] { "ART001", "ART004", "ART003" }, a => Assert.Contains(a, report));
        await page.Find(".ads-report-close").ClickAsync(new());
        Assert.Empty(page.FindAll(".ads-report-popup"));

        // Set on the controller directly rather than through the page's controls.
        ctl.OpcioImpresioSel = TipusImpresioEnum.Impressora_per_defecte;
        await PrintAsync();
        page.WaitForAssertion(() => Assert.Contains("Enviat a la impressora", page.Find(".ads-report-popup").TextContent));
        // Fails unless the registered printer recorded exactly one report.
        var printed = Assert.Single(((ReportPrinterStandIn)Get<IReportPrinter>()).Printed);
        Assert.Equal("Oferta A/2026/0000001", printed.DisplayName);
    }
}
