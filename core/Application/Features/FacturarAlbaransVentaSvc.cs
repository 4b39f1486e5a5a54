using System.Data;
using Dotnetsvcs.DbCtx.Abstractions;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore;
using MyApp.Common.Exceptions;

namespace MyApp.Application.Features.FacturaVentaFeatures.Services;

public interface IFacturarAlbaransVentaSvc
{
    /// <summary>
    /// Makes one invoice, dated dataFactura, from the listed delivery notes of this company,
    /// channel, exercise and series whose client is between the two bounds, and returns an int:
    /// positive on success, else the negated error code.
    /// </summary>
    Task<int> DoAsync(int codiEmpresa, int codiCanal, int codiExercici, int codiClientDesde, int codiClientFins, string codiSerie,
                      string frequencia, DateTime dataEmisio, DateTime dataFactura, IList<int> keyDocs, CancellationToken cancellationToken);
}

public class FacturarAlbaransVentaSvc : IFacturarAlbaransVentaSvc
{
    protected virtual IDbCtxWrapperFactory DbCtxWrapperFactory { get; }

    public FacturarAlbaransVentaSvc(IDbCtxWrapperFactory dbCtxWrapperFactory)
    {
        DbCtxWrapperFactory = dbCtxWrapperFactory;
    }

    /// <summary>
    /// Lists the delivery notes in TMP_FACTURAR_ALBVEN and runs TRS_ALBVEN_FACVEN in one
    /// ReadCommitted transaction. Errors come back as in the quote's generate services.
    /// </summary>
    public async Task<int> DoAsync(int codiEmpresa, int codiCanal, int codiExercici, int codiClientDesde, int codiClientFins, string codiSerie,
                                   string frequencia, DateTime dataEmisio, DateTime dataFactura, IList<int> keyDocs, CancellationToken cancellationToken)
    {
        using var ctx = DbCtxWrapperFactory.CreateCtx();
        using var tx = await ctx.BeginTransaccioAsync(IsolationLevel.ReadCommitted);
        try
        {
            foreach (var keyDoc in keyDocs)
            {
                await ctx.ExecuteSqlRawAsync("INSERT INTO TMP_FACTURAR_ALBVEN (KEYDOC) VALUES (@KEYDOC)", new FbParameter("KEYDOC", keyDoc));
            }
            var result = await ctx.ExecuteSqlRawAsync(
                "EXECUTE PROCEDURE TRS_ALBVEN_FACVEN(@CODIEMPRESA, @CODICANAL, @CODIEXERCICI, @CODICLIENTDESDE, @CODICLIENTFINS, @CODISERIE, @FREQUENCIA, @DATAEMISIO, @DATAFACTURA)",
                new FbParameter("CODIEMPRESA", codiEmpresa),
                new FbParameter("CODICANAL", codiCanal),
                new FbParameter("CODIEXERCICI", codiExercici),
                new FbParameter("CODICLIENTDESDE", codiClientDesde),
                new FbParameter("CODICLIENTFINS", codiClientFins),
                new FbParameter("CODISERIE", codiSerie),
                new FbParameter("FREQUENCIA", frequencia),
                new FbParameter { ParameterName = "DATAEMISIO", FbDbType = FbDbType.TimeStamp, Value = dataEmisio },
                new FbParameter { ParameterName = "DATAFACTURA", FbDbType = FbDbType.Date, Value = dataFactura },
                new FbParameter { ParameterName = "OUTKEYDOC", FbDbType = FbDbType.Integer, Direction = ParameterDirection.Output },
                new FbParameter { ParameterName = "RIG", FbDbType = FbDbType.Integer, Direction = ParameterDirection.Output });
            // ExecuteNonQuery of EXECUTE PROCEDURE gives -1, which counts as success.
            if (result == -1) result = 1;
            await tx.CommitAsync();
            return result;
        }
        catch (DbUpdateException ex)
        {
            await tx.RollbackAsync();
            var result = HandleDbExceptions.HandleDbUpdateException(ex);
            if (result == -335544336) throw new FBDeadlockException(ex.Message);
            return result;
        }
        catch (FbException ex)
        {
            await tx.RollbackAsync();
            return -1 * ex.ErrorCode;
        }
    }
}
