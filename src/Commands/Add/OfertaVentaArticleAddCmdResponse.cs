/*
 * Record returned after adding an offer article, carrying the new row's key DTO plus a result code
 * and message.
 */
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.OfertesVentaFormStd.Plugin.Projections;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.Add;

public record OfertaVentaArticleAddCmdResponse : IAltaRes
{
    public OfertaVentaArticlePkeysDto OfertaVentaArticlePkeysDto { get; init; } = default!;

    public int ResultCode { get; set; }
    public string ResultMessage { get; init; } = string.Empty;
}
