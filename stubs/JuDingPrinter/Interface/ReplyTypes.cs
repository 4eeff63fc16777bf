// Stand-in for the reply types of JuDingPrinter.Interface that the boards' calls return.
namespace JuDingPrinter.Interface
{
    /// <summary>The outcome of a switch or a yes/no query.</summary>
    public class BoolInfo
    {
        public bool TheBool { get; set; }

        /// <summary>The board's raw reply, as text.</summary>
        public string LogString { get; set; }
    }

    public class InkBoxInfo
    {
        public string BoxNumber { get; set; }

        public bool HasInk { get; set; }

        public override bool Equals(object obj)
        {
            InkBoxInfo other = obj as InkBoxInfo;
            return other != null && string.Equals(other.BoxNumber, BoxNumber) && other.HasInk == HasInk;
        }

        public override int GetHashCode()
        {
            return (BoxNumber ?? string.Empty).GetHashCode() * 2 + (HasInk ? 1 : 0);
        }
    }

    public class PaperBoxInfo
    {
        /// <summary>Where the box sits, for boards with paper at several places.</summary>
        public string Pos { get; set; }

        public string BoxNumber { get; set; }

        public bool HasPaper { get; set; }
    }
}

namespace JuDingPrinter
{
    /// <summary>The outcome of a light command: IsLight is true when the board took the command (on or off).</summary>
    public class LightInfo
    {
        public bool IsLight { get; set; }
    }
}
