/*
 * Opens the two seeded quotes and turns them into an order, a delivery note or an invoice. It does
 * this either by pressing the toolbar buttons or by calling controller steps on the renderer's
 * dispatcher through page.InvokeAsync. Each check reads the quote state, the last toast and the
 * created rows. Those rows are found through RELACIO, which links an origin KEYDOC (OKEYDOC) to
 * the document made from it (DKEYDOC). The zero counts assume the seed holds no delivery notes or
 * invoices.
 */
using Bunit;
using MyApp.Common.Enums;
using MyApp.Common.Services;

namespace Tests;

/// <summary>A stored quote turned into an order, a delivery note or an invoice.</summary>
public class GenerarDocumentsTests : TestHost
{
    private static readonly Guid Oferta1 = Guid.Parse("6f1c2a3e-0001-4a5b-9c8d-000000000001");
    private static readonly Guid Oferta2 = Guid.Parse("6f1c2a3e-0002-4a5b-9c8d-000000000002");

    private int Count(string sql) => Convert.ToInt32(Scalar(sql));

    [Fact]
    public async Task GenerarComanda_CreatesTheOrderWithTheLinesAndApprovesTheQuote()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta1}", Oferta1);
        await page.Find("button[title='Gen. comanda']").ClickAsync(new());
        // Generation runs asynchronously, so the test waits for the quote to turn Aprovat.
        page.WaitForAssertion(() => Assert.Equal(EstatsDocumentEnum.Aprovat, ctl.EditModel!.Estat));
        Assert.Equal(AdsToastLevel.Success, Toasts.Last().Level);
        Assert.True(page.Find("button[title='Gen. albarà']").HasAttribute("disabled"));
        Assert.Equal(3, Count("SELECT COUNT(*) FROM COMANDA_VENTA_ARTICLE A JOIN RELACIO R ON R.DKEYDOC = A.KEYDOC WHERE R.OKEYDOC = 1"));
        // The order is dated with the same work date the form gives new quotes.
        Assert.Equal(new DateTime(2026, 12, 14), Scalar("SELECT C.DATA FROM COMANDA_VENTA C JOIN RELACIO R ON R.DKEYDOC = C.KEYDOC WHERE R.OKEYDOC = 1"));

        // A quote no longer pending: the procedure refuses it and the user sees why.
        await page.InvokeAsync(ctl.GenerarAlbaraAsync);
        Assert.Equal(("El procediment de la base de dades ha refusat l'operació!", AdsToastLevel.Error), Toasts.Last());
        Assert.Equal(0, Count("SELECT COUNT(*) FROM ALBARA_VENTA"));
    }

    [Fact]
    public async Task GenerarAlbara_CreatesTheDeliveryNoteWithTheLines()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta2}", Oferta2);
        await page.Find("button[title='Gen. albarà']").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(EstatsDocumentEnum.Aprovat, ctl.EditModel!.Estat));
        Assert.Equal(2, Count("SELECT COUNT(*) FROM ALBARA_VENTA_ARTICLE A JOIN RELACIO R ON R.DKEYDOC = A.KEYDOC WHERE R.OKEYDOC = 2"));
        Assert.Equal((int)EstatsDocumentEnum.Aprovat, Count("SELECT ESTAT FROM OFERTA_VENTA WHERE KEYDOC = 2"));
    }

    [Fact]
    public async Task GenerarFactura_MakesTheDeliveryNoteThenInvoicesItOnTheChosenDate()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta1}", Oferta1);
        await page.Find("button[title='Gen. factura']").ClickAsync(new());
        // The button only opens the date popup, prefilled with the work date; nothing is invoiced
        // yet.
        page.WaitForAssertion(() => Assert.True(ctl.GetFacturarPopup()));
        Assert.Equal(new DateTime(2026, 12, 14), ctl.DataFacturacio);
        Assert.Equal(0, Count("SELECT COUNT(*) FROM FACTURA_VENTA"));

        ctl.DataFacturacio = new DateTime(2026, 12, 20);
        await page.InvokeAsync(ctl.OnAcceptFacturarMessagePopupClickAsync);
        Assert.Equal(AdsToastLevel.Success, Toasts.Last().Level);
        Assert.Equal(new DateTime(2026, 12, 20), Scalar("SELECT DATA FROM FACTURA_VENTA"));
        // The delivery note made along the way points at the new invoice.
        Assert.Equal(Scalar("SELECT KEYDOC FROM FACTURA_VENTA"), Scalar("SELECT KEYDOCFACTURA FROM ALBARA_VENTA"));
        Assert.Equal(3, Count("SELECT COUNT(*) FROM FACTURA_VENTA_ARTICLE"));
    }

    [Fact]
    public async Task Facturar_AQuoteWithNoDeliveryNote_Fails()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta2}", Oferta2);
        // This skips the button step that makes the delivery note, so the accept step finds
        // nothing to invoice and shows the generic failure.
        await page.InvokeAsync(ctl.OnAcceptFacturarMessagePopupClickAsync);
        Assert.Equal(("No s'ha pogut realitzar l'operació!", AdsToastLevel.Error), Toasts.Last());
        Assert.Equal(0, Count("SELECT COUNT(*) FROM FACTURA_VENTA"));
    }
}
