// Stand-in support: one more serial port of a simulated board that answers on several ports.
namespace JuDingPrinter.Simulation
{
    public sealed class SimulatedPort : SimulatedBoard
    {
        public SimulatedPort(string com)
            : base(com)
        {
        }

        /// <summary>Throws as the driver does when a command goes to this port while it is closed.</summary>
        public void EnsureOpen()
        {
            CheckOpen();
        }
    }
}
