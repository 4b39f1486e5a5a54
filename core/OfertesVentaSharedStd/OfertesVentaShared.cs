using Microsoft.Extensions.Configuration;
using MyApp.Application.Abstractions.Dtos;

namespace MyApp.OfertesVentaSharedStd.Projections
{
    /// <summary>A quote's primary key.</summary>
    public record OfertaVentaPkeysDto(int KeyDoc) : IPksDto
    {
        public object[] GetPksArray() => [KeyDoc];
    }

    /// <summary>The financial year and series the quotes page works in.</summary>
    public record OfertaVentaTabularFilterDto(int CodiExercici, string CodiSerie);
}

namespace MyApp.OfertesVentaSharedStd.Status
{
    /// <summary>What the quotes page last had selected, kept for the user's circuit.</summary>
    public interface IOfertaVentaGridPageStatus
    {
        int SelectedExercici { get; set; }
        string SelectedSerie { get; set; }
    }

    /// <summary>Starts from the "OfertesVenta" settings (exercise and series) until the page picks others.</summary>
    public class OfertaVentaGridPageStatus(Microsoft.Extensions.Configuration.IConfiguration configuration) : IOfertaVentaGridPageStatus
    {
        public int SelectedExercici { get; set; } = configuration.GetValue("OfertesVenta:CodiExercici", DateTime.Today.Year);
        public string SelectedSerie { get; set; } = configuration.GetValue("OfertesVenta:CodiSerie", "A")!;
    }
}
