using MyApp.Common.Enums;

namespace MyApp.OfertesVentaFormStd.Plugin.Controllers;

public partial class OfertaVentaFormController
{
    /// <summary>"Si" on the unsaved-changes popup: the changes are dropped and the form leaves for the start page.</summary>
    public async Task OnAcceptMessagePopupClickAsync()
    {
        await _formStateContext.RejectMessagePopupActionAsync();
        _navigationManager.NavigateTo("/");
    }

    /// <summary>The document type the print popup's "Si" chose for the report.</summary>
    public TipusDocumentEnum GetTipusDocumentReport() => _tipusDocument;

    /// <summary>The KeyDocs of the documents the report prints.</summary>
    public IList<int> GetKeyDocsReport() => _keyDocsReport;
}
