/*
 * Turns a sales quote into a delivery note through MediatR. Handle runs MainHandleAsync inside the
 * ReadCommitted transaction that AddCmdHandlerBase provides. MainHandleAsync passes the quote's
 * KeyDoc and the work date to IGenerarAlbaraSegonsOfertaVentaSvc.DoAsync and keeps the integer
 * code it returns in DbIResult. That code alone picks the outcome: IsDbSuccess leads to the
 * success response, otherwise the failure response carries the code as ResultCode. GetTranslation
 * turns such a code into localized text through DbResultsMap and the AppTranslation localizer.
 */
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MyApp.Application.App.Translations;
using MyApp.Application.Infrastructure.DbMessages;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Wrapper;
using MyApp.Domain.Entities;
using MyApp.OfertesVentaFormStd.Plugin.Infrastructure;
using MyApp.OfertesVentaFormStd.Plugin.Services;
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddAlbara;

/// <summary>
/// KeyDoc identifies the quote; DataTreball is the work date handed to the delivery note service.
/// </summary>
public record GenerarAlbaraSegonsOfertaCmd(int KeyDoc, DateTime DataTreball) : IFeatureReq, IRequest<Result<GenerarAlbaraSegonsOfertaCmdResponse>>;




/// <summary>
/// Turns a quote into a delivery note inside a ReadCommitted transaction; all work is delegated to the
/// service.
/// </summary>
internal class GenerarAlbaraSegonsOfertaCmdHandler
: AddCmdHandlerBase<OfertaVenta, GenerarAlbaraSegonsOfertaCmd, GenerarAlbaraSegonsOfertaCmdResponse>,
  IRequestHandler<GenerarAlbaraSegonsOfertaCmd, Result<GenerarAlbaraSegonsOfertaCmdResponse>>
{
    private readonly ILogger<GenerarAlbaraSegonsOfertaCmdHandler> _logger;
    private readonly IStringLocalizer<AppTranslation> _myTrad;
    private readonly IGenerarAlbaraSegonsOfertaVentaSvc _generarAlbaraSegonsOfertaVentaSvc;
    private Guid _albaraId = Guid.Empty;



    public GenerarAlbaraSegonsOfertaCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory,
                                                IStringLocalizer<AppTranslation> trad,
                                                ILogger<GenerarAlbaraSegonsOfertaCmdHandler> logger,
                                                IGenerarAlbaraSegonsOfertaVentaSvc generarAlbaraSegonsOfertaVentaSvc)
        : base(dbCtxWrapperFactory)
    {
        _logger = logger;
        _myTrad = trad;
        _generarAlbaraSegonsOfertaVentaSvc = generarAlbaraSegonsOfertaVentaSvc;
        // The delegate is stored once here, and Handle then passes it to ExecuteHandlerAsync on
        // every request. MethodInvoker names this handler.
        MainHandleDelegate = MainHandleAsync;
        MethodInvoker = nameof(GenerarAlbaraSegonsOfertaCmdHandler);
    }



    public async Task<Result<GenerarAlbaraSegonsOfertaCmdResponse>> Handle(GenerarAlbaraSegonsOfertaCmd command, CancellationToken cancellationToken)
    {
        return await ExecuteHandlerAsync(command,
                                         IsolationLevel.ReadCommitted,  
                                         MainHandleDelegate,
                                         cancellationToken);
    }



    public async Task<Result<GenerarAlbaraSegonsOfertaCmdResponse>> MainHandleAsync(GenerarAlbaraSegonsOfertaCmd command,
                                                                                     IDbCtxWrapper ctx,
                                                                                     ITxWrapper tx,
                                                                                     CancellationToken cancellationToken)
    {
        // The service receives only the key, the date and the cancellation token. Its integer
        // result is kept in DbIResult so that CreateFailedResponse can report it later.
        DbIResult = await _generarAlbaraSegonsOfertaVentaSvc.DoAsync(command.KeyDoc,
                                                                      command.DataTreball,
                                                                      cancellationToken);

        // The same DbIResult that IsDbSuccess checks is passed on to FailedResponseAsync when the
        // check fails.
        if (IsDbSuccess(DbIResult))
        {
            return await SuccedResponseAsync();
        }
        return await FailedResponseAsync(DbIResult);
    }



    /// <summary>
    /// ResultCode 1 marks success; _albaraId is never assigned here, so Id stays Guid.Empty.
    /// </summary>
    public override GenerarAlbaraSegonsOfertaCmdResponse CreateSuccedResponse(string message) => new()
    {
        ResultCode = 1,
        ResultMessage = message,
        Id = _albaraId
    };



    /// <summary>
    /// On failure, ResultCode is the service's code and Id is explicitly Guid.Empty.
    /// </summary>
    public override GenerarAlbaraSegonsOfertaCmdResponse CreateFailedResponse(string message) => new()
    {
        ResultCode = DbIResult,
        ResultMessage = message,
        Id = Guid.Empty
    };



    /// <summary>
    /// Two steps: DbResultsMap turns the numeric code into a message key, and _myTrad looks up that
    /// key's localized text.
    /// </summary>
    public override string GetTranslation(int dbResult) => _myTrad[DbResultsMap.GetDbMessageMap(dbResult)];



    public override void LogError(Exception ex, string message) => _logger.LogError(ex, message);
}
