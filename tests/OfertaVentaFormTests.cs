/*
 * Exercises the quote header form through the page the host serves. Open returns the rendered page
 * and its controller. Each test either acts on the markup (submit, button clicks) or calls
 * controller handlers directly, then checks EditModel, the toasts, Navigation.Uri and the
 * OFERTA_VENTA rows. The client, currency and address pickers are driven by passing minimal
 * records that hold only their keys; the controller fills in the rest from the database. Counts
 * start from the two seeded quotes.
 */
using Bunit;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Common.Enums;
using MyApp.Common.Services;
using MyApp.OfertesVentaFormStd.Plugin.Components;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Pages;

namespace Tests;

/// <summary>The quote header form, through the page as the host serves it.</summary>
public class OfertaVentaFormTests : TestHost
{
    private static readonly Guid Oferta1 = Guid.Parse("6f1c2a3e-0001-4a5b-9c8d-000000000001");
    [Fact]
    public void NewQuote_OpensWithPageStatusExerciseSeriesFirstWarehouseAndWorkDate()
    {
        // With no Id in the route, the page opens a new quote filled with defaults.
        var (page, ctl) = Open("/ofertes_venta_form/");
        Assert.Equal(1, ctl.EditModel!.CodiMagatzem);
        Assert.Equal((2026, "A"), (ctl.EditModel!.CodiExercici, ctl.EditModel.CodiSerie));
        Assert.Equal(new DateTime(2026, 12, 14), ctl.EditModel.Data);
        Assert.Equal(EstatsDocumentEnum.Pendent, ctl.EditModel.Estat);
        // The status text appears only after rendering settles, hence the wait.
        page.WaitForAssertion(() => Assert.Contains("1 - Pendent", page.Markup));
    }

    [Fact]
    public async Task PickClient_FillsItsCurrencyPaymentShippingAndAddress()
    {
        var (_, ctl) = Open("/ofertes_venta_form/");
        await ctl.OnSelectedClientEventHandlerAsync(new ClientMinimalRes { CodiEmpresa = 1, CodiClient = 2 });
        var m = ctl.EditModel!;
        // Client 2 brings USD at its latest stored rate of 1.085.
        Assert.Equal((2, "USD", 1.085m), (m.CodiClient, m.CodiMoneda, m.CanviDivisa));
        Assert.False(string.IsNullOrEmpty(m.CodiFormaPago));
        Assert.True(m.CodiTarifa > 0 && m.CodiRepresentant > 0 && m.CodiCreditor > 0 && m.CodiModalitatIva > 0);
        Assert.Equal(1, m.CodiAdreca);
        Assert.False(string.IsNullOrEmpty(m.DirEnvio));
        Assert.False(string.IsNullOrEmpty(m.CodiPaisEnvio));
        Assert.Equal("N2", ctl.DecimalsImportMask);
    }

    [Fact]
    public async Task PickCurrency_FillsItsLatestStoredRate()
    {
        var (_, ctl) = Open("/ofertes_venta_form/");
        await ctl.OnSelectedMonedaEventHandlerAsync(new MonedaMinimalRes { CodiMoneda = "USD", DecimalImport = 2 });
        Assert.Equal(1.085m, ctl.EditModel!.CanviDivisa);
        // A cleared pick (null) leaves the rate as it was.
        await ctl.OnSelectedMonedaEventHandlerAsync(null);
        Assert.Equal(1.085m, ctl.EditModel.CanviDivisa);
    }

    [Fact]
    public async Task PickShippingAddress_FillsItsFields()
    {
        var (_, ctl) = Open("/ofertes_venta_form/");
        await ctl.OnSelectedClientEventHandlerAsync(new ClientMinimalRes { CodiEmpresa = 1, CodiClient = 1 });
        var dir1 = ctl.EditModel!.DirEnvio;
        // Client 1's pick already filled in an address, so the change proves that address 2
        // replaced it.
        await ctl.OnSelectedAdrecaEnvioEventHandlerAsync(new ClientAdrecaMinimalRes { CodiEmpresa = 1, CodiClient = 1, CodiAdreca = 2 });
        Assert.NotEqual(dir1, ctl.EditModel.DirEnvio);
        Assert.Equal(Scalar("SELECT DIRENVIO FROM CLIENT_ADRECA WHERE CODICLIENT = 1 AND CODIADRECA = 2"), ctl.EditModel.DirEnvio);
    }

    [Fact]
    public async Task SaveNewQuote_StoresItShowsToastAndTurnsTheUrl()
    {
        var (page, ctl) = Open("/ofertes_venta_form/");
        // Picking client 1 fills every required field the new-quote defaults leave empty, so the
        // submit can store the quote.
        await ctl.OnSelectedClientEventHandlerAsync(new ClientMinimalRes { CodiEmpresa = 1, CodiClient = 1 });
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains(Toasts, t => t.Level == AdsToastLevel.Success));
        Assert.Equal(3, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OFERTA_VENTA")));
        // After the first save the URL carries the new Id, and the stored code is 3.
        Assert.EndsWith($"/ofertes_venta_form/{ctl.EditModel!.Id}", Navigation.Uri);
        Assert.Equal(3, Convert.ToInt32(Scalar($"SELECT CODIOFERTA FROM OFERTA_VENTA WHERE ID = '{ctl.EditModel.Id}'")));
        // The stored quote turns dirty on a later change.
        ctl.EditModel.Referencia = "REF-2";
        page.WaitForAssertion(() => Assert.True(ctl.GetCanSave()));
    }

    [Fact]
    public async Task SaveInvalidQuote_ShowsToastAndFieldMessagesAndStoresNothing()
    {
        var (page, _) = Open("/ofertes_venta_form/");
        await page.Find("form").SubmitAsync();
        // An empty submit stops at validation: a warning toast, a field message, and still only
        // two rows.
        Assert.Contains(("Registre invàlid, revisa els camps!", AdsToastLevel.Warning), Toasts);
        Assert.Contains("Camp obligatori!", page.Markup);
        Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OFERTA_VENTA")));
        // Filled in with no client or currency pick, it saves with the quote's own currency.
        var (page2, ctl) = Open("/ofertes_venta_form/");
        // Data and CodiMagatzem come from the new-quote defaults, so these five fields complete
        // the six that the header validator requires.
        var m = ctl.EditModel!;
        (m.CodiClient, m.CodiMoneda, m.CodiFormaPago, m.CodiRepresentant, m.CodiCreditor) = (1, "EUR", "CON", 1, 1);
        await page2.Find("form").SubmitAsync();
        page2.WaitForAssertion(() => Assert.Contains(Toasts, t => t.Level == AdsToastLevel.Success));
        Assert.Equal(3, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OFERTA_VENTA")));
    }

    [Fact]
    public async Task EditQuote_SavesOnlyAfterAChange()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta1}", Oferta1);
        // A freshly loaded quote counts as clean, so saving is off until a field changes.
        Assert.False(ctl.GetCanSave());
        ctl.EditModel!.Referencia = "REF-EDITADA";
        page.WaitForAssertion(() => Assert.True(ctl.GetCanSave()));
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains(Toasts, t => t.Level == AdsToastLevel.Success));
        Assert.Equal("REF-EDITADA", Scalar($"SELECT REFERENCIA FROM OFERTA_VENTA WHERE ID = '{Oferta1}'"));
        // The reloaded quote turns dirty again on a later change, and that change saves too.
        ctl.EditModel!.Referencia = "REF-2";
        page.WaitForAssertion(() => Assert.True(ctl.GetCanSave()));
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Equal("REF-2", Scalar($"SELECT REFERENCIA FROM OFERTA_VENTA WHERE ID = '{Oferta1}'")));
        // There are still two rows, because both saves updated the loaded quote instead of
        // inserting a new one.
        Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM OFERTA_VENTA")));
    }

    [Fact]
    public async Task CloneQuote_SavesTheCopyAsANewQuote()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta1}?clone=true", Oferta1);
        // clone=true loads Oferta1's values but clears KeyDoc and Id, so the submit inserts a new
        // row.
        Assert.Equal((0, Guid.Empty), (ctl.EditModel!.KeyDoc, ctl.EditModel.Id));
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains(Toasts, t => t.Level == AdsToastLevel.Success));
        Assert.NotEqual(Oferta1, ctl.EditModel.Id);
        Assert.Equal(Scalar($"SELECT CODICLIENT FROM OFERTA_VENTA WHERE ID = '{Oferta1}'"),
                     Scalar($"SELECT CODICLIENT FROM OFERTA_VENTA WHERE ID = '{ctl.EditModel.Id}'"));
    }

    [Fact]
    public async Task Close_CleanFormLeaves_DirtyFormAsksFirst()
    {
        var (page, ctl) = Open($"/ofertes_venta_form/{Oferta1}", Oferta1);
        ctl.EditModel!.Notes = "canvi";
        page.WaitForAssertion(() => Assert.True(ctl.GetCanSave()));
        await page.Find(".ads-btn-cancelar").ClickAsync(new());
        // Cancel on a dirty form only opens the prompt; the page stays where it is until the user
        // answers.
        Assert.True(ctl.GetMessagePopupVisible());
        Assert.Contains("Hi han canvis sense guardar", page.Markup);
        Assert.EndsWith(Oferta1.ToString(), Navigation.Uri);
        // Rejecting hides the prompt and keeps the form. Accepting then leaves for the root, even
        // though the prompt is already hidden.
        await page.InvokeAsync(ctl.OnRejectMessagePopupClickAsync);
        Assert.False(ctl.GetMessagePopupVisible());
        await page.InvokeAsync(ctl.OnAcceptMessagePopupClickAsync);
        Assert.Equal("http://localhost/", Navigation.Uri);

        var (page2, _) = Open("/ofertes_venta_form/");
        // A clean new form leaves on Cancel without asking.
        await page2.Find(".ads-btn-cancelar").ClickAsync(new());
        Assert.Equal("http://localhost/", Navigation.Uri);
    }
}
