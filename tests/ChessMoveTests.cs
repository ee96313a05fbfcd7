/*
 * Checks that ChessMove splits standard algebraic moves into piece, disambiguation, capture,
 * target, check, mate, promotion, castling and annotation, and that ToString rebuilds the text;
 * also checks Chess's conversions between Pieces values and FEN letters.
 */
using Lanrovik.General;
using Xunit;

namespace Tests
{
    public class ChessMoveTests
    {
        [Fact]
        public void ParseSplitsSanIntoItsPartsAndToStringWritesItBack()
        {
            ChessMove move = new ChessMove();
            // Qualify holds the disambiguating origin square b3, and Nags keeps the trailing
            // annotation !? as text.
            Assert.True(move.Parse("Nb3xc5+!?"));
            Assert.Equal('N', move.Piece);
            Assert.Equal("b3", move.Qualify);
            Assert.True(move.Capture);
            Assert.Equal("c5", move.Move);
            Assert.True(move.Check);
            Assert.False(move.Mate);
            Assert.Equal("!?", move.Nags);
            Assert.Equal("Nb3xc5+!?", move.ToString());

            // The same object is reused, so each Parse must reset the parts of the last move; a
            // pawn move has Piece 'P', and its Qualify is only the origin file.
            move.Parse("exd8=Q#");
            Assert.Equal('P', move.Piece);
            Assert.Equal("e", move.Qualify);
            Assert.Equal('Q', move.Promotion);
            Assert.True(move.Mate);
            Assert.Equal("exd8=Q#", move.ToString());

            // Castling written with zeros is accepted, and ToString writes it back with the letter
            // O.
            move.Parse("0-0-0");
            Assert.True(move.CastleQueenside);
            Assert.False(move.CastleKingside);
            Assert.Equal("O-O-O", move.ToString());
            move.Parse("O-O");
            Assert.True(move.CastleKingside);
            Assert.Equal("O-O", move.ToString());

            // Text before the move is skipped; text without a move is no move.
            Assert.True(move.Parse("12.e4"));
            Assert.Equal("e4", move.Move);
            // A failed parse returns false and leaves Move empty rather than keeping e4.
            Assert.False(move.Parse("resigns"));
            Assert.Equal("", move.Move);
        }

        [Fact]
        public void ParseKeepsTheMoveCounters()
        {
            ChessMove move = new ChessMove();
            move.FullMove = 12;
            move.HalfMove = 3;
            // Rd1 carries no counters, and Parse must not reset the values set before it.
            move.Parse("Rd1");
            Assert.Equal(12, move.FullMove);
            Assert.Equal(3, move.HalfMove);
        }

        [Fact]
        public void PiecesConvertToAndFromFenLetters()
        {
            // Upper-case letters are white pieces and lower-case ones black; each must survive the
            // round trip.
            foreach (char letter in "KQRBNPkqrbnp")
            {
                Assert.Equal(letter, Chess.PieceToFEN(Chess.PieceFromFEN(letter)));
            }
            Assert.Equal(Chess.Pieces.BlackKnight, Chess.PieceFromFEN('n'));
            // A letter that is no piece maps to None, a group such as AllKings writes a space, and
            // PieceToNotation gives the upper-case letter whatever the colour.
            Assert.Equal(Chess.Pieces.None, Chess.PieceFromFEN('3'));
            Assert.Equal(' ', Chess.PieceToFEN(Chess.Pieces.AllKings));
            Assert.Equal('N', Chess.PieceToNotation(Chess.Pieces.BlackKnight));
        }
    }
}
