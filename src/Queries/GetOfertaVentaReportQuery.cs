/*
 * Builds a DevExpress XtraReport from one data item per requested KeyDoc, in request order. Each
 * item holds the quote's header amounts in its currency, the client's fiscal name and the lines
 * sorted by Linia. All reads share one no-tracking context opened for the call. The report's name
 * and display name are derived from the document type, the keys and the quote codes.
 */
using DevExpress.XtraReports.UI;
using Dotnetsvcs.DbCtx.Abstractions;
using MediatR;
using Microsoft.EntityFrameworkCore;
using MyApp.Common.Enums;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Projections;

namespace MyApp.OfertesVentaFormStd.Plugin.Queries;

/// <summary>The report of this document type for the quotes with these KeyDocs (one quote: its header and lines).</summary>
public record GetOfertaVentaReportQuery(TipusDocumentEnum TipusDocument, IList<int> KeyDocs) : IRequest<XtraReport>;

internal class GetOfertaVentaReportQueryHandler(IDbCtxWrapperFactory dbCtxWrapperFactory) : IRequestHandler<GetOfertaVentaReportQuery, XtraReport>
{
    public async Task<XtraReport> Handle(GetOfertaVentaReportQuery request, CancellationToken cancellationToken)
    {
        using var ctx = dbCtxWrapperFactory.CreateCtx();
        var dades = new List<OfertaVentaReportDto>();
        foreach (var keyDoc in request.KeyDocs)
        {
            // FirstAsync throws when a KeyDoc matches no quote, so one bad key fails the whole
            // report; a missing client only leaves NomClient empty.
            var o = await ctx.SetAsNoTracking<OfertaVenta>().FirstAsync(w => w.KeyDoc == keyDoc, cancellationToken);
            var client = await ctx.SetAsNoTracking<Client>()
                .FirstOrDefaultAsync(w => w.CodiEmpresa == o.CodiEmpresa && w.CodiClient == o.CodiClient, cancellationToken);
            var linies = await ctx.SetAsNoTracking<OfertaVentaArticle>().Where(w => w.KeyDoc == keyDoc).ToListAsync(cancellationToken);
            dades.Add(new OfertaVentaReportDto
            {
                Oferta = $"{o.CodiSerie}/{o.CodiExercici}/{o.CodiOferta:D7}",
                Data = o.Data,
                CodiClient = o.CodiClient,
                NomClient = client?.NomFiscal ?? string.Empty,
                CodiMoneda = o.CodiMoneda,
                ImportBrut = o.ImportBrutAmbDivisa,
                SumaBases = o.SumaBasesAmbDivisa,
                SumaIva = o.SumaIvaAmbDivisa,
                ImportTotal = o.TotalAmbDivisa,
                Linies = linies.OrderBy(l => l.Linia)
                    .Select(l => new OfertaVentaReportLiniaDto(l.Linia, l.CodiArticle, l.Descripcio, l.Quantitat2, l.PreuDivisa, l.ImportDivisa)).ToList(),
            });
        }
        return new XtraReport
        {
            Name = $"{request.TipusDocument}_{string.Join("_", request.KeyDocs)}",
            DisplayName = string.Join(", ", dades.Select(d => $"Oferta {d.Oferta}")),
            // One quote shows as header and lines; several as the list of their reports.
            DataSource = dades.Count == 1 ? dades[0] : dades,
        };
    }
}
