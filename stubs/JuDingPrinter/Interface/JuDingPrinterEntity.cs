// Stand-in for JuDingPrinter.Interface.JuDingPrinterEntity: what a board reports on its own.
namespace JuDingPrinter.Interface.JuDingPrinterEntity
{
    public enum AutoReportEventEnum
    {
        Status,
        Data,
        Error,
        Warning
    }
}
