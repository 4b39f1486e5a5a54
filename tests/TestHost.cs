using Bunit;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using Host;
using Microsoft.AspNetCore.Components;
using MyApp.Common.Services;
using MyApp.OfertesVentaFormStd.Plugin.Components;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Pages;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Tests;

/// <summary>
/// A bUnit context with the host's settings and registrations, on a fresh Firebird database made
/// from db/schema.sql and db/seed.sql (dropped again at the end).
/// </summary>
public abstract class TestHost : BunitContext
{
    public static readonly string Root = FindRoot();
    protected readonly string ConnectionString;

    protected TestHost()
    {
        var path = $"/var/lib/firebird/3.0/data/test_{Guid.NewGuid():N}.fdb";
        ConnectionString = $"database=localhost:{path};user=SYSDBA;password=masterkey;charset=UTF8;pooling=false";
        FbConnection.CreateDatabase(ConnectionString, 16384, false, true);
        using (var connection = new FbConnection(ConnectionString))
        {
            connection.Open();
            foreach (var file in new[] { "schema.sql", "seed.sql" })
            {
                var script = new FbScript(File.ReadAllText(Path.Combine(Root, "db", file)));
                script.Parse();
                var batch = new FbBatchExecution(connection);
                batch.AppendSqlStatements(script);
                batch.Execute();
            }
        }
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(Root, "host", "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["ConnectionStrings:Firebird"] = ConnectionString,
                ["Sessio:DataTreball"] = "2026-12-14",
            })
            .Build();
        // Every WaitFor waits up to 10 s: a cold first run renders slowly.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddLogging();
        Services.AddHostServices(configuration);
        Get<IAdsToastService>().OnShow += (text, level) => Toasts.Add((text, level));
    }

    /// <summary>The toasts the page has shown.</summary>
    protected readonly List<(string Text, AdsToastLevel Level)> Toasts = new();

    protected (IRenderedComponent<OfertaVentaFormView> Page, IOfertaVentaFormController Controller) Open(string url, Guid id = default)
    {
        Navigation.NavigateTo(url);
        var page = Render<OfertaVentaFormView>(p => p.Add(x => x.Id, id));
        var form = page.FindComponent<OfertaVentaForm>();
        // The mask is the model's last step; a stored quote then turns clean (no save) and shows its extra parts.
        var ctl = form.Instance.FormController;
        page.WaitForAssertion(() => Assert.True(ctl.DecimalsImportMask != null && page.FindAll("form").Count > 0 && (id == default || url.Contains("clone") || (!ctl.GetCanSave() && page.FindAll("#extra-info").Count > 0))));
        return (page, ctl);
    }

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Runs a query on the test database and returns the first column of its first row.</summary>
    protected object? Scalar(string sql)
    {
        using var connection = new FbConnection(ConnectionString);
        connection.Open();
        using var command = new FbCommand(sql, connection);
        return command.ExecuteScalar();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // A combo box's query may still be running; the file is then left for the next setup.
        try { FbConnection.DropDatabase(ConnectionString); } catch (FbException) { }
    }

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir!.FullName, "OfertesVenta.slnx"))) dir = dir.Parent;
        return dir.FullName;
    }
}
