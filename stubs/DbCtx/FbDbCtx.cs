// Stand-in for the Dotnetsvcs.DbCtx Firebird context: FirebirdClient runs the commands, Dapper maps rows to
// entities by name, and queries run with LINQ-to-objects over the loaded table. Only what this project uses.
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using Dapper;
using Dotnetsvcs.DbCtx.Abstractions;
using Dotnetsvcs.DbCtx.Abstractions.Transactions;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore.Query;

namespace Dotnetsvcs.DbCtx;

/// <summary>Creates contexts on one Firebird connection string; register it as a singleton.</summary>
public class FbDbCtxWrapperFactory(string connectionString) : IDbCtxWrapperFactory
{
    public IDbCtxWrapper CreateCtx() => new FbDbCtxWrapper(connectionString);
}

/// <summary>One FbConnection (opened on first use) and at most one open transaction.</summary>
public sealed class FbDbCtxWrapper : IDbCtxWrapper
{
    private readonly string _connectionString;
    private FbConnection? _conn;
    private FbTxWrapper? _tx;
    private bool _disposed;

    public FbDbCtxWrapper(string connectionString) { Mapping.Init(); _connectionString = connectionString; }

    private FbConnection Conn => _conn ??= new FbConnection(_connectionString);
    private FbTransaction? Tx => _tx is { Done: false } ? _tx.Tx : null;

    private async Task<FbConnection> OpenAsync()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (Conn.State != ConnectionState.Open) await Conn.OpenAsync();
        return Conn;
    }

    public async Task<ITxWrapper> BeginTransaccioAsync(IsolationLevel isolationLevel)
    {
        var conn = await OpenAsync();
        return _tx = new FbTxWrapper(await conn.BeginTransactionAsync(isolationLevel));
    }

    public async Task<int> ExecuteSqlRawAsync(string sql, params object[] parameters)
    {
        await using var cmd = new FbCommand(sql, await OpenAsync(), Tx);
        for (int i = 0; i < parameters.Length; i++)
            cmd.Parameters.Add(parameters[i] as FbParameter ?? new FbParameter("@p" + i, parameters[i] ?? DBNull.Value));
        try { return await cmd.ExecuteNonQueryAsync(); }
        finally { cmd.Parameters.Clear(); } // frees the caller's parameter objects (output values stay in them)
    }

    public IQueryable<T> SetAsNoTracking<T>() where T : class => new FbQueryable<T>(this);

    public async Task<T?> FindAsync<T>(params object[] keyValues) where T : class
    {
        var keys = Mapping.Keys(typeof(T));
        if (keys.Length != keyValues.Length)
            throw new ArgumentException($"{typeof(T).Name} has {keys.Length} key(s), {keyValues.Length} value(s) given.");
        var args = new DynamicParameters();
        for (int i = 0; i < keys.Length; i++) args.Add("k" + i, keyValues[i]);
        var where = string.Join(" AND ", keys.Select((k, i) => $"{k.Name} = @k{i}"));
        return (await QueryAsync<T>($"{Mapping.SelectAll(typeof(T))} WHERE {where}", args, default)).FirstOrDefault();
    }

    // After Dispose the queryables still work, each load on a fresh autocommit connection.
    internal List<T> Query<T>(string sql, object? args)
    {
        if (!_disposed) return Mapping.Trim(Conn.Query<T>(sql, args, Tx).AsList());
        using var own = new FbConnection(_connectionString);
        return Mapping.Trim(own.Query<T>(sql, args).AsList());
    }

    internal async Task<List<T>> QueryAsync<T>(string sql, object? args, CancellationToken ct)
    {
        if (!_disposed) return Mapping.Trim((await Conn.QueryAsync<T>(new CommandDefinition(sql, args, Tx, cancellationToken: ct))).AsList());
        await using var own = new FbConnection(_connectionString);
        return Mapping.Trim((await own.QueryAsync<T>(new CommandDefinition(sql, args, cancellationToken: ct))).AsList());
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _tx?.Dispose();
        _conn?.Dispose();
    }
}

internal sealed class FbTxWrapper(FbTransaction tx) : ITxWrapper
{
    public FbTransaction Tx => tx;
    public bool Done { get; private set; }

    public async Task CommitAsync() { await tx.CommitAsync(); Done = true; }

    public async Task RollbackAsync()
    {
        if (Done) return;
        Done = true;
        await tx.RollbackAsync();
    }

    public void Dispose()
    {
        if (!Done) { Done = true; try { tx.Rollback(); } catch (Exception) { /* connection already gone */ } }
        tx.Dispose();
    }
}

/// <summary>Table and key names from the entity's attributes (columns are property names); Guid from text columns.</summary>
internal static class Mapping
{
    private static int _init;
    private static readonly ConcurrentDictionary<Type, string> Selects = new();
    private static readonly ConcurrentDictionary<Type, PropertyInfo[]> StringProperties = new();

    public static void Init()
    {
        if (Interlocked.Exchange(ref _init, 1) == 1) return;
        SqlMapper.RemoveTypeMap(typeof(Guid));
        SqlMapper.RemoveTypeMap(typeof(Guid?));
        SqlMapper.AddTypeHandler(new GuidHandler());
    }

    public static string Table(Type t) => t.GetCustomAttribute<TableAttribute>()?.Name ?? t.Name.ToUpperInvariant();

    public static PropertyInfo[] Keys(Type t) => t.GetProperties()
        .Where(p => p.IsDefined(typeof(KeyAttribute)))
        .OrderBy(p => p.GetCustomAttribute<ColumnAttribute>()?.Order is int o && o >= 0 ? o : int.MaxValue)
        .ToArray();

    public static string SelectAll(Type t) => Selects.GetOrAdd(t, t => "SELECT * FROM " + Table(t));

    // Firebird CHAR columns come back space-padded.
    public static List<T> Trim<T>(List<T> rows)
    {
        var props = StringProperties.GetOrAdd(typeof(T), t => t == typeof(string) || t.IsValueType ? [] :
            t.GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite).ToArray());
        foreach (var row in rows)
            foreach (var p in props)
                if (p.GetValue(row) is string s && s.Length > 0 && s[^1] == ' ') p.SetValue(row, s.TrimEnd());
        return rows;
    }

    private sealed class GuidHandler : SqlMapper.TypeHandler<Guid>
    {
        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.DbType = DbType.String;
            parameter.Value = value.ToString("D");
        }

        public override Guid Parse(object value) => value switch
        {
            Guid g => g,
            byte[] { Length: 16 } b => new Guid(b),
            string s when string.IsNullOrWhiteSpace(s) => Guid.Empty,
            _ => Guid.Parse(value.ToString()!.Trim()),
        };
    }
}

internal interface IFbRoot
{
    bool IsRoot { get; }
    Type ElementType { get; }
    IQueryable Load();
    Task<IQueryable> LoadAsync(CancellationToken ct);
}

/// <summary>A query over one entity table; the root loads the table, LINQ-to-objects does the rest.</summary>
internal sealed class FbQueryable<T> : IOrderedQueryable<T>, IAsyncEnumerable<T>, IFbRoot
{
    private readonly FbDbCtxWrapper? _ctx;

    public FbQueryable(FbDbCtxWrapper ctx) { _ctx = ctx; Expression = System.Linq.Expressions.Expression.Constant(this); }
    public FbQueryable(Expression expression) => Expression = expression;

    public Type ElementType => typeof(T);
    public Expression Expression { get; }
    public IQueryProvider Provider => FbQueryProvider.Instance;
    public bool IsRoot => _ctx != null;

    public IQueryable Load() => _ctx!.Query<T>(Mapping.SelectAll(typeof(T)), null).AsQueryable();
    public async Task<IQueryable> LoadAsync(CancellationToken ct) => (await _ctx!.QueryAsync<T>(Mapping.SelectAll(typeof(T)), null, ct)).AsQueryable();

    public IEnumerator<T> GetEnumerator() => Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public async IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken ct = default)
    {
        var rows = await FbQueryProvider.Instance.ExecuteAsync<Task<IEnumerable<T>>>(Expression, ct);
        foreach (var row in rows.ToList()) yield return row;
    }
}

internal sealed class FbQueryProvider : IAsyncQueryProvider
{
    public static readonly FbQueryProvider Instance = new();
    private static readonly MethodInfo RunAsyncMethod = typeof(FbQueryProvider).GetMethod(nameof(RunAsync), BindingFlags.NonPublic | BindingFlags.Static)!;

    public IQueryable CreateQuery(Expression expression)
    {
        var element = expression.Type.GetInterfaces().Append(expression.Type)
            .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
        return (IQueryable)Activator.CreateInstance(typeof(FbQueryable<>).MakeGenericType(element), expression)!;
    }

    public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new FbQueryable<TElement>(expression);
    public object? Execute(Expression expression) => Run<object?>(Bind(expression, Roots(expression).ToDictionary(r => r, r => r.Load())));
    public TResult Execute<TResult>(Expression expression) => Run<TResult>(Bind(expression, Roots(expression).ToDictionary(r => r, r => r.Load())));

    // EF Core asks for Task<X>; X is computed by the synchronous Queryable operator in the tree.
    public TResult ExecuteAsync<TResult>(Expression expression, CancellationToken cancellationToken = default)
    {
        if (!typeof(TResult).IsGenericType || typeof(TResult).GetGenericTypeDefinition() != typeof(Task<>))
            throw new NotSupportedException($"Async result type {typeof(TResult)} is not supported.");
        return (TResult)RunAsyncMethod.MakeGenericMethod(typeof(TResult).GetGenericArguments()[0]).Invoke(null, [expression, cancellationToken])!;
    }

    private static async Task<X> RunAsync<X>(Expression expression, CancellationToken ct)
    {
        var loaded = new Dictionary<IFbRoot, IQueryable>();
        foreach (var root in Roots(expression)) loaded[root] = await root.LoadAsync(ct);
        return Run<X>(Bind(expression, loaded));
    }

    private static X Run<X>(Expression bound) =>
        Expression.Lambda<Func<X>>(bound.Type == typeof(X) ? bound : Expression.Convert(bound, typeof(X))).Compile(preferInterpretation: true)();

    private static List<IFbRoot> Roots(Expression e) { var v = new RootVisitor(null); v.Visit(e); return v.Found.Distinct().ToList(); }
    private static Expression Bind(Expression e, Dictionary<IFbRoot, IQueryable> loaded) => new RootVisitor(loaded).Visit(e);

    // Finds the table roots, or swaps each for its loaded rows.
    private sealed class RootVisitor(Dictionary<IFbRoot, IQueryable>? loaded) : ExpressionVisitor
    {
        public List<IFbRoot> Found { get; } = [];

        protected override Expression VisitConstant(ConstantExpression node)
        {
            if (node.Value is not IFbRoot { IsRoot: true } root) return node;
            if (loaded == null) { Found.Add(root); return node; }
            return Expression.Constant(loaded[root], typeof(IQueryable<>).MakeGenericType(root.ElementType));
        }
    }
}
