/*
 * Registers the core services in one extension method: localization, MediatR handlers from this
 * assembly, the Firebird context factory, toast and session services, page, form and grid state
 * factories, the invoicing service and a report printer. The lifetimes differ: factories are
 * singletons, UI-facing services are scoped, and the invoicing service is transient.
 */
using Dotnetsvcs.DbCtx;
using Dotnetsvcs.DbCtx.Abstractions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MyApp.Application.Features.FacturaVentaFeatures.Services;
using MyApp.Common.Services;
using MyApp.OfertesVentaSharedStd.Status;
using MyApp.UiInteractions.UiStates.FormStates.Contract;
using MyApp.UiInteractions.UiStates.FormStates.States;
using MyApp.UiInteractions.UiStates.GridStates.Contract;
using MyApp.UiInteractions.UiStates.GridStates.States;

namespace MyApp;

/// <summary>Registers the product's shared services; the host calls it once.</summary>
public static class CoreServices
{
    /// <summary>The database is the "Firebird" connection string of the settings.</summary>
    public static IServiceCollection AddMyAppCore(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddLocalization();
        services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(CoreServices).Assembly));
        // Built once from the connection string. If the string is missing, registration fails
        // straight away instead of at the first query.
        services.AddSingleton<IDbCtxWrapperFactory>(new FbDbCtxWrapperFactory(configuration.GetConnectionString("Firebird")
            ?? throw new InvalidOperationException("ConnectionStrings:Firebird is missing")));
        // Scoped, so the OnShow subscribers of one scope do not receive toasts raised in another.
        services.AddScoped<IAdsToastService, AdsToastService>();
        services.AddScoped<ISessioInfoService, SessioInfoService>();
        services.AddScoped<IOfertaVentaGridPageStatus, OfertaVentaGridPageStatus>();
        // Transient suffices, because the service keeps only the factory and creates a fresh
        // context and transaction on each DoAsync call.
        services.AddTransient<IFacturarAlbaransVentaSvc, FacturarAlbaransVentaSvc>();
        services.AddSingleton<IFormStateWrapperFactory, FormStateWrapperFactory>();
        services.AddSingleton(typeof(IGridStateWrapperFactory<>), typeof(GridStateWrapperFactory<>));
        services.AddSingleton<DevExpress.XtraReports.UI.IReportPrinter, DevExpress.XtraReports.UI.ReportPrinterStandIn>();
        return services;
    }
}
