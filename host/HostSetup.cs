using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using MyApp;
using MyApp.OfertesVentaFormStd.Plugin;

namespace Host;

public static class HostSetup
{
    /// <summary>The product's shared services and the plug-in's, as the host registers them.</summary>
    public static IServiceCollection AddHostServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddMyAppCore(configuration);
        OfertaVentaStdPlugin.RegisterServices(services);
        return services;
    }

    public static IServiceCollection AddSignInStandIn(this IServiceCollection services)
    {
        services.AddAuthentication(SignInStandIn.SchemeName).AddScheme<AuthenticationSchemeOptions, SignInStandIn>(SignInStandIn.SchemeName, null);
        services.AddAuthorization();
        services.AddCascadingAuthenticationState();
        return services;
    }
}

/// <summary>
/// Sign-in stand-in: the host's real sign-in service is not rebuilt; every request is signed in
/// as the user "usuari" with role User.
/// </summary>
public class SignInStandIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "SignInStandIn";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, "usuari"), new Claim(ClaimTypes.Role, "User")], SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}
