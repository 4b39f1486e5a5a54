/*
 * Drives the article-line grid of the seeded quote through its rendered page: adding, editing and
 * deleting lines in the popup editor, the extra-info flyout, the line validator and Ctrl-key
 * paging. Each test first calls OpenOferta1, which loads the page and waits for the grid rows. The
 * helpers then read the grid, the popup's inputs and the stored quote header through Scalar, so
 * each check pairs what is shown with what is stored. The numbers assume the seed: three lines
 * totalling 1299.50.
 */
using System.Globalization;
using Bunit;
using FluentValidation;
using Microsoft.AspNetCore.Components.Web;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Components;
using MyApp.OfertesVentaFormStd.Plugin.Pages;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace Tests;

/// <summary>The article lines of a stored quote, through its page.</summary>
public class ArticleLinesTests : TestHost
{
    /// <summary>
    /// The page is opened by this Id, but the SQL helpers query KEYDOC 1, so both must name the
    /// same seeded quote.
    /// </summary>
    private static readonly Guid Oferta1 = Guid.Parse("6f1c2a3e-0001-4a5b-9c8d-000000000001");
    private IRenderedComponent<OfertaVentaFormView> page = null!;

    /// <summary>
    /// Three is the seeded line count; waiting for it keeps later finds from running against a grid
    /// that is still loading.
    /// </summary>
    private void OpenOferta1(int rows = 3)
    {
        page = Open($"/ofertes_venta_form/{Oferta1}", Oferta1).Page;
        Rows(rows);
    }

    /// <summary>
    /// Polls with WaitForAssertion because the grid rows arrive after an asynchronous load.
    /// </summary>
    private void Rows(int n) => page.WaitForAssertion(() => Assert.Equal(n, page.FindAll(".ads-article-grid tbody tr").Count));
    private decimal Db(string col) => Convert.ToDecimal(Scalar($"SELECT {col} FROM OFERTA_VENTA WHERE KEYDOC = 1"));
    private string Total => page.Find(".dxbl-grid-summary").TextContent;
    /// <summary>
    /// Reads the i-th spin editor of the popup from its value attribute, parsed with the invariant
    /// culture so a '.' separator parses whatever the machine culture.
    /// </summary>
    private decimal SpinValue(int i) => decimal.Parse(page.FindAll(".dxbl-popup input.ads-spin-edit")[i].GetAttribute("value")!, CultureInfo.InvariantCulture);

    private async Task Pick(int i, string value)
    {
        // The options load asynchronously, so this waits until the wanted value exists before
        // changing the select.
        page.WaitForAssertion(() => Assert.NotNull(page.FindAll(".dxbl-popup select")[i].QuerySelector($"option[value='{value}']")));
        await page.FindAll(".dxbl-popup select")[i].ChangeAsync(value);
    }

    private async Task Save(int rows)
    {
        // After submitting, the expected row count and a closed popup together show that the save
        // went through.
        await page.FindComponent<OfertaVentaArticleForm>().Find("form").SubmitAsync();
        Rows(rows);
        Assert.Empty(page.FindAll(".dxbl-popup"));
    }

    [Fact]
    public void GridListsTheLinesWithTheirTotal()
    {
        OpenOferta1();
        Assert.Equal("TOTAL: 1299.50", Total);
        Assert.Contains("LOT-2026-11", page.Markup);
    }

    [Fact]
    public async Task NewLine_ArticleAndVatFillIn_StoredAndQuoteRecomputed()
    {
        OpenOferta1();
        await page.Find(".ads-btn-nou").ClickAsync(new());
        await Pick(1, "1");
        // Picking VAT type 1 first gives 21 in the fifth spin editor, so the later change to 4
        // shows that the article's type won.
        page.WaitForAssertion(() => Assert.Equal(21m, SpinValue(4)));
        // The article's VAT type (3) replaces the one picked, with its percentages.
        await Pick(0, "ART005");
        Assert.Equal(("Llibre tècnic", 24m), (page.Find(".dxbl-popup input.ads-text-box").GetAttribute("value"), SpinValue(1)));
        page.WaitForAssertion(() => Assert.Equal(4m, SpinValue(4)));
        await Save(4);
        Assert.Equal("ART005", Scalar("SELECT CODIARTICLE FROM OFERTA_VENTA_ARTICLE WHERE KEYDOC = 1 AND LINIA = 4"));
        Assert.Equal("4.0000/0.5000", Scalar("SELECT PERCENTIVA || '/' || PERCENTRECARREC FROM OFERTA_VENTA_ARTICLE WHERE KEYDOC = 1 AND LINIA = 4"));
        // One new line of 24 raises the grid total from 1299.50 to 1323.50.
        Assert.Equal(("TOTAL: 1323.50", 1565.53m), (Total, Db("TOTALAMBDIVISA")));
    }

    [Fact]
    public async Task EditLineQuantity_StoredAndQuoteRecomputed()
    {
        OpenOferta1();
        await page.FindAll(".ads-btn-edit")[0].ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(10m, SpinValue(0)));
        await page.Find(".dxbl-popup input.ads-spin-edit").ChangeAsync("12");
        await Save(3);
        Assert.Equal(12m, Convert.ToDecimal(Scalar("SELECT QUANTITAT2 FROM OFERTA_VENTA_ARTICLE WHERE KEYDOC = 1 AND LINIA = 1")));
        // Going from quantity 10 to 12 adds 170.00, so the first line counts 85.00 a unit: 1299.50
        // + 170.00 = 1469.50. The header's gross amount matches the grid.
        Assert.Equal(("TOTAL: 1469.50", 1469.50m), (Total, Db("IMPORTBRUTAMBDIVISA")));
    }

    [Fact]
    public async Task DeleteLine_AsksFirst_NoKeepsIt_YesRemovesIt()
    {
        OpenOferta1();
        await page.FindAll(".ads-btn-delete")[1].ClickAsync(new());
        Assert.Contains("Està segur que vol eliminar el registre?", page.Markup);
        // The secondary button declines, so the prompt closes and the stored line count stays 3.
        await page.Find(".ads-popup-secondary").ClickAsync(new());
        Assert.Empty(page.FindAll(".ads-popup-secondary"));
        Assert.Equal(3m, Db("LINIES"));
        await page.FindAll(".ads-btn-delete")[1].ClickAsync(new());
        await page.Find(".ads-popup-primary").ClickAsync(new());
        Rows(2);
        Assert.Equal("1,3", Scalar("SELECT LIST(LINIA) FROM OFERTA_VENTA_ARTICLE WHERE KEYDOC = 1"));
        Assert.Equal(("TOTAL: 1011.50", 1011.50m, 2m), (Total, Db("IMPORTBRUTAMBDIVISA"), Db("LINIES")));
    }

    [Fact]
    public async Task ExtraInfo_ShowsTheQuoteTotals_CloseHidesThem()
    {
        OpenOferta1();
        await page.Find("#extra-info").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains(Db("TOTALAMBDIVISA").ToString("N2"), page.Find(".ads-extra-info-flyout").TextContent));
        await page.Find(".dxbl-flyout-close").ClickAsync(new());
        Assert.Empty(page.FindAll(".ads-extra-info-flyout"));
    }

    [Fact]
    public void LineRules_SerialQuantity_NumberRequired_NonZeroQuantity()
    {
        var v = Get<IValidator<OfertaVentaArticleModel>>();
        var m = new OfertaVentaArticleModel { CodiArticle = "ART002", Descripcio = "P", CodiTipusIva = 1, TipusSerial = TipusSerialEnum.NumSerie, NumSerieLot = "SN1", Quantitat2 = 2 };
        // Error asserts exactly one failure, so each step below breaks only the rule it names.
        string Error() => Assert.Single(v.Validate(m).Errors).ErrorMessage;
        Assert.Equal("Un article serialitzat per Nº de Serie ha de tenir quantitat ± 1!", Error());
        m.Quantitat2 = -1;
        Assert.True(v.Validate(m).IsValid);
        m.NumSerieLot = "";
        Assert.Equal("Camp obligatori!", Error());
        m.TipusSerial = TipusSerialEnum.Lot;
        Assert.Equal("Camp obligatori!", Error());
        (m.TipusSerial, m.Quantitat2) = (TipusSerialEnum.NoGestionar, 0);
        Assert.Equal("Quantitat no pot ser 0!", Error());
    }

    [Fact]
    public async Task GridPaging_CtrlKeysMoveBetweenPages()
    {
        Scalar("EXECUTE BLOCK AS DECLARE I INT = 4; BEGIN WHILE (I <= 44) DO BEGIN INSERT INTO OFERTA_VENTA_ARTICLE (KEYDOC, LINIA, CODIARTICLE, QUANTITAT2) VALUES (1, :I, 'ART001', 1); I = I + 1; END END");
        OpenOferta1(20);
        // Each key moves from the page the previous key left: Ctrl+ArrowLeft on page 1 stays
        // there, then the keys go to the next, last and first pages.
        foreach (var (key, shown) in new[] { ("ArrowLeft", 1), ("ArrowRight", 2), ("End", 3), ("Home", 1) })
        {
            await page.Find(".ads-article-grid").KeyDownAsync(new KeyboardEventArgs { CtrlKey = true, Key = key });
            page.WaitForAssertion(() => Assert.Equal($"Page {shown} of 3", page.Find(".dxbl-pager-info").TextContent));
        }
    }
}
