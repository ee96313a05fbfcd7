/*
 * Checks that DgtElectronicBoard connects an IDgtEvents handler to the board driver. Input
 * injected through _DGTDLL_StandIn_Input must reach the matching handler method, and each board
 * command must come back through NewStatus with its arguments. After RemoveEvents or Dispose,
 * injected input must find no callback. Recorder logs every call as its name and data and returns
 * the running count, so the driver's return value shows which call was made, if any. Every test
 * registers its recorder and removes it in finally, because all tests share the driver's
 * callbacks.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DgtElectronicBoardCpt;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The board is driven through the stand-in driver, so the tests share its callbacks and run
    /// one after another.
    /// </summary>
    [Collection("DgtDriver")]
    public class DgtBoardTests
    {
        /// <summary>
        /// Returns what the registered handler returns, or -1 when no callback is registered, as
        /// the tests after removal expect.
        /// </summary>
        [DllImport("DGTEBDLL.DLL")]
        static extern int _DGTDLL_StandIn_Input(string callback, string data);

        class Recorder : IDgtEvents
        {
            public List<string> Calls = new List<string>();
            /// <summary>
            /// Returning the count lets a test match the driver's return value to the position of
            /// the call in Calls.
            /// </summary>
            int Log(string name, string data) { Calls.Add(name + " " + data); return Calls.Count; }
            public int Scan(string data) { return Log("Scan", data); }
            public int NewStatus(string data) { return Log("NewStatus", data); }
            public int NewResult(string data) { return Log("NewResult", data); }
            public int NewGame(string data) { return Log("NewGame", data); }
            public int WhiteMoveInput(string data) { return Log("WhiteMoveInput", data); }
            public int BlackMoveInput(string data) { return Log("BlackMoveInput", data); }
            public int WhiteMoveNow(string data) { return Log("WhiteMoveNow", data); }
            public int BlackMoveNow(string data) { return Log("BlackMoveNow", data); }
            public int StopSetupWTM(string data) { return Log("StopSetupWTM", data); }
            public int StopSetupBTM(string data) { return Log("StopSetupBTM", data); }
            public int StartSetup(string data) { return Log("StartSetup", data); }
        }

        [Fact]
        public void BoardInputReachesEachEvent()
        {
            DgtElectronicBoard board = new DgtElectronicBoard();
            Recorder recorder = new Recorder();
            board.AddEvents(recorder);
            try
            {
                // Each row gives the input name, its data and the handler expected to receive it;
                // the Status input arrives as NewStatus.
                string[,] inputs = {
                    { "Scan", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR", "Scan" },
                    { "Status", "ok", "NewStatus" },
                    { "NewGame", "1", "NewGame" },
                    { "WhiteMoveInput", "e2e4", "WhiteMoveInput" },
                    { "BlackMoveInput", "e7e5", "BlackMoveInput" },
                    { "WhiteMoveNow", "w", "WhiteMoveNow" },
                    { "BlackMoveNow", "b", "BlackMoveNow" },
                    { "StartSetup", "s", "StartSetup" },
                    { "StopSetupWTM", "8/8/8/8/8/8/8/8", "StopSetupWTM" },
                    { "StopSetupBTM", "8/8/8/8/8/8/8/K", "StopSetupBTM" },
                };
                for (int i = 0; i < inputs.GetLength(0); i++)
                {
                    // The i-th input is the (i + 1)-th call, so the returned count must be i + 1.
                    Assert.Equal(i + 1, _DGTDLL_StandIn_Input(inputs[i, 0], inputs[i, 1]));
                    Assert.Equal(inputs[i, 2] + " " + inputs[i, 1], recorder.Calls[i]);
                }
            }
            finally
            {
                board.RemoveEvents(recorder);
            }
        }

        [Fact]
        public void CommandsReachTheDriverWithTheirArguments()
        {
            DgtElectronicBoard board = new DgtElectronicBoard();
            Recorder recorder = new Recorder();
            board.AddEvents(recorder);
            try
            {
                // Commands are expected to report through NewStatus as their name followed by
                // their arguments: true becomes 1, and commands with no argument report 0.
                board.WritePosition("8/8/8/8/8/8/8/8 w - - 0 1");
                board.DisplayClockMessage("hello", 10);
                board.EndDisplay();
                board.SetAutoRotation(true);
                board.ShowDialog();
                board.HideDialog();
                Assert.Equal(new[] {
                    "NewStatus WritePosition 8/8/8/8/8/8/8/8 w - - 0 1",
                    "NewStatus DisplayClockMessage hello 10",
                    "NewStatus EndDisplay 0",
                    "NewStatus SetAutoRotation 1",
                    "NewStatus ShowDialog 0",
                    "NewStatus HideDialog 0" }, recorder.Calls);
            }
            finally
            {
                board.RemoveEvents(recorder);
            }
        }

        [Fact]
        public void RemoveEventsStopsEveryCallback()
        {
            DgtElectronicBoard board = new DgtElectronicBoard();
            Recorder recorder = new Recorder();
            board.AddEvents(recorder);
            board.RemoveEvents(recorder);
            // A move input and a setup input both get -1, so no handler of either kind stays
            // registered.
            Assert.Equal(-1, _DGTDLL_StandIn_Input("WhiteMoveInput", "e2e4"));
            Assert.Equal(-1, _DGTDLL_StandIn_Input("StopSetupBTM", "x"));
            // A command after removal reaches no handler either, which leaves Calls empty.
            board.WritePosition("8/8/8/8/8/8/8/8 w - - 0 1");
            Assert.Empty(recorder.Calls);
            // Removing null is expected to pass without throwing.
            board.RemoveEvents(null);
        }

        [Fact]
        public void DisposeUnregistersEveryCallback()
        {
            DgtElectronicBoard board = new DgtElectronicBoard();
            Recorder recorder = new Recorder();
            board.AddEvents(recorder);
            try
            {
                // Dispose alone must unregister every callback; the RemoveEvents in finally then
                // runs on a disposed board and must not throw either.
                board.Dispose();
                Assert.Equal(-1, _DGTDLL_StandIn_Input("Scan", "x"));
                Assert.Equal(-1, _DGTDLL_StandIn_Input("NewGame", "1"));
                Assert.Equal(-1, _DGTDLL_StandIn_Input("StopSetupBTM", "x"));
            }
            finally
            {
                board.RemoveEvents(recorder);
            }
        }
    }
}
