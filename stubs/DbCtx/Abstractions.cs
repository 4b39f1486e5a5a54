// Stand-in for the Dotnetsvcs.DbCtx abstractions (context, factory and transaction wrappers): only the members this project uses.
using System.Data;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;

namespace Dotnetsvcs.DbCtx.Abstractions
{
    public interface IDbCtxWrapperFactory
    {
        IDbCtxWrapper CreateCtx();
    }

    public interface IDbCtxWrapper : IDisposable
    {
        Task<ITxWrapper> BeginTransaccioAsync(IsolationLevel isolationLevel);
        Task<int> ExecuteSqlRawAsync(string sql, params object[] parameters);
        IQueryable<T> SetAsNoTracking<T>() where T : class;
        Task<T?> FindAsync<T>(params object[] keyValues) where T : class;
    }
}

namespace Dotnetsvcs.DbCtx.Abstractions.Transactions
{
    public interface ITxWrapper : IDisposable
    {
        Task CommitAsync();
        Task RollbackAsync();
    }
}
