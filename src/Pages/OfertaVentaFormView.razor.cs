/*
 * Chooses the form mode for one offer when the component initializes, then builds the tabular
 * filter from the SelectedExercici and SelectedSerie held in the shared page status. An empty Id
 * means Create. Otherwise the clone query parameter picks Clone or Update, and Update is used when
 * that parameter is absent.
 */
namespace MyApp.OfertesVentaFormStd.Plugin.Pages;

using Microsoft.AspNetCore.Components;
using MyApp.Common.Enums;
using MyApp.OfertesVentaSharedStd.Projections;
using MyApp.OfertesVentaSharedStd.Status;

public class OfertaVentaFormViewBase : ComponentBase
{
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] public IOfertaVentaGridPageStatus PageStatus { get; set; } = default!;

    [Parameter] public Guid Id { get; set; }

    public OfertaVentaPkeysDto PkeysDto { get; set; } = default!;
    public OfertaVentaTabularFilterDto FilterDto { get; set; } = default!;
    public FormAction PopupFormAction { get; set; }
    public bool Skeleton = false;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (Guid.Empty == Id)
        {
            PopupFormAction = FormAction.Create;
        }
        else
        {
            var uri = NavigationManager.ToAbsoluteUri(NavigationManager.Uri);
            if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query).TryGetValue("clone", out var cloneparam))
            {
                // Convert.ToBoolean reads the value, so "true" or "false" in any letter case
                // selects Clone or Update. An empty value, or any other text, throws
                // FormatException.
                PopupFormAction = Convert.ToBoolean((string?)cloneparam) ? FormAction.Clone : FormAction.Update;
            }
            else
            {
                PopupFormAction = FormAction.Update;
            }
        }
        // This runs on every branch after the mode is chosen, so the filter always takes the page
        // status as it stands at initialization.
        FilterDto = new OfertaVentaTabularFilterDto(PageStatus.SelectedExercici, PageStatus.SelectedSerie);
    }
}
