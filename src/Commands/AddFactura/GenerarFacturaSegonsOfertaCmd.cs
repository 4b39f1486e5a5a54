/*
 * Invoices the albarà linked to a sales offer, as a MediatR command and handler pair. Handle runs
 * MainHandleAsync inside ExecuteHandlerAsync at ReadCommitted isolation, using the delegate that
 * the constructor assigns. MainHandleAsync reads the first Relacio row whose OKeyDoc matches the
 * offer key. It loads the AlbaraVenta whose key is that row's DKeyDoc, then passes the albarà's
 * company, channel, fiscal-year, client, series and frequency fields to the invoicing service. The
 * service's integer result, kept in DbIResult, decides between a response with code 1 and one
 * carrying that result as its code.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Features.FacturaVentaFeatures.Services;
using MyApp.Application.Infrastructure.DbMessages;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddFactura;

/// <summary>
/// KeyDoc selects the offer whose linked albarà is invoiced; DataFactura is passed on as the
/// invoice date.
/// </summary>
public record GenerarFacturaSegonsOfertaCmd(int KeyDoc, DateTime DataFactura) : IFeatureReq, IRequest<Result<GenerarFacturaSegonsOfertaCmdResponse>>;




internal class GenerarFacturaSegonsOfertaCmdHandler
: AddCmdHandlerBase<OfertaVenta, GenerarFacturaSegonsOfertaCmd, GenerarFacturaSegonsOfertaCmdResponse>,
  IRequestHandler<GenerarFacturaSegonsOfertaCmd, Result<GenerarFacturaSegonsOfertaCmdResponse>>
{
    private readonly ILogger<GenerarFacturaSegonsOfertaCmdHandler> _logger;
    private readonly IStringLocalizer<AppTranslation> _myTrad;
    private readonly IFacturarAlbaransVentaSvc _facturarAlbaransVentaSvc;
    private Guid _facturaId = Guid.Empty;



    public GenerarFacturaSegonsOfertaCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory,
                                                IStringLocalizer<AppTranslation> trad,
                                                ILogger<GenerarFacturaSegonsOfertaCmdHandler> logger,
                                                IFacturarAlbaransVentaSvc facturarAlbaransVentaSvc)
        : base(dbCtxWrapperFactory)
    {
        _logger = logger;
        _myTrad = trad;
        _facturarAlbaransVentaSvc = facturarAlbaransVentaSvc;
        // ExecuteHandlerAsync receives MainHandleDelegate from Handle, so it must be assigned
        // here.
        MainHandleDelegate = MainHandleAsync;
        MethodInvoker = nameof(GenerarFacturaSegonsOfertaCmdHandler);
    }



    public async Task<Result<GenerarFacturaSegonsOfertaCmdResponse>> Handle(GenerarFacturaSegonsOfertaCmd command, CancellationToken cancellationToken)
    {
        return await ExecuteHandlerAsync(command,
                                         IsolationLevel.ReadCommitted,  
                                         MainHandleDelegate,
                                         cancellationToken);
    }



    public async Task<Result<GenerarFacturaSegonsOfertaCmdResponse>> MainHandleAsync(GenerarFacturaSegonsOfertaCmd command,
                                                                                     IDbCtxWrapper ctx,
                                                                                     ITxWrapper tx,
                                                                                     CancellationToken cancellationToken)
    {
        // Read without change tracking, since only DKeyDoc is needed; with several matching rows
        // only the first returned is used.
        var relacioOfertaAlbara = await ctx.SetAsNoTracking<Relacio>()
                                     .Where(w => w.OKeyDoc == command.KeyDoc)
                                     .FirstOrDefaultAsync();


        // No lookup happens when no relation row exists; FindAsync resolves DKeyDoc by the
        // AlbaraVenta primary key.
        var albaraVenta = relacioOfertaAlbara is null
                              ? null
                              : await ctx.FindAsync<AlbaraVenta>(relacioOfertaAlbara.DKeyDoc);

        // When no albarà was found, the service is never called and control goes straight to the
        // failure response.
        if (albaraVenta != null)
        {
            // A single-element list holds the one albarà key, because the invoicing service takes
            // a collection of keys.
            IList<int> keyDocs = [albaraVenta.KeyDoc];

            // CodiClient is passed twice, filling two consecutive client parameters with the same
            // value. DateTime.Now is passed ahead of the requested DataFactura.
            DbIResult = await _facturarAlbaransVentaSvc.DoAsync(albaraVenta.CodiEmpresa,
                                                                albaraVenta.CodiCanal,
                                                                albaraVenta.CodiExercici,
                                                                albaraVenta.CodiClient,
                                                                albaraVenta.CodiClient,
                                                                albaraVenta.CodiSerie,
                                                                albaraVenta.Frequencia,
                                                                DateTime.Now,
                                                                command.DataFactura,
                                                                keyDocs,
                                                                cancellationToken);

            // Only a result that passes IsDbSuccess returns success; any other value falls through
            // to the failure response below.
            if (IsDbSuccess(DbIResult))
            {
                return await SuccedResponseAsync();
            }
        }
        // Reached both when the service reports failure and when no linked albarà exists; the
        // failure ResultCode is whatever DbIResult holds.
        return await FailedResponseAsync(DbIResult);
    }



    /// <summary>
    /// Success always reports ResultCode 1, independent of the service's result value.
    /// </summary>
    public override GenerarFacturaSegonsOfertaCmdResponse CreateSuccedResponse(string message) => new()
    {
        ResultCode = 1,
        ResultMessage = message,
        Id = _facturaId
    };



    /// <summary>
    /// Failure reports DbIResult as its code, and the Id is always Guid.Empty.
    /// </summary>
    public override GenerarFacturaSegonsOfertaCmdResponse CreateFailedResponse(string message) => new()
    {
        ResultCode = DbIResult,
        ResultMessage = message,
        Id = Guid.Empty
    };



    /// <summary>
    /// The result code is turned into a message key by DbResultsMap, and that key is then looked up
    /// in the localizer.
    /// </summary>
    public override string GetTranslation(int dbResult) => _myTrad[DbResultsMap.GetDbMessageMap(dbResult)];



    public override void LogError(Exception ex, string message) => _logger.LogError(ex, message);
}
