/*
 * Asynchronously generates an order from quote keyDoc, returning an int.
 */
namespace MyApp.OfertesVentaFormStd.Plugin.Services;
public interface IGenerarComandaSegonsOfertaVentaSvc
{
    Task<int> DoAsync(int keyDoc, DateTime dataTreball, CancellationToken cancellationToken);
}
