/*
 * Checks the move validator on legal and illegal moves, given either as SAN or as piece and
 * squares. It also covers castling, en passant, promotion, check, mate, stalemate, and reading and
 * writing FEN. Game builds a validator from a FEN and can hook one Recorder to both event
 * interfaces. The Recorder logs every callback and answers promotion questions with PromoteTo. Bit
 * maps a square name to the index used by the BitArrays that Attacks and Moves return.
 */
using System.Collections;
using System.Collections.Generic;
using Lanrovik.General;
using Lanrovik.Validation;
using Xunit;
using static Lanrovik.General.Chess;

namespace Tests
{
    public class ValidationTests
    {
        const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

        /// <summary>
        /// Receives both the rule events and the board-drawing events in one list, so tests can
        /// check their relative order.
        /// </summary>
        class Recorder : IValidationEvents, IValidationUIEvents
        {
            public List<string> Events = new List<string>();
            /// <summary>
            /// Piece written back through Promotion; it stays None until a test sets another.
            /// </summary>
            public Pieces PromoteTo = Pieces.None;
            public void Promotion(bool color, string square, ref Pieces piece) { Events.Add("Promotion " + square); piece = PromoteTo; }
            public void KingIsMated() { Events.Add("Mated"); }
            public void KingIsStaleMated() { Events.Add("StaleMated"); }
            public void KingIsInCheck() { Events.Add("Check"); }
            public void KingIsFree() { Events.Add("Free"); }
            public void BeforeMove(Pieces piece, string from, string to) { Events.Add("Before " + from + to); }
            public void AfterMove(Pieces piece, string from, string to) { Events.Add("After " + from + to); }
            /// <summary>
            /// Logged as operation, from, to and piece, so an empty square gives two blanks, as in
            /// "Delete d5  None".
            /// </summary>
            public void UpdateBoard(Operation op, string from, string to, Pieces piece) { Events.Add(op + " " + from + " " + to + " " + piece); }
            public void RedrawBoard() { Events.Add("Redraw"); }
        }

        static StandardValidation Game(string fen, Recorder recorder)
        {
            StandardValidation validation = new StandardValidation();
            // The FEN is set before the events are added, so setting up the position is never
            // recorded.
            validation.FenNotation = fen;
            if (recorder != null)
            {
                // Both casts are needed because the recorder implements two interfaces and
                // AddEvents is given each one.
                validation.AddEvents((IValidationEvents)recorder);
                validation.AddEvents((IValidationUIEvents)recorder);
            }
            return validation;
        }

        static int Bit(string square)
        {
            // s counts squares from a1 along each rank: a1 is 0, h1 is 7 and a2 is 8.
            int s = (square[0] - 'a') + 8 * (square[1] - '1');
            // Mirrors the file inside its rank. g1 gives s = 6 and 0 + 7 − 6 = 1; a3 gives s = 16
            // and 16 + 7 − 0 = 23.
            return 8 * (s / 8) + 7 - s % 8;
        }

        [Fact]
        public void PlaysAGameBySanAndBySquaresWithNotationAndEvents()
        {
            Recorder recorder = new Recorder();
            StandardValidation validation = Game(Start, recorder);
            Assert.True(validation.Move("e4"));
            // One move raises, in order: before the move, the king-state event, the board update,
            // a redraw, and after the move.
            Assert.Equal(new[] { "Before e2e4", "Free", "MOVE e2 e4 None", "Redraw", "After e2e4" }, recorder.Events);
            Assert.True(validation.Move(Pieces.BlackPawn, "e7", "e5"));
            Assert.True(validation.Move("Bc4"));
            Assert.Equal("Bc4", validation.Notation);
            // FullNotation puts the move number in front: "2." for white and "2..." for black.
            Assert.Equal("2.Bc4", validation.FullNotation);
            // The bishop move raises the half-move clock to 1. The full move number is 2, and
            // black is to move.
            Assert.Equal("rnbqkbnr/pppp1ppp/8/4p3/2B1P3/8/PPPP1PPP/RNBQK1NR b KQkq - 1 2", validation.FenNotation);
            Assert.True(validation.Move("Nc6"));
            Assert.Equal("2...Nc6", validation.FullNotation);
            Assert.True(validation.Move("Qh5"));
            Assert.True(validation.Move("Nf6"));
            recorder.Events.Clear();
            Assert.True(validation.Move("Qxf7"));
            // Mate is written with # in the notation and reported through KingIsMated.
            Assert.Equal("Qxf7#", validation.Notation);
            Assert.Equal("4.Qxf7#", validation.FullNotation);
            Assert.Contains("Mated", recorder.Events);

            // A new board starts with white to move, and moves keep every rotated board in step
            // with the same position set by FEN.
            validation.NewBoard();
            Assert.True(validation.Move("e4"));
            // A validator built afresh from the resulting FEN must hold the same rotated board as
            // the one updated move by move.
            Assert.Equal(Game(validation.FenNotation, null).GetPosition(true).RotatedL90, validation.GetPosition(true).RotatedL90);
        }

        [Fact]
        public void IllegalMovesAreRefused()
        {
            StandardValidation validation = Game(Start, null);
            Assert.False(validation.Move(Pieces.WhiteRook, "a1", "a2"));   // own piece on the target
            Assert.False(validation.Move(Pieces.WhiteBishop, "f1", "c4")); // blocked path
            Assert.False(validation.Move(Pieces.WhiteKnight, "g1", "g3"));  // not a knight's move
            Assert.False(validation.Move(Pieces.BlackPawn, "e7", "e5"));   // not black's turn
            Assert.False(validation.Move("Ba6"));
            // Every refused move leaves the position exactly as it was.
            Assert.Equal(Start, validation.FenNotation);

            // The knight on d2 is pinned by the bishop on a5.
            validation.FenNotation = "4k3/8/8/b7/8/8/3N4/4K3 w - - 0 1";
            Assert.False(validation.Move(Pieces.WhiteKnight, "d2", "f3"));
            // The same pinned move is also refused when given as SAN.
            Assert.False(validation.Move("Nf3"));
            // In check from the rook, a move that leaves the king in check is refused.
            validation.FenNotation = "4k3/8/8/8/8/8/P7/r3K3 w - - 0 1";
            // The rook on a1 gives check along the first rank. A pawn move does not end the check;
            // the king step does.
            Assert.False(validation.Move(Pieces.WhitePawn, "a2", "a3"));
            Assert.True(validation.Move(Pieces.WhiteKing, "e1", "e2"));
        }

        [Fact]
        public void CastlesBothWaysUnlessInOrThroughCheckOrAfterTheRightIsLost()
        {
            Recorder recorder = new Recorder();
            StandardValidation validation = Game("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", recorder);
            // Short castling also moves the rook, which is reported as its own board update from
            // h1 to f1.
            Assert.True(validation.Move("O-O"));
            Assert.Contains("MOVE h1 f1 None", recorder.Events);
            Assert.True(validation.Move("O-O-O"));
            // After both sides castle, all rights are gone; the half-move clock is 2, and it is
            // move 2 with white to play.
            Assert.Equal("2kr3r/8/8/8/8/8/8/R4RK1 w - - 2 2", validation.FenNotation);

            validation.FenNotation = "4r3/8/8/8/8/8/8/R3K2R w KQ - 0 1";    // in check
            Assert.False(validation.Move(Pieces.WhiteKing, "e1", "g1"));
            validation.FenNotation = "5r2/8/8/8/8/8/8/R3K2R w KQ - 0 1";    // through check
            Assert.False(validation.Move(Pieces.WhiteKing, "e1", "g1"));
            // Long castling is still allowed, because only f1 is attacked and the king does not
            // cross it on the queen side.
            Assert.True(validation.Move("O-O-O"));

            validation.FenNotation = "4k3/8/8/8/8/8/8/R3K2R w KQ - 0 1";
            Assert.True(validation.Move("Ke2"));
            Assert.True(validation.Move("Kd7"));
            Assert.True(validation.Move("Ke1"));
            Assert.True(validation.Move("Ke8"));
            // The king is back on e1, but its earlier move lost the castling rights, so e1g1 is
            // refused. Four quiet half-moves give " w - - 4 3".
            Assert.False(validation.Move(Pieces.WhiteKing, "e1", "g1"));
            Assert.EndsWith(" w - - 4 3", validation.FenNotation);

            validation.FenNotation = "4k3/8/8/8/8/8/8/R3K2R w KQ - 0 1";
            Assert.True(validation.Move("Rh2"));
            // Moving the h1 rook removes only the king-side right, leaving Q.
            Assert.EndsWith(" b Q - 1 1", validation.FenNotation);
        }

        [Fact]
        public void CapturesEnPassantAndPromotes()
        {
            Recorder recorder = new Recorder();
            StandardValidation validation = Game(Start, recorder);
            foreach (string move in new[] { "e4", "a6", "e5", "d5" })
                Assert.True(validation.Move(move));
            // The double step d7-d5 beside the pawn on e5 puts d6 in the en passant field.
            Assert.Equal("rnbqkbnr/1pp1pppp/p7/3pP3/8/8/PPPP1PPP/RNBQKBNR w KQkq d6 0 3", validation.FenNotation);
            recorder.Events.Clear();
            Assert.True(validation.Move("exd6"));
            Assert.Equal("exd6", validation.Notation);
            // The captured pawn stands on d5, not on the target d6, so it is removed by its own
            // Delete update.
            Assert.Contains("Delete d5  None", recorder.Events);
            Assert.Equal("rnbqkbnr/1pp1pppp/p2P4/8/8/8/PPPP1PPP/RNBQKBNR b KQkq - 0 3", validation.FenNotation);

            validation.FenNotation = "8/P7/8/8/8/8/8/2k1K3 w - - 0 1";
            Assert.True(validation.Move("a8=Q"));
            Assert.Equal("a8=Q", validation.Notation);
            Assert.Equal("Q7/8/8/8/8/8/8/2k1K3 b - - 0 1", validation.FenNotation);

            validation.FenNotation = "8/P7/8/8/8/8/8/2k1K3 w - - 0 1";
            recorder.PromoteTo = Pieces.WhiteKnight;
            // Moved by squares, the piece is asked for through Promotion, which the recorder
            // answers with a knight.
            Assert.True(validation.Move(Pieces.WhitePawn, "a7", "a8"));
            Assert.Contains("Promotion a8", recorder.Events);
            Assert.Equal("N7/8/8/8/8/8/8/2k1K3 b - - 0 1", validation.FenNotation);

            // A refused promotion leaves nothing behind for the next move.
            validation.FenNotation = "8/P7/8/8/8/8/8/2k1K3 w - - 0 1";
            // No pawn can reach b8, so the move is refused.
            Assert.False(validation.Move("b8=Q"));
            Assert.True(validation.Move(Pieces.WhiteKing, "e1", "e2"));
            // The king move afterwards is an ordinary move: the pawn stays on a7 and nothing
            // promotes.
            Assert.Equal("8/P7/8/8/8/8/4K3/2k5 b - - 1 1", validation.FenNotation);
        }

        [Fact]
        public void ReportsCheckAndStalemate()
        {
            Recorder recorder = new Recorder();
            StandardValidation validation = Game("4k3/8/8/8/8/8/8/R3K3 w - - 0 1", recorder);
            Assert.True(validation.Move("Ra8"));
            // A checking move gets + in its notation and raises KingIsInCheck.
            Assert.Equal("Ra8+", validation.Notation);
            Assert.Contains("Check", recorder.Events);

            recorder.Events.Clear();
            validation.FenNotation = "7k/8/5Q2/8/8/8/8/K7 w - - 0 1";
            // The queen on f7 covers g7, g8 and h7, and black has no other piece, so it is
            // stalemate.
            Assert.True(validation.Move("Qf7"));
            Assert.Contains("StaleMated", recorder.Events);

            // Stalemate with pieces that only their own pieces block.
            recorder.Events.Clear();
            validation.FenNotation = "6bk/5p1p/5P1P/8/8/8/8/K7 w - - 0 1";
            // Black's pawns are blocked by white pawns, the bishop is hemmed in by its own pawns,
            // and g7 is covered by both white pawns, so black has no move.
            Assert.True(validation.Move("Ka2"));
            Assert.Contains("StaleMated", recorder.Events);
            // No stalemate while the pinned rook can still move along the pin.
            recorder.Events.Clear();
            validation.FenNotation = "7k/7r/8/8/8/8/8/K5RR w - - 0 1";
            // The h7 rook is pinned by the h1 rook but can still move along the h-file. No
            // stalemate and no check are reported.
            Assert.True(validation.Move("Ka2"));
            Assert.Equal(new[] { "Before a1a2", "Free", "MOVE a1 a2 None", "Redraw", "After a1a2" }, recorder.Events);
            // No mate while the checking pawn can be taken en passant by the first of two pawns.
            recorder.Events.Clear();
            validation.FenNotation = "7k/3p4/2p5/4P3/4K3/8/2n4P/3r1r2 b - - 0 1";
            // d7-d5 gives check to the king on e4 from d5.
            Assert.True(validation.Move("d5"));
            Assert.Equal("d5+", validation.Notation);
            // The checking pawn can be taken en passant, so the position is not mate and exd6 is
            // legal.
            Assert.True(validation.Move("exd6"));
        }

        [Fact]
        public void FenSetsAndGetsThePosition()
        {
            StandardValidation validation = Game("r3k2r/pp3ppp/8/8/8/8/PP3PPP/R3K2R b Kq - 7 23", null);
            // The placement, side to move, castling rights and both counters come back unchanged.
            Assert.Equal("r3k2r/pp3ppp/8/8/8/8/PP3PPP/R3K2R b Kq - 7 23", validation.FenNotation);
            validation.FenFormat = "FilterNotation";
            // FilterNotation writes only the piece placement.
            Assert.Equal("r3k2r/pp3ppp/8/8/8/8/PP3PPP/R3K2R", validation.FenNotation);
            // Restores the full format for the rest of the test.
            validation.FenFormat = "ImageNotation";

            // The en passant square is written only beside an enemy pawn.
            validation.FenNotation = "4k3/8/8/8/5p2/8/4P3/4K3 w - - 0 1";
            Assert.True(validation.Move("e4"));
            // e3 is written because the black pawn on f4 can take en passant.
            Assert.Equal("4k3/8/8/8/4Pp2/8/8/4K3 b - e3 0 1", validation.FenNotation);
            Assert.True(validation.Move("fxe3"));
            // After the en passant capture the field is empty again, and black's move completes
            // move 1.
            Assert.Equal("4k3/8/8/8/8/4p3/8/4K3 w - - 0 2", validation.FenNotation);

            validation.FenNotation = "8/8/8/8/8/8/8/8 w ----";
            // A shortened FEN is accepted and written back with the default castling, en passant
            // and counter fields.
            Assert.Equal("8/8/8/8/8/8/8/8 w - - 0 1", validation.FenNotation);
        }

        [Fact]
        public void AttacksAndMovesGiveSquaresAsBitArrays()
        {
            StandardValidation validation = Game(Start, null);
            BitArray white = validation.Attacks(true);
            // One bit per square, indexed as Bit gives.
            Assert.Equal(64, white.Length);
            // a3 is covered by the b2 pawn and the b1 knight; no white piece attacks e4.
            Assert.True(white[Bit("a3")]);
            Assert.True(white[Bit("f3")]);
            Assert.False(white[Bit("e4")]);
            // h6 is covered by the g7 pawn and the g8 knight; h3 is beyond black's reach.
            Assert.True(validation.Attacks(false)[Bit("h6")]);
            Assert.False(validation.Attacks(false)[Bit("h3")]);

            // 6 is g1 when squares are counted from a1 along each rank.
            BitArray knight = validation.Moves(Pieces.WhiteKnight, 6);     // g1
            List<int> squares = new List<int>();
            for (int i = 0; i < 64; i++) if (knight[i]) squares.Add(i);
            // The knight's targets come out in index order: Bit("e2") = 8 + 7 − 4 = 11, Bit("h3")
            // = 16 + 7 − 7 = 16, Bit("f3") = 16 + 7 − 5 = 18.
            Assert.Equal(new[] { Bit("e2"), Bit("h3"), Bit("f3") }, squares.ToArray());
        }
    }
}
