using System;
using System.Runtime.InteropServices;
using DgtElectronicBoardCpt;

namespace DgtBoard
{
    /// <summary>
    /// The host's part of the DGT board: prints what the board reports while a position, a clock
    /// message and a player's move pass through the driver.
    /// </summary>
    class Program : IDgtEvents
    {
        // The stand-in driver plays the board's own input (a player moving a piece).
        [DllImport("DGTEBDLL.DLL")]
        static extern int _DGTDLL_StandIn_Input(string callback, string data);

        int Print(string name, string data) { Console.WriteLine(name + ": " + data); return 0; }
        public int Scan(string data) { return Print("Scan", data); }
        public int NewStatus(string data) { return Print("Status", data); }
        public int NewResult(string data) { return Print("Result", data); }
        public int NewGame(string data) { return Print("NewGame", data); }
        public int WhiteMoveInput(string data) { return Print("WhiteMoveInput", data); }
        public int BlackMoveInput(string data) { return Print("BlackMoveInput", data); }
        public int WhiteMoveNow(string data) { return Print("WhiteMoveNow", data); }
        public int BlackMoveNow(string data) { return Print("BlackMoveNow", data); }
        public int StopSetupWTM(string data) { return Print("StopSetupWTM", data); }
        public int StopSetupBTM(string data) { return Print("StopSetupBTM", data); }
        public int StartSetup(string data) { return Print("StartSetup", data); }

        static void Main()
        {
            Program events = new Program();
            using (DgtElectronicBoard board = new DgtElectronicBoard())
            {
                board.AddEvents(events);
                board.WritePosition("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1");
                board.DisplayClockMessage("hello", 10);
                _DGTDLL_StandIn_Input("WhiteMoveInput", "e2e4");
                board.RemoveEvents(events);
                Console.WriteLine("Events removed; playing e7e5 reaches nobody: " +
                    _DGTDLL_StandIn_Input("BlackMoveInput", "e7e5"));
            }
        }
    }
}
