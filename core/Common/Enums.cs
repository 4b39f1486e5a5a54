using System.ComponentModel.DataAnnotations;

namespace MyApp.Common.Enums;

/// <summary>What a form or a popup form opens for.</summary>
public enum FormAction { Insert, Create, Update, Clone }

/// <summary>State of a sales document.</summary>
public enum EstatsDocumentEnum { Esborrany = 0, Pendent = 1, Aprovat = 2, Cancel_lat = 3 }

/// <summary>Document types, for documents and for their reports.</summary>
public enum TipusDocumentEnum { OfertaCreditmeBlanc = 1, ReliscOferta = 2 }

public enum TipusImpresioEnum { Previ_pantalla, Impressora_per_defecte }

/// <summary>Who pays the shipping.</summary>
public enum PortsEnum
{
    [Display(Name = "Pagats")] Pagats = 0,
    [Display(Name = "Deguts")] Deguts = 1,
}

/// <summary>How an article's units are tracked.</summary>
public enum TipusSerialEnum { NoGestionar = 0, NumSerie = 1, Lot = 2 }
