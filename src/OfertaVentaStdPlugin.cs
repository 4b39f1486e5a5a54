/*
 * Adds the plug-in's services to the host's collection and returns that same collection, so the
 * call can be chained. MediatR request handlers and FluentValidation validators are found by
 * scanning this assembly. Each facade, controller and the two services are mapped from their
 * interface as transient, so every resolve gives a new instance.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using MyApp.OfertesVentaFormStd.Plugin.Controllers;
using MyApp.OfertesVentaFormStd.Plugin.Controllers.Contract;
using MyApp.OfertesVentaFormStd.Plugin.Facade;
using MyApp.OfertesVentaFormStd.Plugin.Services;

namespace MyApp.OfertesVentaFormStd.Plugin;

/// <summary>The plug-in: its texts' type, and the registration of everything it needs, called by the host.</summary>
public class OfertaVentaStdPlugin
{
    public static IServiceCollection RegisterServices(IServiceCollection services)
    {
        services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(OfertaVentaStdPlugin).Assembly));
        // includeInternalTypes also registers validators declared internal, not only public ones.
        services.AddValidatorsFromAssembly(typeof(OfertaVentaStdPlugin).Assembly, includeInternalTypes: true);
        services.AddTransient<IOfertaVentaFormFacade, OfertaVentaFormFacade>();
        services.AddTransient<IOfertaVentaFormController, OfertaVentaFormController>();
        services.AddTransient<IOfertaVentaArticleGridFacade, OfertaVentaArticleGridFacade>();
        services.AddTransient<IOfertaVentaArticleGridController, OfertaVentaArticleGridController>();
        services.AddTransient<IOfertaVentaArticleFormFacade, OfertaVentaArticleFormFacade>();
        services.AddTransient<IOfertaVentaArticleFormController, OfertaVentaArticleFormController>();
        services.AddTransient<IGenerarComandaSegonsOfertaVentaSvc, GenerarComandaSegonsOfertaVentaSvc>();
        services.AddTransient<IGenerarAlbaraSegonsOfertaVentaSvc, GenerarAlbaraSegonsOfertaVentaSvc>();
        return services;
    }
}
