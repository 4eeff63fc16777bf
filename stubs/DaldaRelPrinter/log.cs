// Stand-in for DaldaRelPrinter's log helper: the same as JuDingPrinter.log.
namespace DaldaRelPrinter
{
    public class log : JuDingPrinter.log
    {
    }
}
