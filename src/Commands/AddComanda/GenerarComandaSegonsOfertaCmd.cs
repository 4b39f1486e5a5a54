/*
 * Asks the injected service to generate a comanda from the offer document identified by KeyDoc, as
 * a MediatR command and handler pair. Handle runs the work through ExecuteHandlerAsync at
 * ReadCommitted isolation, passing the MainHandleDelegate that the constructor points at
 * MainHandleAsync. MainHandleAsync forwards the key and work date to the service and stores its
 * integer result in DbIResult. That shared field then picks the response: success with code 1, or
 * failure whose code is DbIResult itself.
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


namespace MyApp.OfertesVentaFormStd.Plugin.Commands.AddComanda;

/// <summary>
/// KeyDoc and DataTreball go to the generation service unchanged.
/// </summary>
public record GenerarComandaSegonsOfertaCmd(int KeyDoc, DateTime DataTreball) : IFeatureReq, IRequest<Result<GenerarComandaSegonsOfertaCmdResponse>>;




internal class GenerarComandaSegonsOfertaCmdHandler
: AddCmdHandlerBase<OfertaVenta, GenerarComandaSegonsOfertaCmd, GenerarComandaSegonsOfertaCmdResponse>,
  IRequestHandler<GenerarComandaSegonsOfertaCmd, Result<GenerarComandaSegonsOfertaCmdResponse>>
{
    private readonly ILogger<GenerarComandaSegonsOfertaCmdHandler> _logger;
    private readonly IStringLocalizer<AppTranslation> _myTrad;
    private readonly IGenerarComandaSegonsOfertaVentaSvc _generarComandaSegonsOfertaVentaSvc;
    private Guid _comandaId = Guid.Empty;



    public GenerarComandaSegonsOfertaCmdHandler(IDbCtxWrapperFactory dbCtxWrapperFactory,
                                                IStringLocalizer<AppTranslation> trad,
                                                ILogger<GenerarComandaSegonsOfertaCmdHandler> logger,
                                                IGenerarComandaSegonsOfertaVentaSvc generarComandaSegonsOfertaVentaSvc)
        : base(dbCtxWrapperFactory)
    {
        _logger = logger;
        _myTrad = trad;
        _generarComandaSegonsOfertaVentaSvc = generarComandaSegonsOfertaVentaSvc;
        // Handle passes this delegate to ExecuteHandlerAsync, so it must be set here before any
        // request is handled.
        MainHandleDelegate = MainHandleAsync;
        MethodInvoker = nameof(GenerarComandaSegonsOfertaCmdHandler);
    }



    public async Task<Result<GenerarComandaSegonsOfertaCmdResponse>> Handle(GenerarComandaSegonsOfertaCmd command, CancellationToken cancellationToken)
    {
        // ReadCommitted is the isolation level handed to the base executor for the transaction
        // wrapping MainHandleAsync.
        return await ExecuteHandlerAsync(command,
                                         IsolationLevel.ReadCommitted,  
                                         MainHandleDelegate,
                                         cancellationToken);
    }



    public async Task<Result<GenerarComandaSegonsOfertaCmdResponse>> MainHandleAsync(GenerarComandaSegonsOfertaCmd command,
                                                                                     IDbCtxWrapper ctx,
                                                                                     ITxWrapper tx,
                                                                                     CancellationToken cancellationToken)
    {
        // The service's integer result is kept in DbIResult so that CreateFailedResponse can later
        // report it as the ResultCode.
        DbIResult = await _generarComandaSegonsOfertaVentaSvc.DoAsync(command.KeyDoc,
                                                                      command.DataTreball,
                                                                      cancellationToken);

        // Only the base class's IsDbSuccess check on DbIResult decides success; every other value
        // takes the failure path.
        if (IsDbSuccess(DbIResult))
        {
            return await SuccedResponseAsync();
        }
        return await FailedResponseAsync(DbIResult);
    }



    /// <summary>
    /// Success always reports ResultCode 1, whatever value DbIResult held.
    /// </summary>
    public override GenerarComandaSegonsOfertaCmdResponse CreateSuccedResponse(string message) => new()
    {
        ResultCode = 1,
        ResultMessage = message,
        Id = _comandaId
    };



    /// <summary>
    /// The failure code is DbIResult itself, so the caller sees the service's own result value; the
    /// Id is always Guid.Empty.
    /// </summary>
    public override GenerarComandaSegonsOfertaCmdResponse CreateFailedResponse(string message) => new()
    {
        ResultCode = DbIResult,
        ResultMessage = message,
        Id = Guid.Empty
    };



    /// <summary>
    /// The result code is first mapped to a message key by DbResultsMap, and that key is then
    /// looked up in the localizer.
    /// </summary>
    public override string GetTranslation(int dbResult) => _myTrad[DbResultsMap.GetDbMessageMap(dbResult)];



    public override void LogError(Exception ex, string message) => _logger.LogError(ex, message);
}
