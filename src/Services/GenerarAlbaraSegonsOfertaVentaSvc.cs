/*
 * Runs one Firebird stored procedure for a document key and work date inside a read-committed
 * transaction and turns the outcome into an integer. On success DoAsync commits and returns a
 * positive count. On a database error it rolls back and returns an error code instead, except for
 * one code, which is thrown as FBDeadlockException.
 */
using Dotnetsvcs.DbCtx.Abstractions;
using FirebirdSql.Data.FirebirdClient;

using System.Data;

using Microsoft.EntityFrameworkCore;

using MyApp.Common.Exceptions;




namespace MyApp.OfertesVentaFormStd.Plugin.Services;

public class GenerarAlbaraSegonsOfertaVentaSvc : IGenerarAlbaraSegonsOfertaVentaSvc
{
  protected virtual IDbCtxWrapperFactory DbCtxWrapperFactory { get; }

  public GenerarAlbaraSegonsOfertaVentaSvc(IDbCtxWrapperFactory dbCtxWrapperFactory) 
  {
    DbCtxWrapperFactory = dbCtxWrapperFactory;
  }

  public async Task<int> DoAsync(int keyDoc, DateTime dataTreball, CancellationToken cancellationToken)
  {
    using var ctx = DbCtxWrapperFactory.CreateCtx();
    using (var tx = await ctx.BeginTransaccioAsync(IsolationLevel.ReadCommitted))
    {
      int result = 1;
      try
      {

        FbParameter outKeyDocParam = new FbParameter
        {
          ParameterName = "OUTKEYDOC", FbDbType = FbDbType.Integer, Direction = System.Data.ParameterDirection.Output
        };
        FbParameter outRigParam = new FbParameter
        {
          ParameterName = "RIG", FbDbType = FbDbType.Integer, Direction = System.Data.ParameterDirection.Output
        };
        // The two output parameters are passed in but never read, so only the affected-row count
        // is returned. The output key has a name of its own: FirebirdClient refuses two
        // parameters named KEYDOC, and fills outputs by position.
        result = await ctx.ExecuteSqlRawAsync("EXECUTE PROCEDURE TRS_OFEVEN_ALBVEN(@KEYDOC, @DATATREBALL)",
                new FbParameter { ParameterName = "KEYDOC", FbDbType = FbDbType.Integer, Direction = System.Data.ParameterDirection.Input, Value = keyDoc },
                new FbParameter{ ParameterName = "DATATREBALL", FbDbType = FbDbType.Date, Direction = System.Data.ParameterDirection.Input, Value = dataTreball },
                outKeyDocParam, outRigParam);
                
                
        // ExecuteSqlRawAsync can report -1 when no row count is available; squaring it gives 1, so
        // success always returns a positive value.
        if (result == -1) result *= result;
        await tx.CommitAsync();
        return result;
      }
      catch (DbUpdateException ex1)
      {
        await tx.RollbackAsync();
        // The code is taken from the exception after rollback, so a rethrown deadlock leaves
        // nothing pending.
        result = HandleDbExceptions.HandleDbUpdateException(ex1);
        if (result == -335544336)
          throw new FBDeadlockException(ex1.Message);

        return result;
      }
      catch (FbException ex2)
      {
          // The Firebird error code is negated here, unlike the DbUpdateException path, which
          // returns the handler's value unchanged.
          result = -1 * ex2.ErrorCode;
          await tx.RollbackAsync();
          return result;
      }

    }
  }
}
