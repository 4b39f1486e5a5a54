/*
 * A derived handler sets MainHandleDelegate and MethodInvoker in its constructor and calls
 * ExecuteHandlerAsync from its MediatR Handle. Inside that call, the handler sets DbIResult from
 * each database call. It ends through SuccedResponseAsync or FailedResponseAsync, which build the
 * typed response and wrap it in a Result.
 */
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore;
using MyApp.Application.Infrastructure.Interfaces.Commands;
using MyApp.Common.Exceptions;
using MyApp.Common.Wrapper;

namespace MyApp.OfertesVentaFormStd.Plugin.Infrastructure;

/// <summary>
/// Base of the handlers that store something: runs MainHandleDelegate inside a context and a
/// transaction, commits on success and rolls back otherwise, and builds the response with the
/// message that GetTranslation gives for the database result.
/// </summary>
internal abstract class AddCmdHandlerBase<TEntity, TCmd, TResp>
    where TEntity : class
    where TResp : IAltaRes
{
    protected IDbCtxWrapperFactory DbCtxWrapperFactory { get; }

    /// <summary>
    /// Receives the command, the open context and transaction, and the cancellation token, and
    /// returns the Result that decides between commit and rollback.
    /// </summary>
    protected Func<TCmd, IDbCtxWrapper, ITxWrapper, CancellationToken, Task<Result<TResp>>> MainHandleDelegate { get; set; } = default!;

    /// <summary>The handler's name, for the log.</summary>
    protected string MethodInvoker { get; set; } = string.Empty;

    /// <summary>The database result: positive on success, else 0 or a negated Firebird error code.</summary>
    protected int DbIResult { get; set; }

    protected AddCmdHandlerBase(IDbCtxWrapperFactory dbCtxWrapperFactory)
    {
        DbCtxWrapperFactory = dbCtxWrapperFactory;
    }

    public abstract TResp CreateSuccedResponse(string message);

    public abstract TResp CreateFailedResponse(string message);

    public abstract string GetTranslation(int dbResult);

    public abstract void LogError(Exception ex, string message);

    /// <summary>
    /// Only values above zero count as success, so both 0 and negative error codes fail.
    /// </summary>
    protected static bool IsDbSuccess(int dbResult) => dbResult > 0;

    protected Task<Result<TResp>> SuccedResponseAsync()
    {
        // Uses the DbIResult the handler left behind, so the handler must set it before calling
        // this.
        var message = GetTranslation(DbIResult);
        return Result<TResp>.SuccessAsync(CreateSuccedResponse(message), message);
    }

    protected Task<Result<TResp>> FailedResponseAsync(int dbResult)
    {
        // DbIResult is stored first so that CreateFailedResponse implementations that read it
        // report this code.
        DbIResult = dbResult;
        var message = GetTranslation(dbResult);
        return Result<TResp>.FailAsync(CreateFailedResponse(message), message);
    }

    protected async Task<Result<TResp>> ExecuteHandlerAsync(TCmd command,
                                                            IsolationLevel isolationLevel,
                                                            Func<TCmd, IDbCtxWrapper, ITxWrapper, CancellationToken, Task<Result<TResp>>> handleDelegate,
                                                            CancellationToken cancellationToken)
    {
        // The using declarations dispose the transaction before the context, in reverse order of
        // declaration.
        using var ctx = DbCtxWrapperFactory.CreateCtx();
        using var tx = await ctx.BeginTransaccioAsync(isolationLevel);
        try
        {
            var result = await handleDelegate(command, ctx, tx, cancellationToken);
            // A handler that returns a failed Result has all of its earlier writes rolled back,
            // not just its last one.
            if (result.Succeeded) await tx.CommitAsync();
            else await tx.RollbackAsync();
            return result;
        }
        catch (Exception ex)
        {
            await tx.RollbackAsync();
            LogError(ex, $"{MethodInvoker}: {ex.Message}");
            // The failure code comes from the exception: a DbUpdateException goes through
            // HandleDbExceptions, an FbException gives its negated ErrorCode, an
            // FBDeadlockException gives a fixed negative code, and anything else gives 0.
            return await FailedResponseAsync(ex switch
            {
                DbUpdateException dbEx => HandleDbExceptions.HandleDbUpdateException(dbEx),
                FbException fbEx => -fbEx.ErrorCode,
                FBDeadlockException => -335544336,
                _ => 0,
            });
        }
    }
}
