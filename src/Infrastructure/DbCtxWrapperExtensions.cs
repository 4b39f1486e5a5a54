/*
 * Builds SQL from an entity type's attributes and properties by reflection and sends every value
 * as an FbParameter named after its property, so the statement text holds no values. The same
 * property list drives both the column names and the parameters, which keeps their names in step.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using Dotnetsvcs.DbCtx.Abstractions;
using FirebirdSql.Data.FirebirdClient;

namespace MyApp.OfertesVentaFormStd.Plugin.Infrastructure;

/// <summary>
/// Parameterised INSERT and UPDATE of an entity through the context, by its [Table] name, its
/// mapped properties (columns of the same name) and its [Key] properties.
/// </summary>
internal static class DbCtxWrapperExtensions
{
    public static Task<int> InsertAsync<T>(this IDbCtxWrapper ctx, T entity) where T : class
    {
        var props = Columns<T>().ToList();
        var sql = $"INSERT INTO {Table<T>()} ({string.Join(", ", props.Select(p => p.Name))}) VALUES ({string.Join(", ", props.Select(p => "@" + p.Name))})";
        return ctx.ExecuteSqlRawAsync(sql, props.Select(p => Parameter(p, entity)).ToArray());
    }

    public static Task<int> UpdateAsync<T>(this IDbCtxWrapper ctx, T entity) where T : class
    {
        var props = Columns<T>().ToList();
        var keys = props.Where(IsKey).ToList();
        // Keys go only in WHERE and all other columns go in SET. For [Key] KeyDoc and Linia plus
        // Preu, the text is UPDATE T SET Preu = @Preu WHERE KeyDoc = @KeyDoc AND Linia = @Linia.
        var sql = $"UPDATE {Table<T>()} SET {string.Join(", ", props.Except(keys).Select(p => $"{p.Name} = @{p.Name}"))} WHERE {string.Join(" AND ", keys.Select(p => $"{p.Name} = @{p.Name}"))}";
        return ctx.ExecuteSqlRawAsync(sql, props.Select(p => Parameter(p, entity)).ToArray());
    }

    /// <summary>Copies into target the source's properties of the same name and type.</summary>
    public static T CopyTo<T>(this object source, T target) where T : class
    {
        foreach (var prop in typeof(T).GetProperties().Where(p => p.CanWrite))
        {
            var from = source.GetType().GetProperty(prop.Name);
            // Types must match exactly, so an int source does not fill an int? target; key
            // properties are copied like any other.
            if (from != null && from.CanRead && from.PropertyType == prop.PropertyType) prop.SetValue(target, from.GetValue(source));
        }
        return target;
    }

    /// <summary>
    /// Without [Table], OfertaVenta maps to OFERTAVENTA.
    /// </summary>
    private static string Table<T>() => typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name.ToUpperInvariant();

    private static bool IsKey(PropertyInfo prop) => prop.GetCustomAttribute<KeyAttribute>() != null;

    private static IEnumerable<PropertyInfo> Columns<T>() => typeof(T).GetProperties()
        .Where(p => p.CanWrite && p.GetCustomAttribute<NotMappedAttribute>() == null);

    private static FbParameter Parameter(PropertyInfo prop, object entity)
    {
        var value = prop.GetValue(entity);
        // Null becomes DBNull, a Guid becomes its string form and an enum becomes its int value.
        return new FbParameter(prop.Name, value switch
        {
            null => DBNull.Value,
            Guid guid => guid.ToString(),
            Enum e => Convert.ToInt32(e),
            _ => value,
        });
    }
}
