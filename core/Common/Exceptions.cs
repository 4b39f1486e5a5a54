using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore;

namespace MyApp.Common.Exceptions;

/// <summary>A Firebird deadlock or update conflict (error 335544336).</summary>
public class FBDeadlockException(string message) : Exception(message);

public static class HandleDbExceptions
{
    /// <summary>
    /// The Firebird error code behind a failed update, negated (335544665 gives -335544665); -1
    /// when no Firebird error is behind it.
    /// </summary>
    public static int HandleDbUpdateException(DbUpdateException ex)
    {
        for (Exception? inner = ex; inner != null; inner = inner.InnerException)
        {
            if (inner is FbException fb) return -fb.ErrorCode;
        }
        return -1;
    }
}
