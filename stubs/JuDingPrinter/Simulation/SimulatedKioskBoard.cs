// Stand-in support shared by the simulated SDP_7A_1_0, SDP_7B, SDP_7A_1_1 and FXP_2 boards (both vendors):
// numbered lights, the paper boxes whose sheets come out at some of the lit slots, the sensor for a person in
// front and the waste-ink tank, kept in memory. Every board's panel calls the lights, the paper boxes and
// the sensor in front; each board class adds the other members its panel calls, with its vendor's reply types.
using System.Collections.Generic;
using System.Linq;

namespace JuDingPrinter.Simulation
{
    /// <summary>
    /// A simulated kiosk board. Lighting a slot calls a customer to the machine, so the sensor in front sees
    /// someone. When the light of a printer slot goes out, the customer has taken the sheet printed there:
    /// one sheet of that slot's paper box is used and the waste-ink tank takes a little more. Once every light
    /// is out, the customer has left. A reset puts everything back as it was at power-on.
    /// </summary>
    public abstract class SimulatedKioskBoard<TBool, TLight, TPaper> : SimulatedBoard
        where TBool : JuDingPrinter.Interface.BoolInfo, new()
        where TLight : JuDingPrinter.LightInfo, new()
        where TPaper : JuDingPrinter.Interface.PaperBoxInfo, new()
    {
        /// <summary>Printed sheets after which the waste-ink tank reports full.</summary>
        protected const int WasteInkCapacity = 4;

        readonly HashSet<string> litLights = new HashSet<string>();
        int[] sheets;
        int wasteInk;
        bool someoneInFront;

        protected SimulatedKioskBoard()
        {
            RestoreStartState();
        }

        protected SimulatedKioskBoard(string com)
            : base(com)
        {
            RestoreStartState();
        }

        /// <summary>Sheets in each paper box at power-on, box 1 first.</summary>
        protected abstract int[] StartSheets { get; }

        /// <summary>Whether the board has a light with this number.</summary>
        protected abstract bool HasLight(string lightNo);

        /// <summary>The paper box (from 1) whose sheets come out at this light's slot; 0 when none does.</summary>
        protected abstract int PaperBoxAtLight(string lightNo);

        /// <summary>Puts every switch and supply back as at power-on (called under stateLock or from a constructor).</summary>
        protected virtual void RestoreStartState()
        {
            litLights.Clear();
            sheets = (int[])StartSheets.Clone();
            wasteInk = 0;
            someoneInFront = false;
        }

        /// <summary>Called under stateLock after one sheet of box (from 1) has been printed.</summary>
        protected virtual void OnSheetPrinted(int box)
        {
        }

        /// <summary>True when lightNo is one of "1" .. count, written as the board expects it.</summary>
        protected static bool IsLightNumber(string lightNo, int count)
        {
            return Enumerable.Range(1, count).Any(n => n.ToString() == lightNo);
        }

        protected static TBool Answer(bool value, string reply)
        {
            return new TBool { TheBool = value, LogString = reply };
        }

        /// <summary>IsLight tells whether the board took the command (false for an unknown number).</summary>
        public TLight TurnOnLight(string lightNo)
        {
            return SwitchNumberedLight(lightNo, true);
        }

        /// <summary>IsLight tells whether the board took the command (false for an unknown number).</summary>
        public TLight TurnOffLight(string lightNo)
        {
            return SwitchNumberedLight(lightNo, false);
        }

        TLight SwitchNumberedLight(string lightNo, bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                if (lightNo == null || !HasLight(lightNo))
                {
                    return new TLight { IsLight = false };
                }
                if (on)
                {
                    litLights.Add(lightNo);
                    someoneInFront = true;
                }
                else if (litLights.Remove(lightNo))
                {
                    int box = PaperBoxAtLight(lightNo);
                    if (box > 0 && sheets[box - 1] > 0)
                    {
                        sheets[box - 1]--;
                        if (wasteInk < WasteInkCapacity)
                        {
                            wasteInk++;
                        }
                        OnSheetPrinted(box);
                    }
                    someoneInFront = litLights.Count > 0;
                }
                return new TLight { IsLight = true };
            }
        }

        public List<TPaper> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return PaperBoxes<TPaper>(sheets.Select(left => left > 0));
            }
        }

        public TBool IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                CheckOpen();
                return Answer(someoneInFront, "SomeoneStandFront=" + (someoneInFront ? 1 : 0));
            }
        }

        protected TBool ReadWasteInkFull()
        {
            lock (stateLock)
            {
                CheckOpen();
                return Answer(wasteInk >= WasteInkCapacity, "WasteInk=" + wasteInk + "/" + WasteInkCapacity);
            }
        }

        protected TBool ResetBoard()
        {
            lock (stateLock)
            {
                CheckOpen();
                RestoreStartState();
                return Answer(true, "Reset=1");
            }
        }
    }
}
