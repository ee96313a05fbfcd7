/*
 * Exercises the engine wrappers, the console reader, the command dispatcher and the analysis
 * table, against a real engine process and against fixed output. A Recorder is passed to each
 * wrapper as its event sink and logs every callback as "Name|text". Tests poll it with WaitFor,
 * which consumes the log up to the first match, so a series of waits checks that events arrive in
 * that order. The shared PlaysMovesAndAnalyses scenario starts, drives, stops and restarts the
 * engine, and always stops it at the end. It is run once through Xboard and once through UCIboard.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Lanrovik.Engines;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the real engine (phalanx) through the configuration that ships with Lanrovik.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Standard starting position in FEN, given to the engine through SetBoard.
        /// </summary>
        const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
        /// <summary>
        /// Matches a thinking line: optional leading blanks, four integers of which the second may
        /// be negative, then a non-blank token, as in " 5 -12 34 5678 e2e4".
        /// </summary>
        const string Thinking = @"^\s*\d+\s+-?\d+\s+\d+\s+\d+\s+\S";

        /// <summary>
        /// Implements every IChessEngineEvents callback the same way, so any event the engine
        /// raises lands in one ordered list.
        /// </summary>
        class Recorder : IChessEngineEvents
        {
            /// <summary>
            /// Shared between the engine's callbacks and the polling test thread, so every access
            /// is taken under a lock on the list itself.
            /// </summary>
            List<string> coEvents = new List<string>();

            void Log(string name, EventArgs e)
            {
                // The cast assumes every event carries ChessEventArgs. The stored entry is the
                // event name, a bar, then its Information text.
                lock (coEvents) coEvents.Add(name + "|" + ((ChessEventArgs)e).Information);
            }

            /// <summary> Waits a bounded time for an event whose text matches. </summary>
            public bool WaitFor(string name, string pattern, int seconds = 10)
            {
                // Polls every 20 ms until the deadline; with the default of 10 seconds that is at
                // most about 500 checks.
                for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(20))
                {
                    lock (coEvents)
                    {
                        // The pattern is applied only to the text after "name|". A pattern
                        // anchored with ^ therefore tests the start of the information, not the
                        // event name.
                        int found = coEvents.FindIndex(s => s.StartsWith(name + "|") && Regex.IsMatch(s.Substring(name.Length + 1), pattern));
                        if (found >= 0)
                        {
                            // Drops the match and everything logged before it, so the next wait
                            // sees only later events and one event cannot satisfy two waits.
                            coEvents.RemoveRange(0, found + 1);
                            return true;
                        }
                    }
                }
                // Returns false rather than throwing, so the caller's Assert can name the step
                // that timed out.
                return false;
            }

            public void MakeMove(object sender, EventArgs e) { Log("MakeMove", e); }
            public void Analysis(object sender, EventArgs e) { Log("Analysis", e); }
            public void Information(object sender, EventArgs e) { Log("Information", e); }
            public void Error(object sender, EventArgs e) { Log("Error", e); }
            public void IllegalMove(object sender, EventArgs e) { Log("IllegalMove", e); }
            public void Results(object sender, EventArgs e) { Log("Results", e); }
            public void OfferDraw(object sender, EventArgs e) { Log("OfferDraw", e); }
            public void TellOpponent(object sender, EventArgs e) { Log("TellOpponent", e); }
            public void TellOthers(object sender, EventArgs e) { Log("TellOthers", e); }
            public void TellAll(object sender, EventArgs e) { Log("TellAll", e); }
            public void TellUser(object sender, EventArgs e) { Log("TellUser", e); }
            public void TellUserError(object sender, EventArgs e) { Log("TellUserError", e); }
            public void TellIcs(object sender, EventArgs e) { Log("TellIcs", e); }
            public void TellIcsNoAlias(object sender, EventArgs e) { Log("TellIcsNoAlias", e); }
            public void AskUser(object sender, EventArgs e) { Log("AskUser", e); }
        }

        /// <summary>
        /// Runs one scenario against any IChessEngine: an illegal move, pondering, a reply move,
        /// force mode, analysis on and off, a stop and start, and a quit sent as a command followed
        /// by a restart.
        /// </summary>
        static void PlaysMovesAndAnalyses(IChessEngine engine, Recorder recorder)
        {
            try
            {
                engine.Start();
                Assert.True(engine.IsRunning());
                engine.NewGame();
                engine.SetBoard(Start);
                // e2e5 is not a legal pawn move from the start position, so the engine is expected
                // to report an illegal move.
                engine.Move("e2e5");
                Assert.True(recorder.WaitFor("IllegalMove", "^Illegal move"), "IllegalMove");
                // Pondering is switched on and off; the engine thinks two seconds a move, and Force
                // leaves it playing neither side.
                engine.Ponder(true);
                Assert.True(recorder.WaitFor("Information", "^pondering on"), "pondering on");
                engine.Move("e2e4");
                // The reply must be a bare coordinate move such as "e7e5"; the $ anchor rejects
                // any trailing text.
                Assert.True(recorder.WaitFor("MakeMove", "^[a-h][1-8][a-h][1-8]$"), "MakeMove");
                engine.Force();
                Assert.True(recorder.WaitFor("Information", "^you play both"), "force");
                engine.Ponder(false);
                Assert.True(recorder.WaitFor("Information", "^pondering off"), "pondering off");

                engine.Analyze(true);
                Assert.True(engine.IsAnalyzing());
                Assert.True(recorder.WaitFor("Analysis", Thinking), "Analysis");
                engine.Analyze(false);
                Assert.False(engine.IsAnalyzing());
                // Turning analysis off is expected to switch posting off too, which the engine
                // confirms with an information line.
                Assert.True(recorder.WaitFor("Information", "^post off"), "nopost");

                engine.Stop();
                Assert.False(engine.IsRunning());
                engine.Start();
                Assert.True(engine.IsRunning());

                // The engine quits on its own while analysing; once started again it analyses anew.
                engine.Analyze(true);
                Assert.True(recorder.WaitFor("Analysis", Thinking), "Analysis before quit");
                // Move sends "quit" as raw text, so the engine process exits by itself rather than
                // through Stop.
                engine.Move("quit");
                // Waits up to 250 × 20 ms = 5 seconds for the wrapper to notice that the process
                // has ended.
                for (int i = 0; i < 250 && engine.IsRunning(); i++) Thread.Sleep(20);
                Assert.False(engine.IsRunning());
                Assert.True(recorder.WaitFor("Information", "^Good bye"), "Good bye");
                // Stop is still called on an engine that has already exited, so the wrapper is
                // reset before Start begins a new process.
                engine.Stop();
                engine.Start();
                engine.Analyze(true);
                Assert.True(recorder.WaitFor("Analysis", Thinking), "Analysis after a restart");
            }
            finally
            {
                // Runs even when an assertion fails, so no engine process is left running after
                // the test.
                engine.Stop();
            }
        }

        [Fact]
        public void XboardPlaysAndAnalysesWithTheConfiguredEngine()
        {
            Recorder recorder = new Recorder();
            PlaysMovesAndAnalyses(new Xboard(recorder, true), recorder);
        }

        [Fact]
        public void UCIboardPlaysAndAnalysesFromItsOwnPath()
        {
            Recorder recorder = new Recorder();
            UCIboard engine = new UCIboard(recorder, true);
            // The UCI wrapper is expected to take its engine path from its own configuration, not
            // from the caller.
            Assert.Equal("/usr/games/phalanx", engine.Filename);
            PlaysMovesAndAnalyses(engine, recorder);
        }

        [Fact]
        public void ConsoleReaderEndsWithTheOutputOfAnEndedProcess()
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            // The shell prints "one:two" and a newline, then exits.
            process.StartInfo = new System.Diagnostics.ProcessStartInfo("/bin/sh", "-c \"echo one:two\"");
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            // The process has exited before the reader is created, so the test checks that output
            // already buffered is still read.
            process.WaitForExit();
            ConsoleReader reader = new ConsoleReader(process);
            object[] values = new object[1];
            List<string> chunks = new List<string>();
            // Allows at most five reads, so the loop ends even if Read never returns false.
            for (int i = 0; i < 5 && reader.Read(); i++)
            {
                reader.GetValues(values);
                chunks.Add((string)values[0]);
            }
            // The reader is expected to cut its output after the colon, giving "one:" and "two\n"
            // as two chunks.
            Assert.Equal(new[] { "one:", "two\n" }, chunks);
        }

        [Fact]
        public void UnmatchedOutputIsInformationAndAddCommandKnowsTheSections()
        {
            Recorder recorder = new Recorder();
            Xboard engine = new Xboard(recorder, true);
            // Text that matches no command is still accepted and is raised as an Information
            // event.
            Assert.True(engine.processRow(null, new object[] { "Thinking about nothing\n" }));
            Assert.True(recorder.WaitFor("Information", "^Thinking about nothing"), "Information");
            // A line starting with "tellics" is raised as TellIcs, with the prefix and the
            // following blank removed.
            engine.processRow(null, new object[] { "tellics set 1 engine\n" });
            Assert.True(recorder.WaitFor("TellIcs", "^set 1 engine"), "TellIcs");

            // AddCommand is expected to accept a pattern for EngineMove and refuse one for
            // EngineTellOpponent. The new EngineMove pattern then turns "play g8f6" into a
            // MakeMove carrying the captured move.
            Assert.True(engine.AddCommand("EngineMove", "^play (\\S+)"));
            Assert.False(engine.AddCommand("EngineTellOpponent", "^tell (.*)"));
            engine.processRow(null, new object[] { "play g8f6\n" });
            Assert.True(recorder.WaitFor("MakeMove", "^g8f6$"), "MakeMove");
        }

        [Fact]
        public void CommandManagerHandsAChunkToTheFirstMatchingCommand()
        {
            List<string> handled = new List<string>();
            CommandManager manager = new CommandManager(this);
            // The three patterns overlap: "move e2e4" matches all three, "move" matches only the
            // second and third, and "quit" matches none.
            manager.Add(new Command("^move (\\S+)", RegexOptions.None, true, (s, e) => handled.Add("first " + ((ChessEventArgs)e).Information)));
            manager.Add(new Command("^move", RegexOptions.None, false, (s, e) => handled.Add("second " + ((ChessEventArgs)e).Information)));
            manager.Add(new Command("^mo", RegexOptions.None, false, (s, e) => handled.Add("third " + ((ChessEventArgs)e).Information)));
            // Only the first matching command is called. "move e2e4" reaches the first handler
            // with the captured "e2e4", and the other two never see it.
            Assert.True(manager.Process("move e2e4"));
            // With no move after it the first pattern fails, so the second handler receives the
            // whole text "move" and the third is again skipped.
            Assert.True(manager.Process("move"));
            // Process returns false when no command matches, and it calls no handler.
            Assert.False(manager.Process("quit"));
            Assert.Equal(new[] { "first e2e4", "second move" }, handled);
        }

        [Fact]
        public void CraftyAnalysisKeepsFiltersAndDisplaysTheLines()
        {
            TextBox box = new TextBox();
            box.Multiline = true;
            CraftyAnalysis analysis = new CraftyAnalysis(box);
            DataTable table = analysis.AnalysisData;
            // Text that is not an analysis line is rejected and adds no row.
            Assert.False(analysis.Add("interrupted"));
            // The columns are ply, score, time, nodes and line. The score 35 is stored as 0.35.
            Assert.True(analysis.Add(" 12     35    84   773564  Ng1-f3  Nb8-c6"));
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(0.35, (double)table.Rows[0]["score"], 6);

            // Black to move: an identical line is replaced only by a lower score.
            Assert.True(analysis.Add(" 13     50   120   900000  Ng1-f3  Nb8-c6"));
            // The higher score 0.50 did not replace the stored 0.35, even though Add returned
            // true.
            Assert.Equal(0.35, (double)table.Rows[0]["score"], 6);
            // The same line with 20 is lower than 35, so it replaces the row's score and its ply
            // becomes "13".
            analysis.Add(" 13     20   120   900000  Ng1-f3  Nb8-c6");
            Assert.Equal(0.20, (double)table.Rows[0]["score"], 6);
            Assert.Equal("13", table.Rows[0]["ply"]);

            // A line that continues a stored one updates its row; another line is added.
            analysis.Add(" 14     27   280  2805423  Ng1-f3  Nb8-c6  Bf1-b5");
            // "Ng1-f3  Nb8-c6  Bf1-b5" starts with the stored line, so that row is updated instead
            // of a new one being added.
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Ng1-f3  Nb8-c6  Bf1-b5", table.Rows[0]["line"]);
            // Lines that continue no stored row are added, which gives three rows.
            analysis.Add(" 14    -40   300  2900000  d2-d4  d7-d5");
            analysis.Add(" 14     10   310  3000000  c2-c4  e7-e5");
            Assert.Equal(3, table.Rows.Count);

            analysis.IsSorting = true;
            // With sorting on and a maximum of 2, DisplayAnalysis writes the lowest scores first:
            // -0.40 (d2-d4), then 0.10 (c2-c4). The row at 0.27 is left out.
            analysis.Maximum = 2;
            analysis.DisplayAnalysis();
            // Each displayed row is one text-box line, ending in a tab and the moves.
            string[] lines = box.Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("\td2-d4  d7-d5", lines[0]);
            Assert.EndsWith("\tc2-c4  e7-e5", lines[1]);
        }
    }
}
