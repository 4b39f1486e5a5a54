/*
 * Builds the render tree of the sales offer edit form in code, wiring every editor to a field of
 * FormController.EditModel and every button or popup to a FormController handler. BuildRenderTree
 * emits the EditForm and then the flyout, three confirmation popups and the report popup. Each
 * piece is composed from the tab, field and button builders through small helpers. AddLayoutItem
 * places each field in a sized layout cell. AddTextBox, AddDecimalSpinEdit and AddComboBox create
 * the editors, and all of them end in AddBinding, which emits the Value, ValueChanged and
 * ValueExpression triple Blazor uses for two-way binding and validation. The form keeps no state
 * of its own: visibility flags, selected options, read-only state and translations all come from
 * FormController on each render.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.BlazorComponents;
using MyApp.BlazorComponents.DialogsWindows;
using MyApp.BlazorComponents.Reports;
using MyApp.BlazorComponents.UtilityControls;
using MyApp.CBComponents.Client;
using MyApp.CBComponents.Creditor;
using MyApp.CBComponents.FormaPago;
using MyApp.CBComponents.Magatzem;
using MyApp.CBComponents.ModalitatIva;
using MyApp.CBComponents.Moneda;
using MyApp.CBComponents.Pais;
using MyApp.CBComponents.Representant;
using MyApp.CBComponents.Tarifa;
using MyApp.Common.Data.Projections;
using MyApp.Common.Enums;
using MyApp.OfertesVentaFormStd.Plugin.Models;
using XtraReport = DevExpress.XtraReports.UI.XtraReport;

namespace MyApp.OfertesVentaFormStd.Plugin.Components;

/// <summary>
/// Rendering-only subclass: the data, commands and popup state it shows live in FormController and
/// the base class, and every render rebuilds the tree from their current values.
/// </summary>
public class OfertaVentaForm : OfertaVentaFormBase
{
    /// <summary>
    /// The sequence numbers 0 to 40 are fixed literals rather than computed ones, so Blazor's diff
    /// matches each frame to the same source position on every render; keep them constant and
    /// increasing when inserting attributes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "name", "oferta-venta-form");
        builder.AddAttribute(2, "Model", FormController.EditModel);
        // Valid and invalid submits go to separate controller handlers; which one runs depends on
        // the validators attached to the form's EditContext, here the FluentValidationValidator
        // added in BuildFormItems.
        builder.AddAttribute(3, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, FormController.HandleValidSubmitAsync));
        builder.AddAttribute(4, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, FormController.HandleInvalidSubmitAsync));
        builder.AddAttribute(5, "class", "ads-popup-form");
        // The EditContext argument is ignored; the layout is built from BuildFormItems and reads
        // the model through FormController instead.
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(editContext => b => AddFormLayout(b, BuildFormItems)));
        builder.CloseComponent();

        // The extra info flyout lies outside the EditForm, so its content takes no part in form
        // validation; it opens when MostrarFlyout is true, which the Extra info. link in the
        // General tab toggles through ShowHideImportsFlyoutAsync.
        builder.OpenComponent<DocumentExtraInfoFlyout>(7);
        builder.AddAttribute(8, "IsOpen", FormController.MostrarFlyout);
        builder.AddAttribute(9, "DocumentExtraInfoDto", FormController.ImportsDto);
        builder.AddAttribute(10, "Closed", EventCallback.Factory.Create<FlyoutClosedEventArgs>(this, FormController.FlyoutExtraInfoClosed));
        builder.CloseComponent();

        // Close confirmation popup; its visibility comes from GetMessagePopupVisible on every
        // render, and the Si/No buttons map to the accept and reject handlers of the controller.
        builder.OpenComponent<AdsMessagePopup>(11);
        builder.AddAttribute(12, "Visible", FormController.GetMessagePopupVisible());
        builder.AddAttribute(13, "HeaderText", FormController.ShowTrad("Tancar"));
        builder.AddAttribute(14, "BodyText", FormController.ShowTrad("Hi han canvis sense guardar, està segur que vol sortir?"));
        builder.AddAttribute(15, "PrimaryText", FormController.ShowTrad("Si"));
        builder.AddAttribute(16, "SecondaryText", FormController.ShowTrad("No"));
        builder.AddAttribute(17, "OnClickPrimary", EventCallback.Factory.Create<bool>(this, FormController.OnAcceptMessagePopupClickAsync));
        builder.AddAttribute(18, "OnClickSecondary", EventCallback.Factory.Create<bool>(this, FormController.OnRejectMessagePopupClickAsync));
        builder.CloseComponent();

        // Invoice popup, shown while GetFacturarPopup returns true; its body holds the date editor
        // from BuildFacturarContent, which writes to FormController.DataFacturacio rather than to
        // the edit model.
        builder.OpenComponent<AdsMessagePopup>(19);
        builder.AddAttribute(20, "Visible", FormController.GetFacturarPopup());
        builder.AddAttribute(21, "Width", "250px");
        builder.AddAttribute(22, "HeaderText", FormController.ShowTrad("Facturar"));
        builder.AddAttribute(23, "PrimaryText", FormController.ShowTrad("Si"));
        builder.AddAttribute(24, "SecondaryText", FormController.ShowTrad("No"));
        builder.AddAttribute(25, "OnClickPrimary", EventCallback.Factory.Create<bool>(this, FormController.OnAcceptFacturarMessagePopupClickAsync));
        builder.AddAttribute(26, "OnClickSecondary", EventCallback.Factory.Create<bool>(this, FormController.OnRejectFacturarMessagePopupClick));
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(b => AddFormLayout(b, BuildFacturarContent)));
        builder.CloseComponent();

        // Print options popup; its body is the radio group from BuildTipusImpresioContent, so
        // OpcioImpresioSel is already set when the accept handler runs.
        builder.OpenComponent<AdsMessagePopup>(28);
        builder.AddAttribute(29, "Visible", GetMostrarReportOfertaPopup());
        builder.AddAttribute(30, "Width", "250px");
        builder.AddAttribute(31, "HeaderText", FormController.ShowTrad("Info."));
        builder.AddAttribute(32, "PrimaryText", FormController.ShowTrad("Si"));
        builder.AddAttribute(33, "SecondaryText", FormController.ShowTrad("No"));
        builder.AddAttribute(34, "OnClickPrimary", EventCallback.Factory.Create<bool>(this, FormController.OnAcceptMostrarReportOfertaClickAsync));
        builder.AddAttribute(35, "OnClickSecondary", EventCallback.Factory.Create<bool>(this, FormController.OnRejectMostrarReportOfertaClick));
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(b => AddFormLayout(b, BuildTipusImpresioContent)));
        builder.CloseComponent();

        builder.OpenComponent<AdsReportPopup>(37);
        builder.AddAttribute(38, "Visible", FormController.MostrarReportVisible);
        // The explicit Func<Task> cast turns the method group into a delegate value that can be
        // passed as an attribute.
        builder.AddAttribute(39, "OnClosed", (Func<Task>)FormController.OnClosedAsync);
        builder.AddAttribute(40, "ChildContent", (RenderFragment)BuildReportViewer);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps any fragment in a vertical-caption DxFormLayout at full width; used for the main form
    /// and for the bodies of both option popups so they share the same layout.
    /// </summary>
    private static void AddFormLayout(RenderTreeBuilder builder, RenderFragment content)
    {
        builder.OpenComponent<DxFormLayout>(0);
        builder.AddAttribute(1, "CaptionPosition", CaptionPosition.Vertical);
        builder.AddAttribute(2, "CssClass", "w-100");
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the header row, the tab pages and the save/cancel button bar; the header spans 2 + 1
    /// + 1 + 6 + 2 add up to 12.
    /// </summary>
    private void BuildFormItems(RenderTreeBuilder builder)
    {
        // The FluentValidation validator must sit inside the EditForm so it picks up the cascaded
        // EditContext and validates EditModel on submit.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();

        // AddLayoutItem expects a RenderFragment<object>, so each field is written as a lambda
        // that ignores its context argument and returns the fragment that draws the editor.
        AddLayoutItem(builder, 1, FormController.ShowTrad("Nº oferta"), 2, _ => b =>
        {
            b.OpenComponent<AdsSpinEdit<int>>(0);
            b.AddAttribute(1, "InputId", "codiOferta-spin-edit");
            // The "d7" format pads the offer number to seven digits, so CodiOferta 42 displays as
            // 0000042; the editor is disabled because the number is not user input.
            b.AddAttribute(2, "DisplayFormat", "d7");
            b.AddAttribute(3, "ShowSpinButtons", false);
            b.AddAttribute(4, "Enabled", false);
            b.AddAttribute(5, "ReadOnly", FormController.GetIsReadOnly());
            // AddBinding consumes sequences 6, 7 and 8 here, so nothing else in this fragment may
            // use those numbers.
            AddBinding(b, 6, "Value", FormController.EditModel.CodiOferta, value => FormController.EditModel.CodiOferta = value, () => FormController.EditModel.CodiOferta);
            b.CloseComponent();
        });
        AddLayoutItem(builder, 2, FormController.ShowTrad("Exercici"), 1, _ => b =>
        {
            b.OpenComponent<AdsSpinEdit<int>>(0);
            b.AddAttribute(1, "ShowSpinButtons", false);
            b.AddAttribute(2, "Enabled", false);
            b.AddAttribute(3, "ReadOnly", FormController.GetIsReadOnly());
            AddBinding(b, 4, "Value", FormController.EditModel.CodiExercici, value => FormController.EditModel.CodiExercici = value, () => FormController.EditModel.CodiExercici);
            b.CloseComponent();
        });
        AddLayoutItem(builder, 3, FormController.ShowTrad("Sèrie"), 1, _ => b =>
            AddTextBox(b, FormController.EditModel.CodiSerie, value => FormController.EditModel.CodiSerie = value, () => FormController.EditModel.CodiSerie, enabled: false));
        // An empty caption with no content renders a blank six-column cell that pushes Estat to
        // the end of the row.
        AddLayoutItem(builder, 4, "", 6);
        AddLayoutItem(builder, 5, FormController.ShowTrad("Estat"), 2, _ => b =>
        {
            // Display text combines the enum's numeric value and its name, so a state whose value
            // is 2 would show as "2 - " followed by the member name; the setter only writes the
            // local copy, which is rebuilt on the next render, so this box is display-only.
            string estatDesc = ((int)FormController.EditModel.Estat).ToString() + " - " + FormController.EditModel.Estat.ToString();
            AddTextBox(b, estatDesc, value => estatDesc = value, () => estatDesc, enabled: false);
        });

        // Sequences 6 to 17 continue after the five layout items above, which used 1 to 5 as their
        // region numbers.
        builder.OpenComponent<DxFormLayoutTabPages>(6);
        builder.AddAttribute(7, "RenderMode", TabsRenderMode.OnDemand);
        // The active tab index is kept in FormController and updated through
        // ActiveTabIndexChanged, so the selected tab follows the controller value across
        // re-renders.
        builder.AddAttribute(8, "ActiveTabIndex", FormController.ActiveTabIndex);
        builder.AddAttribute(9, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => FormController.ActiveTabIndex = value));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildTabPages);
        builder.CloseComponent();

        // OnClickTancar goes to TancarFormulariAsync from the base class, while the extra document
        // buttons are passed in as child content.
        builder.OpenComponent<AdsEditFormButtons>(11);
        builder.AddAttribute(12, "IsPageForm", true);
        builder.AddAttribute(13, "CanSave", FormController.GetCanSave());
        builder.AddAttribute(14, "GuardarText", FormController.ShowTrad("Guardar"));
        builder.AddAttribute(15, "CancelarText", FormController.ShowTrad("Cancel·lar"));
        builder.AddAttribute(16, "OnClickTancar", EventCallback.Factory.Create<bool>(this, TancarFormulariAsync));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildExtraButtons);
        builder.CloseComponent();
    }

    /// <summary>
    /// Two tabs, General and Dades adicionals; each tab page gets its own sequence range, 0 to 2
    /// and 3 to 5.
    /// </summary>
    private void BuildTabPages(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DxFormLayoutTabPage>(0);
        builder.AddAttribute(1, "Caption", FormController.ShowTrad("General"));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildGeneralTab);
        builder.CloseComponent();

        builder.OpenComponent<DxFormLayoutTabPage>(3);
        builder.AddAttribute(4, "Caption", FormController.ShowTrad("Dades adicionals"));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildDadesAdicionalsTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each group of cells below adds up to 12 columns: Data 2 + spacer 4 + Magatzem 6, Client 6 +
    /// Referència 3 + Freqüència 3, Tarifa 6 + Moneda 3 + spacer 1 + Canvi 2, three discounts and
    /// IRPF at 2 each + spacer 6, then Articles at 12.
    /// </summary>
    private void BuildGeneralTab(RenderTreeBuilder builder)
    {
        AddLayoutItem(builder, 0, FormController.ShowTrad("Data"), 2, _ => b =>
        {
            b.OpenComponent<AdsDateEdit<DateTime>>(0);
            b.AddAttribute(1, "DisplayFormat", "dd/MM/yyyy");
            b.AddAttribute(2, "ReadOnly", FormController.GetIsReadOnly());
            AddBinding(b, 3, "Date", FormController.EditModel.Data, value => FormController.EditModel.Data = value, () => FormController.EditModel.Data);
            b.CloseComponent();
        }, "required-caption");
        // A null caption adds no Caption attribute at all, whereas the empty-string captions
        // elsewhere set an empty one; both produce an empty cell here.
        AddLayoutItem(builder, 1, null, 4);
        AddLayoutItem(builder, 2, FormController.ShowTrad("Magatzem"), 6, _ => b =>
            AddComboBox<AdsMagatzemComboBox, int>(b, true, FormController.EditModel.CodiMagatzem, value => FormController.EditModel.CodiMagatzem = value, () => FormController.EditModel.CodiMagatzem),
            "required-caption");
        // Choosing a client runs OnSelectedClientEventHandlerAsync on the controller; the address
        // combo in the other tab reads EditModel.CodiClient at render time, so it sees the client
        // chosen here once the form re-renders.
        AddLayoutItem(builder, 3, FormController.ShowTrad("Client"), 6, _ => b =>
            AddComboBox<AdsClientComboBox, int>(b, true, FormController.EditModel.CodiClient, value => FormController.EditModel.CodiClient = value, () => FormController.EditModel.CodiClient,
                selectedItemChanged: EventCallback.Factory.Create<ClientMinimalRes>(this, FormController.OnSelectedClientEventHandlerAsync)),
            "required-caption");
        AddLayoutItem(builder, 4, FormController.ShowTrad("Referència"), 3, _ => b =>
            AddTextBox(b, FormController.EditModel.Referencia, value => FormController.EditModel.Referencia = value, () => FormController.EditModel.Referencia));
        AddLayoutItem(builder, 5, FormController.ShowTrad("Freqüència"), 3, _ => b =>
            AddTextBox(b, FormController.EditModel.Frequencia, value => FormController.EditModel.Frequencia = value, () => FormController.EditModel.Frequencia));
        AddLayoutItem(builder, 6, FormController.ShowTrad("Tarifa"), 6, _ => b =>
            AddComboBox<AdsTarifaComboBox, int>(b, true, FormController.EditModel.CodiTarifa, value => FormController.EditModel.CodiTarifa = value, () => FormController.EditModel.CodiTarifa));
        AddLayoutItem(builder, 7, FormController.ShowTrad("Moneda"), 3, _ => b =>
            AddComboBox<AdsMonedaComboBox, string>(b, false, FormController.EditModel.CodiMoneda, value => FormController.EditModel.CodiMoneda = value, () => FormController.EditModel.CodiMoneda,
                selectedItemChanged: EventCallback.Factory.Create<MonedaMinimalRes>(this, FormController.OnSelectedMonedaEventHandlerAsync)));
        AddLayoutItem(builder, 8, null, 1);
        // The "n8" format shows the exchange rate with eight decimals, so 1.5 displays as
        // 1.50000000.
        AddLayoutItem(builder, 9, FormController.ShowTrad("Canvi"), 2, _ => b =>
            AddDecimalSpinEdit(b, "n8", FormController.EditModel.CanviDivisa, value => FormController.EditModel.CanviDivisa = value, () => FormController.EditModel.CanviDivisa));
        // "P2" is the percent format, which multiplies by 100, so the stored fraction 0.05
        // displays as 5.00 %; the same format is used for the two fields below.
        AddLayoutItem(builder, 10, FormController.ShowTrad("% dte. especial"), 2, _ => b =>
            AddDecimalSpinEdit(b, "P2", FormController.EditModel.DescompteEspecial, value => FormController.EditModel.DescompteEspecial = value, () => FormController.EditModel.DescompteEspecial));
        AddLayoutItem(builder, 11, FormController.ShowTrad("% dte. pagament immediat"), 2, _ => b =>
            AddDecimalSpinEdit(b, "P2", FormController.EditModel.DescompteProntoPago, value => FormController.EditModel.DescompteProntoPago = value, () => FormController.EditModel.DescompteProntoPago));
        AddLayoutItem(builder, 12, FormController.ShowTrad("% IRPF"), 2, _ => b =>
            AddDecimalSpinEdit(b, "P2", FormController.EditModel.ImportIrpf, value => FormController.EditModel.ImportIrpf = value, () => FormController.EditModel.ImportIrpf));
        AddLayoutItem(builder, 13, "", 6);
        // The article grid gets the whole RootModel rather than EditModel, and it is bound through
        // no value or expression, so its changes go through that object and not through
        // AddBinding.
        AddLayoutItem(builder, 14, FormController.ShowTrad("Articles"), 12, _ => b =>
        {
            b.OpenComponent<OfertaVentaArticleGrid>(0);
            b.AddAttribute(1, "RootModel", FormController.RootModel);
            b.CloseComponent();
        });
        // The 11-column spacer leaves exactly one column for the Extra info. link that follows.
        AddLayoutItem(builder, 15, "", 11);

        // The link only appears when KeyDoc is greater than zero; otherwise just the spacer is
        // emitted and nothing fills the last column.
        if (FormController.EditModel.KeyDoc > 0)
        {
            AddLayoutItem(builder, 16, "", 1, _ => BuildExtraInfoLink);
        }
    }

    /// <summary>
    /// A plain anchor with a no-op href that acts as a button; its click toggles the imports flyout
    /// rendered by BuildRenderTree.
    /// </summary>
    private void BuildExtraInfoLink(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "dxbl-fl-cpt dxbl-text");
        builder.AddAttribute(2, "id", "extra-info");
        // The lambda discards the MouseEventArgs and only calls the controller, so the click
        // position is not used.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FormController.ShowHideImportsFlyoutAsync()));
        builder.AddAttribute(4, "title", "Default");
        builder.AddAttribute(5, "href", "javascript:void(0);");
        builder.AddContent(6, FormController.ShowTrad("Extra info."));
        builder.CloseElement();
    }

    /// <summary>
    /// Row widths: three combos at 4, then Bultos, Ports and Import ports at 2 + spacer 2 +
    /// Modalitat IVA 4, then address combo 6 + spacer 6, paired text boxes at 6, C. postal 2 +
    /// Població 5 + Província 5, País 6 + spacer 6, and Notes across all 12.
    /// </summary>
    private void BuildDadesAdicionalsTab(RenderTreeBuilder builder)
    {
        // Only combos passed withCodiEmpresa true receive CodiEmpresa from the session; Forma
        // pagament is passed false, so it gets no company code.
        AddLayoutItem(builder, 0, FormController.ShowTrad("Forma pagament"), 4, _ => b =>
            AddComboBox<AdsFormaPagoComboBox, string>(b, false, FormController.EditModel.CodiFormaPago, value => FormController.EditModel.CodiFormaPago = value, () => FormController.EditModel.CodiFormaPago),
            "required-caption");
        AddLayoutItem(builder, 1, FormController.ShowTrad("Representant"), 4, _ => b =>
            AddComboBox<AdsRepresentantComboBox, int>(b, true, FormController.EditModel.CodiRepresentant, value => FormController.EditModel.CodiRepresentant = value, () => FormController.EditModel.CodiRepresentant),
            "required-caption");
        AddLayoutItem(builder, 2, FormController.ShowTrad("Agència"), 4, _ => b =>
            AddComboBox<AdsCreditorComboBox, int>(b, true, FormController.EditModel.CodiCreditor, value => FormController.EditModel.CodiCreditor = value, () => FormController.EditModel.CodiCreditor),
            "required-caption");
        // The editor is capped at 999 but sets no minimum.
        AddLayoutItem(builder, 3, FormController.ShowTrad("Nº bultos"), 2, _ => b =>
        {
            b.OpenComponent<AdsSpinEdit<int>>(0);
            b.AddAttribute(1, "MaxValue", 999);
            b.AddAttribute(2, "ReadOnly", FormController.GetIsReadOnly());
            AddBinding(b, 3, "Value", FormController.EditModel.Bultos, value => FormController.EditModel.Bultos = value, () => FormController.EditModel.Bultos);
            b.CloseComponent();
        });
        AddLayoutItem(builder, 4, FormController.ShowTrad("Ports"), 2, _ => b =>
        {
            // The ports combo lists the PortTypeWrapper items from FormController.PortsEnum,
            // showing DisplayText and storing the Type value in EditModel.Ports.
            b.OpenComponent<AdsComboBox<PortTypeWrapper, PortsEnum>>(0);
            b.AddAttribute(1, "Data", FormController.PortsEnum);
            b.AddAttribute(2, "TextFieldName", "DisplayText");
            b.AddAttribute(3, "ValueFieldName", "Type");
            b.AddAttribute(4, "ReadOnly", FormController.GetIsReadOnly());
            AddBinding(b, 5, "Value", FormController.EditModel.Ports, value => FormController.EditModel.Ports = value, () => FormController.EditModel.Ports);
            b.CloseComponent();
        });
        // The ports amount is limited to 0 through 999.99, and its mask comes from the
        // controller's DecimalsImportMask.
        AddLayoutItem(builder, 5, FormController.ShowTrad("Import ports"), 2, _ => b =>
        {
            b.OpenComponent<AdsSpinEdit<decimal>>(0);
            b.AddAttribute(1, "MinValue", 0m);
            b.AddAttribute(2, "MaxValue", 999.99m);
            b.AddAttribute(3, "ReadOnly", FormController.GetIsReadOnly());
            b.AddAttribute(4, "Mask", FormController.DecimalsImportMask);
            AddBinding(b, 5, "Value", FormController.EditModel.ImportPorts, value => FormController.EditModel.ImportPorts = value, () => FormController.EditModel.ImportPorts);
            b.CloseComponent();
        });
        AddLayoutItem(builder, 6, null, 2);
        AddLayoutItem(builder, 7, FormController.ShowTrad("Modalitat IVA"), 4, _ => b =>
            AddComboBox<AdsModalitatIvaComboBox, int>(b, false, FormController.EditModel.CodiModalitatIva, value => FormController.EditModel.CodiModalitatIva = value, () => FormController.EditModel.CodiModalitatIva));
        // The address combo is the only one given codiClient; it passes the current
        // EditModel.CodiClient so the control can work with that client's addresses, and a
        // selection runs OnSelectedAdrecaEnvioEventHandlerAsync on the controller.
        AddLayoutItem(builder, 8, FormController.ShowTrad("Nº adreça"), 6, _ => b =>
            AddComboBox<AdsClientAdrecaComboBox, int>(b, true, FormController.EditModel.CodiAdreca, value => FormController.EditModel.CodiAdreca = value, () => FormController.EditModel.CodiAdreca,
                selectedItemChanged: EventCallback.Factory.Create<ClientAdrecaMinimalRes>(this, FormController.OnSelectedAdrecaEnvioEventHandlerAsync),
                codiClient: FormController.EditModel.CodiClient));
        AddLayoutItem(builder, 9, null, 6);
        AddLayoutItem(builder, 10, FormController.ShowTrad("Nom envio"), 6, _ => b =>
            AddTextBox(b, FormController.EditModel.NomEnvio, value => FormController.EditModel.NomEnvio = value, () => FormController.EditModel.NomEnvio));
        AddLayoutItem(builder, 11, FormController.ShowTrad("Nom envio extr."), 6, _ => b =>
            AddTextBox(b, FormController.EditModel.Nom2Envio, value => FormController.EditModel.Nom2Envio = value, () => FormController.EditModel.Nom2Envio));
        AddLayoutItem(builder, 12, FormController.ShowTrad("Adreça envio"), 6, _ => b =>
            AddTextBox(b, FormController.EditModel.DirEnvio, value => FormController.EditModel.DirEnvio = value, () => FormController.EditModel.DirEnvio));
        AddLayoutItem(builder, 13, FormController.ShowTrad("Adreça extr. envio"), 6, _ => b =>
            AddTextBox(b, FormController.EditModel.Dir2Envio, value => FormController.EditModel.Dir2Envio = value, () => FormController.EditModel.Dir2Envio));
        AddLayoutItem(builder, 14, FormController.ShowTrad("C. postal"), 2, _ => b =>
            AddTextBox(b, FormController.EditModel.CodiPostalEnvio, value => FormController.EditModel.CodiPostalEnvio = value, () => FormController.EditModel.CodiPostalEnvio));
        AddLayoutItem(builder, 15, FormController.ShowTrad("Població"), 5, _ => b =>
            AddTextBox(b, FormController.EditModel.PoblacioEnvio, value => FormController.EditModel.PoblacioEnvio = value, () => FormController.EditModel.PoblacioEnvio));
        AddLayoutItem(builder, 16, FormController.ShowTrad("Província"), 5, _ => b =>
            AddTextBox(b, FormController.EditModel.ProvinciaEnvio, value => FormController.EditModel.ProvinciaEnvio = value, () => FormController.EditModel.ProvinciaEnvio));
        AddLayoutItem(builder, 17, FormController.ShowTrad("País"), 6, _ => b =>
            AddComboBox<AdsPaisComboBox, string>(b, false, FormController.EditModel.CodiPaisEnvio, value => FormController.EditModel.CodiPaisEnvio = value, () => FormController.EditModel.CodiPaisEnvio));
        AddLayoutItem(builder, 18, null, 6);
        AddLayoutItem(builder, 19, FormController.ShowTrad("Notes"), 12, _ => b =>
        {
            b.OpenComponent<AdsMemo>(0);
            b.AddAttribute(1, "ResizeMode", MemoResizeMode.Disabled);
            b.AddAttribute(2, "Rows", 4);
            b.AddAttribute(3, "ReadOnly", FormController.GetIsReadOnly());
            AddBinding(b, 4, "Text", FormController.EditModel.Notes, value => FormController.EditModel.Notes = value, () => FormController.EditModel.Notes);
            b.CloseComponent();
        });
    }

    /// <summary>
    /// Adds the document action buttons next to save and cancel; nothing is rendered while the
    /// model is in the new state, so a record that has not been saved yet shows no generate or
    /// print actions.
    /// </summary>
    private void BuildExtraButtons(RenderTreeBuilder builder)
    {
        if (FormController.EditModel.GetIsNewState())
        {
            return;
        }

        builder.OpenComponent<AdsEditFormExtraButtons>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b =>
        {
            // The three generate buttons get their enabled state from the matching GetCanGenerar
            // method on the controller, evaluated on every render.
            AddExtraButton(b, 0, ButtonRenderStyle.Primary, "btn btn-sm dx-btn btn-primary-outline", "fa-solid fa-c fa-lg", "Gen. comanda",
                EventCallback.Factory.Create<MouseEventArgs>(this, FormController.GenerarComandaAsync), FormController.GetCanGenerarComanda());
            AddExtraButton(b, 1, ButtonRenderStyle.Primary, "btn btn-sm dx-btn btn-primary-outline", "fa-solid fa-a fa-lg", "Gen. albarà",
                EventCallback.Factory.Create<MouseEventArgs>(this, FormController.GenerarAlbaraAsync), FormController.GetCanGenerarAlbara());
            AddExtraButton(b, 2, ButtonRenderStyle.Primary, "btn btn-sm dx-btn btn-primary-outline", "fa-solid fa-f fa-lg", "Gen. factura",
                EventCallback.Factory.Create<MouseEventArgs>(this, FormController.GenerarFacturaAsync), FormController.GetCanGenerarFactura());
            // Print passes no enabled value, so no Enabled attribute is set and the button keeps
            // the component's default; the click only raises
            // ConfirmarMostrarReportOfertaPopupVisible and does not print by itself.
            AddExtraButton(b, 3, ButtonRenderStyle.Info, "btn btn-sm dx-btn btn-info", "fa-solid fa-print fa-lg", "Imprimir",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => FormController.ConfirmarMostrarReportOfertaPopupVisible = true));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one icon-only DxButton: Text is empty and the translated title is the only label,
    /// passed as the title attribute.
    /// </summary>
    private void AddExtraButton(RenderTreeBuilder builder, int sequence, ButtonRenderStyle renderStyle, string cssClass, string iconCssClass, string title, EventCallback<MouseEventArgs> click, bool? enabled = null)
    {
        // The region gives each button its own sequence space, so the fixed inner numbers 0 to 7
        // do not clash across several calls in the same fragment.
        builder.OpenRegion(sequence);
        builder.OpenComponent<DxButton>(0);
        builder.AddAttribute(1, "RenderStyle", renderStyle);
        builder.AddAttribute(2, "CssClass", cssClass);
        builder.AddAttribute(3, "IconCssClass", iconCssClass);
        builder.AddAttribute(4, "Text", "");
        builder.AddAttribute(5, "title", FormController.ShowTrad(title));
        builder.AddAttribute(6, "Click", click);
        // Enabled is set only when a value is passed; a null value leaves the button's own default
        // in place rather than forcing true or false.
        if (enabled.HasValue)
        {
            builder.AddAttribute(7, "Enabled", enabled.Value);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Body of the invoice popup: a required date editor bound to FormController.DataFacturacio,
    /// which is not part of EditModel, so the EditForm's validator does not check it.
    /// </summary>
    private void BuildFacturarContent(RenderTreeBuilder builder)
    {
        AddLayoutItem(builder, 0, FormController.ShowTrad("Sel. data de facturació"), 12, _ => b =>
        {
            b.OpenComponent<AdsDateEdit<DateTime>>(0);
            b.AddAttribute(1, "DisplayFormat", "dd/MM/yyyy");
            AddBinding(b, 2, "Date", FormController.DataFacturacio, value => FormController.DataFacturacio = value, () => FormController.DataFacturacio);
            b.CloseComponent();
        }, "required-caption");
    }

    /// <summary>
    /// Body of the print popup: a radio group over OpcionsImpresio whose choice is stored in
    /// OpcioImpresioSel, the same value BuildReportViewer later passes to the viewer.
    /// </summary>
    private void BuildTipusImpresioContent(RenderTreeBuilder builder)
    {
        AddLayoutItem(builder, 0, FormController.ShowTrad("Selecciona tipus d'impresió"), 12, _ => b =>
        {
            b.OpenComponent<DxRadioGroup<TipusImpresioEnum, TipusImpresioEnum>>(0);
            b.AddAttribute(1, "Items", FormController.OpcionsImpresio);
            AddBinding(b, 2, "Value", FormController.OpcioImpresioSel, value => FormController.OpcioImpresioSel = value, () => FormController.OpcioImpresioSel);
            b.CloseComponent();
        });
    }

    /// <summary>
    /// The viewer gets a delegate to GetReportAsync and the chosen print option, so the report is
    /// produced by that delegate and not at render time.
    /// </summary>
    private void BuildReportViewer(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DocumentReportViewer>(0);
        builder.AddAttribute(1, "OnGetReportAsync", (Func<Task<XtraReport>>)GetReportAsync);
        builder.AddAttribute(2, "OpcioImpresio", FormController.OpcioImpresioSel);
        builder.CloseComponent();
    }

    /// <summary>
    /// Places a cell of colSpanMd columns; with content null it renders an empty spacer, and
    /// captionCssClass is used to mark required fields with "required-caption".
    /// </summary>
    private static void AddLayoutItem(RenderTreeBuilder builder, int sequence, string caption, int colSpanMd, RenderFragment<object> content = null, string captionCssClass = null)
    {
        // Wrapping in a region scopes the inner sequences 0 to 4, so callers only need distinct
        // outer sequence numbers and the conditional cell at 16 can come and go without disturbing
        // the diff of its siblings.
        builder.OpenRegion(sequence);
        builder.OpenComponent<AdsFormLayoutItem>(0);
        // Only a null caption skips the attribute; an empty string still sets an empty Caption.
        if (caption != null)
        {
            builder.AddAttribute(1, "Caption", caption);
        }
        builder.AddAttribute(2, "ColSpanMd", colSpanMd);
        if (captionCssClass != null)
        {
            builder.AddAttribute(3, "CaptionCssClass", captionCssClass);
        }
        // Without this check a null ChildContent would be passed to the item; skipping it leaves
        // the parameter unset.
        if (content != null)
        {
            builder.AddAttribute(4, "ChildContent", content);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Adds a read-only-aware text box; sequences 0 to 2 are used here, so the binding takes 3 to
    /// 5.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, string text, Action<string> setter, Expression<Func<string>> expression, bool? enabled = null)
    {
        builder.OpenComponent<AdsTextBox>(0);
        if (enabled.HasValue)
        {
            builder.AddAttribute(1, "Enabled", enabled.Value);
        }
        builder.AddAttribute(2, "ReadOnly", FormController.GetIsReadOnly());
        AddBinding(builder, 3, "Text", text, setter, expression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared decimal editor for the rate and percentage fields; displayFormat only changes how the
    /// value is shown, and the stored value stays as it is.
    /// </summary>
    private void AddDecimalSpinEdit(RenderTreeBuilder builder, string displayFormat, decimal value, Action<decimal> setter, Expression<Func<decimal>> expression)
    {
        builder.OpenComponent<AdsSpinEdit<decimal>>(0);
        builder.AddAttribute(1, "DisplayFormat", displayFormat);
        builder.AddAttribute(2, "ReadOnly", FormController.GetIsReadOnly());
        AddBinding(builder, 3, "Value", value, setter, expression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Generic combo builder: TComboBox is any component that takes the Value, ReadOnly and
    /// optional CodiEmpresa, CodiClient and SelectedItemChangedAsync parameters used below.
    /// selectedItemChanged is typed object so each caller can pass its own EventCallback of the
    /// combo's item type.
    /// </summary>
    private void AddComboBox<TComboBox, TValue>(RenderTreeBuilder builder, bool withCodiEmpresa, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression, object selectedItemChanged = null, int? codiClient = null)
        where TComboBox : IComponent
    {
        builder.OpenComponent<TComboBox>(0);
        if (withCodiEmpresa)
        {
            // Reads CodiEmpresa from SessioDto on every render, so the combo always uses the
            // company of the current session.
            builder.AddAttribute(1, "CodiEmpresa", FormController.SessioDto.CodiEmpresa);
        }
        if (codiClient.HasValue)
        {
            builder.AddAttribute(2, "CodiClient", codiClient.Value);
        }
        // The callback is passed under the name SelectedItemChangedAsync, and its type must match
        // the one the combo declares for that parameter.
        if (selectedItemChanged != null)
        {
            builder.AddAttribute(3, "SelectedItemChangedAsync", selectedItemChanged);
        }
        builder.AddAttribute(4, "ReadOnly", FormController.GetIsReadOnly());
        AddBinding(builder, 5, "Value", value, setter, expression);
        builder.CloseComponent();
    }

    private void AddBinding<T>(RenderTreeBuilder builder, int sequence, string name, T value, Action<T> setter, Expression<Func<T>> expression)
    {
        // The value is captured at render time; the editor only shows later model changes after
        // the next render.
        builder.AddAttribute(sequence, name, value);
        // The Changed callback runs the setter that writes back into the model, with this
        // component as the receiver of the event.
        builder.AddAttribute(sequence + 1, name + "Changed", EventCallback.Factory.Create<T>(this, setter));
        // The Expression attribute identifies the bound model field, so the EditContext can match
        // the editor to its field and show that field's validation state.
        builder.AddAttribute(sequence + 2, name + "Expression", expression);
    }
}
