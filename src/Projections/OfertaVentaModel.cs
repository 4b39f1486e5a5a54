/*
 * Holds the editable state of one offer document: a flat set of backing fields exposed through
 * properties, plus lookup lists of minimal projections. Each scalar setter passes its backing
 * field, the new value and its own property name to the base class SetField, so all writes go one
 * way. The lookup lists start unset. Each AssignaRelacio method fills them by turning one loaded
 * domain entity into a one-item list of its projection, or into an empty list when the entity is
 * null. The client variant also rebuilds AdrecesEnvio from that client's addresses.
 */
namespace MyApp.OfertesVentaFormStd.Plugin.Projections;

using MyApp.Application.Features.ClientFeatures.Projections;
using MyApp.Application.Features.CreditorFeatures.Projections;
using MyApp.Application.Features.FormaPagoFeatures.Projections;
using MyApp.Application.Features.MagatzemFeatures.Projections;
using MyApp.Application.Features.ModalitatIvaFeatures.Projections;
using MyApp.Application.Features.MonedaFeatures.Projections;
using MyApp.Application.Features.PaisFeatures.Projections;
using MyApp.Application.Features.RepresentantFeatures.Projections;
using MyApp.Application.Features.TarifaFeatures.Projections;
using MyApp.Application.Infrastructure.Models;
using MyApp.Common.Enums;
using MyApp.Domain.Entities;

public class OfertaVentaModel : BaseModel
{
    /// <summary>
    /// Scalar fields start at zero, DateTime.MinValue, string.Empty or the zero value of their
    /// enum, so a freshly built model holds no null strings before any setter runs.
    /// </summary>
    private Guid id;
    private int codiEmpresa;
    private int codiCanal;
    private string codiSerie = string.Empty;
    private int codiExercici;
    /// <summary>
    /// This is the only field with a non-default starting value, so a model built without loading a
    /// document already carries OfertaCreditmeBlanc as its TipusDoc.
    /// </summary>
    private TipusDocumentEnum tipusDoc = TipusDocumentEnum.OfertaCreditmeBlanc;
    private int codiOferta;
    private int keyDoc;
    private int codiClient;
    private string referencia = string.Empty;
    private DateTime data;
    private string codiFormaPago = string.Empty;
    private string frequencia = string.Empty;
    private int bultos;
    private int codiMagatzem;
    private int codiRepresentant;
    private int codiCreditor;
    private int codiTarifa;
    private string codiMoneda = string.Empty;
    private decimal canviDivisa;
    private PortsEnum ports;
    private int codiAdreca;
    private string nomEnvio = string.Empty;
    private string nom2Envio = string.Empty;
    private string dirEnvio = string.Empty;
    private string dir2Envio = string.Empty;
    private string codiPaisEnvio = string.Empty;
    private string codiPostalEnvio = string.Empty;
    private string poblacioEnvio = string.Empty;
    private string provinciaEnvio = string.Empty;
    private int codiModalitatIva;
    private decimal importBrut;
    private decimal descompteEspecial;
    private decimal totalDescompteEspecial;
    private decimal descompteProntoPago;
    private decimal totalDescompteProntoPago;
    private decimal sumaBases;
    private decimal sumaIva;
    private decimal sumaRecarrec;
    private decimal importPorts;
    private decimal importIrpf;
    private decimal importTotal;
    private int linies;
    private string notes = string.Empty;
    private EstatsDocumentEnum estat;
    /// <summary>
    /// This second block mirrors the totals above with an AmbDivisa suffix. Nothing in this class
    /// derives one block from the other, so whoever fills the model must assign each block on its
    /// own.
    /// </summary>
    private decimal importBrutAmbDivisa;
    private decimal descompteEspecialAmbDivisa;
    private decimal descompteProntoPagoAmbDivisa;
    private decimal sumaBasesAmbDivisa;
    private decimal sumaIvaAmbDivisa;
    private decimal sumaRecarrecAmbDivisa;
    private decimal portsAmbDivisa;
    private decimal irpfAmbDivisa;
    private decimal totalAmbDivisa;

    /// <summary>
    /// Every property below follows the same pattern: the getter returns the backing field, and the
    /// setter calls SetField with nameof of that same property. A new property must pass its own
    /// name so that the name handed over matches the field written.
    /// </summary>
    public Guid Id { get => id; set => SetField(ref id, value, nameof(Id)); }

    public int CodiEmpresa { get => codiEmpresa; set => SetField(ref codiEmpresa, value, nameof(CodiEmpresa)); }

    public int CodiCanal { get => codiCanal; set => SetField(ref codiCanal, value, nameof(CodiCanal)); }

    public string CodiSerie { get => codiSerie; set => SetField(ref codiSerie, value, nameof(CodiSerie)); }

    public int CodiExercici { get => codiExercici; set => SetField(ref codiExercici, value, nameof(CodiExercici)); }

    public TipusDocumentEnum TipusDoc { get => tipusDoc; set => SetField(ref tipusDoc, value, nameof(TipusDoc)); }

    public int CodiOferta { get => codiOferta; set => SetField(ref codiOferta, value, nameof(CodiOferta)); }

    public int KeyDoc { get => keyDoc; set => SetField(ref keyDoc, value, nameof(KeyDoc)); }

    public int CodiClient { get => codiClient; set => SetField(ref codiClient, value, nameof(CodiClient)); }

    public string Referencia { get => referencia; set => SetField(ref referencia, value, nameof(Referencia)); }

    public DateTime Data { get => data; set => SetField(ref data, value, nameof(Data)); }

    public string CodiFormaPago { get => codiFormaPago; set => SetField(ref codiFormaPago, value, nameof(CodiFormaPago)); }

    public string Frequencia { get => frequencia; set => SetField(ref frequencia, value, nameof(Frequencia)); }

    public int Bultos { get => bultos; set => SetField(ref bultos, value, nameof(Bultos)); }

    public int CodiMagatzem { get => codiMagatzem; set => SetField(ref codiMagatzem, value, nameof(CodiMagatzem)); }

    public int CodiRepresentant { get => codiRepresentant; set => SetField(ref codiRepresentant, value, nameof(CodiRepresentant)); }

    public int CodiCreditor { get => codiCreditor; set => SetField(ref codiCreditor, value, nameof(CodiCreditor)); }

    public int CodiTarifa { get => codiTarifa; set => SetField(ref codiTarifa, value, nameof(CodiTarifa)); }

    public string CodiMoneda { get => codiMoneda; set => SetField(ref codiMoneda, value, nameof(CodiMoneda)); }

    public decimal CanviDivisa { get => canviDivisa; set => SetField(ref canviDivisa, value, nameof(CanviDivisa)); }

    public PortsEnum Ports { get => ports; set => SetField(ref ports, value, nameof(Ports)); }

    public int CodiAdreca { get => codiAdreca; set => SetField(ref codiAdreca, value, nameof(CodiAdreca)); }

    public string NomEnvio { get => nomEnvio; set => SetField(ref nomEnvio, value, nameof(NomEnvio)); }

    public string Nom2Envio { get => nom2Envio; set => SetField(ref nom2Envio, value, nameof(Nom2Envio)); }

    public string DirEnvio { get => dirEnvio; set => SetField(ref dirEnvio, value, nameof(DirEnvio)); }

    public string Dir2Envio { get => dir2Envio; set => SetField(ref dir2Envio, value, nameof(Dir2Envio)); }

    public string CodiPaisEnvio { get => codiPaisEnvio; set => SetField(ref codiPaisEnvio, value, nameof(CodiPaisEnvio)); }

    public string CodiPostalEnvio { get => codiPostalEnvio; set => SetField(ref codiPostalEnvio, value, nameof(CodiPostalEnvio)); }

    public string PoblacioEnvio { get => poblacioEnvio; set => SetField(ref poblacioEnvio, value, nameof(PoblacioEnvio)); }

    public string ProvinciaEnvio { get => provinciaEnvio; set => SetField(ref provinciaEnvio, value, nameof(ProvinciaEnvio)); }

    public int CodiModalitatIva { get => codiModalitatIva; set => SetField(ref codiModalitatIva, value, nameof(CodiModalitatIva)); }

    /// <summary>
    /// The amount properties only store values. No setter recomputes ImportTotal or any other
    /// total, so a total keeps its last assigned value when one of its components changes.
    /// </summary>
    public decimal ImportBrut { get => importBrut; set => SetField(ref importBrut, value, nameof(ImportBrut)); }

    public decimal DescompteEspecial { get => descompteEspecial; set => SetField(ref descompteEspecial, value, nameof(DescompteEspecial)); }

    public decimal TotalDescompteEspecial { get => totalDescompteEspecial; set => SetField(ref totalDescompteEspecial, value, nameof(TotalDescompteEspecial)); }

    public decimal DescompteProntoPago { get => descompteProntoPago; set => SetField(ref descompteProntoPago, value, nameof(DescompteProntoPago)); }

    public decimal TotalDescompteProntoPago { get => totalDescompteProntoPago; set => SetField(ref totalDescompteProntoPago, value, nameof(TotalDescompteProntoPago)); }

    public decimal SumaBases { get => sumaBases; set => SetField(ref sumaBases, value, nameof(SumaBases)); }

    public decimal SumaIva { get => sumaIva; set => SetField(ref sumaIva, value, nameof(SumaIva)); }

    public decimal SumaRecarrec { get => sumaRecarrec; set => SetField(ref sumaRecarrec, value, nameof(SumaRecarrec)); }

    public decimal ImportPorts { get => importPorts; set => SetField(ref importPorts, value, nameof(ImportPorts)); }

    public decimal ImportIrpf { get => importIrpf; set => SetField(ref importIrpf, value, nameof(ImportIrpf)); }

    public decimal ImportTotal { get => importTotal; set => SetField(ref importTotal, value, nameof(ImportTotal)); }

    public int Linies { get => linies; set => SetField(ref linies, value, nameof(Linies)); }

    public string Notes { get => notes; set => SetField(ref notes, value, nameof(Notes)); }

    public EstatsDocumentEnum Estat { get => estat; set => SetField(ref estat, value, nameof(Estat)); }

    public decimal ImportBrutAmbDivisa { get => importBrutAmbDivisa; set => SetField(ref importBrutAmbDivisa, value, nameof(ImportBrutAmbDivisa)); }

    public decimal DescompteEspecialAmbDivisa { get => descompteEspecialAmbDivisa; set => SetField(ref descompteEspecialAmbDivisa, value, nameof(DescompteEspecialAmbDivisa)); }

    public decimal DescompteProntoPagoAmbDivisa { get => descompteProntoPagoAmbDivisa; set => SetField(ref descompteProntoPagoAmbDivisa, value, nameof(DescompteProntoPagoAmbDivisa)); }

    public decimal SumaBasesAmbDivisa { get => sumaBasesAmbDivisa; set => SetField(ref sumaBasesAmbDivisa, value, nameof(SumaBasesAmbDivisa)); }

    public decimal SumaIvaAmbDivisa { get => sumaIvaAmbDivisa; set => SetField(ref sumaIvaAmbDivisa, value, nameof(SumaIvaAmbDivisa)); }

    public decimal SumaRecarrecAmbDivisa { get => sumaRecarrecAmbDivisa; set => SetField(ref sumaRecarrecAmbDivisa, value, nameof(SumaRecarrecAmbDivisa)); }

    public decimal PortsAmbDivisa { get => portsAmbDivisa; set => SetField(ref portsAmbDivisa, value, nameof(PortsAmbDivisa)); }

    public decimal IrpfAmbDivisa { get => irpfAmbDivisa; set => SetField(ref irpfAmbDivisa, value, nameof(IrpfAmbDivisa)); }

    public decimal TotalAmbDivisa { get => totalAmbDivisa; set => SetField(ref totalAmbDivisa, value, nameof(TotalAmbDivisa)); }

    /// <summary>
    /// These lists are declared non-null through default! but stay null until assigned, either
    /// directly or by the matching AssignaRelacio method. Reading one before that returns null
    /// despite the non-nullable type.
    /// </summary>
    public IEnumerable<ClientMinimalRes> Clients { get; set; } = default!;

    public IEnumerable<ClientAdrecaMinimalRes> AdrecesEnvio { get; set; } = default!;

    public IEnumerable<PaisMinimalRes> Paisos { get; set; } = default!;

    public IEnumerable<MonedaMinimalRes> Monedes { get; set; } = default!;

    public IEnumerable<MagatzemMinimalRes> Magatzems { get; set; } = default!;

    public IEnumerable<TarifaMinimalRes> Tarifes { get; set; } = default!;

    public IEnumerable<FormaPagoMinimalRes> FormesPago { get; set; } = default!;

    public IEnumerable<RepresentantMinimalRes> Representants { get; set; } = default!;

    public IEnumerable<CreditorMinimalRes> Creditors { get; set; } = default!;

    public IEnumerable<ModalitatIvaMinimalRes> ModalitatIves { get; set; } = default!;

    /* Methods */

    public void AssignaRelacioClient(Client client)
    {
        // A non-null client gives a one-item Clients list copying only CodiEmpresa, CodiClient and
        // NomFiscal, and its Adreces are projected into AdrecesEnvio. A null client clears both
        // lists to empty, so no addresses from an earlier client remain. Client.Adreces must not
        // be null here, because OrderBy throws ArgumentNullException on null.
        if (client != null)
        {
            Clients = new List<ClientMinimalRes> { new ClientMinimalRes { CodiEmpresa = client.CodiEmpresa, CodiClient = client.CodiClient, NomFiscal = client.NomFiscal, } };

            AssignaRelacioClientAdreces(client.Adreces);
        }
        else
        {
            Clients = new List<ClientMinimalRes>();
            AdrecesEnvio = new List<ClientAdrecaMinimalRes>();
        }
    }

    /// <summary>
    /// Builds a new list sorted ascending by CodiAdreca and replaces AdrecesEnvio whole rather than
    /// appending to it. For input codes 3, 1, 2 the result is 1, 2, 3. OrderBy is stable, so
    /// addresses that share a code keep their input order, and an empty input gives an empty list.
    /// </summary>
    private void AssignaRelacioClientAdreces(IReadOnlyList<ClientAdreca> adreces)
    {
        List<ClientAdrecaMinimalRes> clientAdreces = [];

        foreach (var adreca in adreces.OrderBy(o => o.CodiAdreca))
        {
            clientAdreces.Add(new ClientAdrecaMinimalRes { CodiEmpresa = adreca.CodiEmpresa, CodiClient = adreca.CodiClient, CodiAdreca = adreca.CodiAdreca, Descripcio = adreca.Descripcio, });
        }

        AdrecesEnvio = clientAdreces;
    }

    /// <summary>
    /// Like the other AssignaRelacio methods, this replaces the list instead of adding to it, so
    /// calling it twice leaves only the second Magatzem. Null gives an empty Magatzems list, not
    /// null.
    /// </summary>
    public void AssignaRelacioMagatzem(Magatzem magatzem)
    {
        if (magatzem != null)
        {
            Magatzems = new List<MagatzemMinimalRes> { new MagatzemMinimalRes { CodiEmpresa = magatzem.CodiEmpresa, CodiMagatzem = magatzem.CodiMagatzem, NomMagatzem = magatzem.NomMagatzem, } };
        }
        else
        {
            Magatzems = new List<MagatzemMinimalRes>();
        }
    }

    /// <summary>
    /// Copies CodiEmpresa, CodiCreditor and NomFiscal into a one-item Creditors list. Null gives an
    /// empty list.
    /// </summary>
    public void AssignaRelacioCreditor(Creditor creditor)
    {
        if (creditor != null)
        {
            Creditors = new List<CreditorMinimalRes> { new CreditorMinimalRes { CodiEmpresa = creditor.CodiEmpresa, CodiCreditor = creditor.CodiCreditor, NomFiscal = creditor.NomFiscal, } };
        }
        else
        {
            Creditors = new List<CreditorMinimalRes>();
        }
    }

    /// <summary>
    /// Besides CodiMoneda and NomMoneda, this projection also carries DecimalImport and
    /// DecimalPreu. It is the only relation here that copies more than key and name fields.
    /// </summary>
    public void AssignaRelacioMoneda(Moneda moneda)
    {
        if (moneda != null)
        {
            Monedes = new List<MonedaMinimalRes> { new MonedaMinimalRes { CodiMoneda = moneda.CodiMoneda, NomMoneda = moneda.NomMoneda, DecimalImport = moneda.DecimalImport, DecimalPreu = moneda.DecimalPreu, } };
        }
        else
        {
            Monedes = new List<MonedaMinimalRes>();
        }
    }

    /// <summary>
    /// PaisMinimalRes has no CodiEmpresa, so only CodiPais and NomPais are copied.
    /// </summary>
    public void AssignaRelacioPais(Pais pais)
    {
        if (pais != null)
        {
            Paisos = new List<PaisMinimalRes> { new PaisMinimalRes { CodiPais = pais.CodiPais, NomPais = pais.NomPais, } };
        }
        else
        {
            Paisos = new List<PaisMinimalRes>();
        }
    }

    /// <summary>
    /// Copies CodiEmpresa, CodiTarifa and NomTarifa into a one-item Tarifes list. Null gives an
    /// empty list.
    /// </summary>
    public void AssignaRelacioTarifa(Tarifa tarifa)
    {
        if (tarifa != null)
        {
            Tarifes = new List<TarifaMinimalRes> { new TarifaMinimalRes { CodiEmpresa = tarifa.CodiEmpresa, CodiTarifa = tarifa.CodiTarifa, NomTarifa = tarifa.NomTarifa, } };
        }
        else
        {
            Tarifes = new List<TarifaMinimalRes>();
        }
    }

    /// <summary>
    /// Keyed by the string CodiFormaPago alone, with no CodiEmpresa copied. Null gives an empty
    /// FormesPago list.
    /// </summary>
    public void AssignaRelacioFormaPago(FormaPago formaPago)
    {
        if (formaPago != null)
        {
            FormesPago = new List<FormaPagoMinimalRes> { new FormaPagoMinimalRes { CodiFormaPago = formaPago.CodiFormaPago, NomFormaPago = formaPago.NomFormaPago, } };
        }
        else
        {
            FormesPago = new List<FormaPagoMinimalRes>();
        }
    }

    /// <summary>
    /// Copies CodiEmpresa, CodiRepresentant and NomFiscal. Null gives an empty Representants list.
    /// </summary>
    public void AssignaRelacioRepresentant(Representant representant)
    {
        if (representant != null)
        {
            Representants = new List<RepresentantMinimalRes> { new RepresentantMinimalRes { CodiEmpresa = representant.CodiEmpresa, CodiRepresentant = representant.CodiRepresentant, NomFiscal = representant.NomFiscal, } };
        }
        else
        {
            Representants = new List<RepresentantMinimalRes>();
        }
    }

    /// <summary>
    /// Copies CodiModalitatIva and Descripcio. Null clears ModalitatIves to an empty list rather
    /// than leaving it null, so the list can still be enumerated afterward.
    /// </summary>
    public void AssignaRelacioModIva(ModalitatIva modalitatIva)
    {
        if (modalitatIva != null)
        {
            ModalitatIves = new List<ModalitatIvaMinimalRes> { new ModalitatIvaMinimalRes { CodiModalitatIva = modalitatIva.CodiModalitatIva, Descripcio = modalitatIva.Descripcio, } };
        }
        else
        {
            ModalitatIves = new List<ModalitatIvaMinimalRes>();
        }
    }
}
