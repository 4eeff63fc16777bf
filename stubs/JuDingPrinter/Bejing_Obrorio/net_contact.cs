// Stand-in for JuDingPrinter.net_contact: the boards' link to the host; here only how a reply reads as text.
namespace JuDingPrinter.net_contact
{
    public static class ReplyFrame
    {
        /// <summary>The board's answer to command as it goes into BoolInfo.LogString: status byte 01 (yes/done) or 00.</summary>
        public static string Text(string command, bool value)
        {
            return command + "：" + (value ? "01" : "00");
        }
    }
}
