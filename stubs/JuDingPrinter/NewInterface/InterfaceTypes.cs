// Stand-in for the types of JuDingPrinter's generic command interface: the interface the main window
// talks to, the reply of a command (RetVal with its data items) and the board detection list.
using System.Collections.Generic;

namespace JuDingPrinter.Interface
{
    /// <summary>The generic command interface: one command text in, one reply out.</summary>
    public interface IJuDingPrinter
    {
        /// <summary>Sends "kind-function-device-action-param[-arg[-arg]]" (hex bytes joined by '-').</summary>
        RetVal SendCmd(string cmd);
    }

    /// <summary>The reply to one command.</summary>
    public class RetVal
    {
        /// <summary>Empty on success; otherwise the number of an ErrorCode.EmErrorCode member.</summary>
        public string ErrorCode { get; set; }

        public string Message { get; set; }

        /// <summary>True when the board carried out the command.</summary>
        public bool Result { get; set; }

        /// <summary>The values the board answered, one item per value; empty when it answered none.</summary>
        public List<JuDingPrinter.Data.Item> Data { get; set; }
    }
}

namespace JuDingPrinter.Data
{
    /// <summary>One value of a reply.</summary>
    public class Item
    {
        public string Name { get; set; }

        /// <summary>Position of the value in the reply, from 1.</summary>
        public int No { get; set; }

        /// <summary>True when the raw value is not zero (on, running, triggered, present).</summary>
        public bool State { get; set; }

        /// <summary>The value as text.</summary>
        public string Value { get; set; }
    }

    /// <summary>One board found on a port.</summary>
    public class ComInfo
    {
        public string boardType { get; set; }

        /// <summary>True while the port is open.</summary>
        public bool state { get; set; }

        public string com { get; set; }
    }
}
