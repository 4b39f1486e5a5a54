/*
 * Asynchronously generates a delivery note from quote keyDoc, returning an int.
 */
namespace MyApp.OfertesVentaFormStd.Plugin.Services;
public interface IGenerarAlbaraSegonsOfertaVentaSvc
{
    Task<int> DoAsync(int keyDoc, DateTime dataTreball, CancellationToken cancellationToken);
}
