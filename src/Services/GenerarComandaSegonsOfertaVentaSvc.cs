using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore;
using MyApp.Common.Exceptions;
using System.Data;

namespace MyApp.OfertesVentaFormStd.Plugin.Services
{
    /// <summary>
    /// Concrete implementation of <see cref="IGenerarComandaSegonsOfertaVentaSvc"/>.
    /// </summary>
    /// <remarks>
    /// <para><b>Calling convention</b></para>
    /// <list type="bullet">
    ///   <item>Stored procedure: <c>TRS_OFEVEN_PEDVEN(@KEYDOC, @DATATREBALL, OUT KEYDOC, OUT RIG)</c></item>
    ///   <item>Input:  @KEYDOC, @DATATREBALL</item>
    ///   <item>Output: OUTKEYDOC, RIG (parameters present, discarded by caller)</item>
    /// </list>
    /// </remarks>
    public class GenerarComandaSegonsOfertaVentaSvc : IGenerarComandaSegonsOfertaVentaSvc
    {
        // -----------------------------------------------------------------------
        // Fields
        // -----------------------------------------------------------------------

        /// <summary>Retrieves a disposable, per-call database context wrapper.</summary>
        protected virtual IDbCtxWrapperFactory DbCtxWrapperFactory { get; }


        // -----------------------------------------------------------------------
        // Constructor
        // -----------------------------------------------------------------------

        public GenerarComandaSegonsOfertaVentaSvc(IDbCtxWrapperFactory dbCtxWrapperFactory)
        {
            DbCtxWrapperFactory = dbCtxWrapperFactory;
        }


        // -----------------------------------------------------------------------
        // Public methods
        // -----------------------------------------------------------------------

        /// <inheritdoc/>
        public async Task<int> DoAsync(int keyDoc, DateTime dataTreball, CancellationToken cancellationToken)
        {

            using var ctx = DbCtxWrapperFactory.CreateCtx();
            // The procedure runs inside a ReadCommitted transaction so that its changes are
            // committed or rolled back together; both using declarations dispose the transaction
            // before the context.
            using var tx = await ctx.BeginTransaccioAsync(IsolationLevel.ReadCommitted);

            int result = 1;

            try
            {
                // ---------------------------------------------------------------
                // TRS_OFEVEN_PEDVEN(@KEYDOC, @DATATREBALL, OUT KEYDOC, OUT RIG)
                //
                // OUT parameters are defined as FbParameter objects and added to the
                // parameter list so EF Core can bind output values.
                // ---------------------------------------------------------------
                // The OUT key has a name of its own: FirebirdClient refuses two parameters named
                // KEYDOC, and fills OUT parameters by position.
                var outKeyDocParam = new FbParameter
                {
                    ParameterName = "OUTKEYDOC",
                    FbDbType = FbDbType.Integer,
                    Direction = ParameterDirection.Output
                };

                var outRigParam = new FbParameter
                {
                    ParameterName = "RIG",
                    FbDbType = FbDbType.Integer,
                    Direction = ParameterDirection.Output
                };

                // The two OUT parameters are bound but never read after the call; only the
                // returned count is used.
                result = await ctx.ExecuteSqlRawAsync(
                    sql: "EXECUTE PROCEDURE TRS_OFEVEN_PEDVEN(@KEYDOC, @DATATREBALL)",
                    parameters: new object[]
                    {
                        new FbParameter
                        {
                            ParameterName = "KEYDOC",
                            FbDbType      = FbDbType.Integer,
                            Direction     = ParameterDirection.Input,
                            Value         = keyDoc
                        },
                        new FbParameter
                        {
                            ParameterName = "DATATREBALL",
                            FbDbType      = FbDbType.Date,
                            Direction     = ParameterDirection.Input,
                            Value         = dataTreball
                        },
                        outKeyDocParam,  // OUT KEYDOC
                        outRigParam      // OUT RIG
                    });

                // A reported -1 is squared into 1 (-1 * -1), so this outcome returns the same
                // value that result starts with.
                if (result == -1)
                    result *= result;

                await tx.CommitAsync();
                return result;
            }
            catch (DbUpdateException ex)
            {
                await tx.RollbackAsync();

                // Rollback happens first; the returned value is whatever code the mapping yields
                // for this exception.
                result = HandleDbExceptions.HandleDbUpdateException(ex);

                // This one mapped code is thrown as FBDeadlockException rather than returned, so
                // callers can tell it apart from other failure codes.
                if (result == -335544336)
                    throw new FBDeadlockException(ex.Message);

                return result;
            }
            catch (FbException ex)
            {
                // A provider error code comes back negated, so any positive ErrorCode becomes a
                // negative result.
                result = -1 * ex.ErrorCode;
                await tx.RollbackAsync();
                return result;
            }

        }

    }
}
