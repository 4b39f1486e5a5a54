using Host;
using Host.Components;
using MyApp.OfertesVentaFormStd.Plugin;

// The short example that does the host's part: Blazor Server, the sign-in stand-in, and the
// plug-in with the product's shared services.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSignInStandIn();
builder.Services.AddHostServices(builder.Configuration);

var app = builder.Build();
app.MapStaticAssets();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapRazorComponents<App>()
   .AddInteractiveServerRenderMode()
   .AddAdditionalAssemblies(typeof(OfertaVentaStdPlugin).Assembly);
app.Run();
