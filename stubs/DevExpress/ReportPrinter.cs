// Stand-in for printing a DevExpress XtraReport on the default printer: no printer is driven; the
// stand-in keeps every report it is handed (Printed) and logs one line for each.
using Microsoft.Extensions.Logging;

namespace DevExpress.XtraReports.UI;

/// <summary>Prints a report on the default printer.</summary>
public interface IReportPrinter
{
    Task PrintAsync(XtraReport report);
}

/// <summary>Stands in for the default printer: keeps the printed reports and logs a line.</summary>
public class ReportPrinterStandIn(ILogger<ReportPrinterStandIn> logger) : IReportPrinter
{
    private readonly List<XtraReport> _printed = new();

    public IReadOnlyList<XtraReport> Printed { get { lock (_printed) return _printed.ToList(); } }

    public Task PrintAsync(XtraReport report)
    {
        lock (_printed) _printed.Add(report);
        logger.LogInformation("Report {Name} ({DisplayName}) sent to the default printer", report.Name, report.DisplayName);
        return Task.CompletedTask;
    }
}
