/*
 * Holds the shared chess vocabulary: an enum of pieces and several other option sets, plus static
 * converters between the Pieces enum and the single letters used in FEN and in move text. The
 * converters are plain switch tables with no state, so they can be called in any order. Any input
 * they do not recognise maps to Pieces.None or to a space character.
 */
namespace Lanrovik.General
{
    /// <summary>
    /// Acts only as a container: every member is a nested enum or a static method, so no instance
    /// is needed.
    /// </summary>
    public class Chess
    {
        #region Inner Types

        /// <summary>
        /// None is pinned to 0, so a default-initialised field of this type reads as None; the rest
        /// count up from NorthWest at 1 to All at 12.
        /// </summary>
        public enum CompassHeading
        {
            None = 0,
            NorthWest,
            NorthEast,
            SouthWest,
            SouthEast,
            North,
            South,
            East,
            West,
            SmallCenter,
            BigCenter,
            BiggerCenter,
            All,
        }

        /// <summary>
        /// Each value pairs a setting for the white side with one for the black side, covering all
        /// four combinations of GUI and ENG.
        /// </summary>
        public enum MoveGeneration
        {
            WhiteGUIvsBlackGUI,
            WhiteGUIvsBlackENG,
            WhiteENGvsBlackGUI,
            WhiteENGvsBlackENG
        }

        public enum Operation
        {
            None,
            MOVE,
            ADD,
            Delete
        }

        /// <summary>
        /// The twelve concrete pieces are numbered 1 to 12, white before black, each colour in
        /// king, queen, rook, bishop, knight, pawn order.
        /// </summary>
        public enum Pieces
        {
            /// <summary>
            /// None is the default value 0 and is what PieceFromFEN returns for any unrecognised
            /// character.
            /// </summary>
            None,
            WhiteKing,
            WhiteQueen,
            WhiteRook,
            WhiteBishop,
            WhiteKnight,
            WhitePawn,
            BlackKing,
            BlackQueen,
            BlackRook,
            BlackBishop,
            BlackKnight,
            BlackPawn,
            /// <summary>
            /// From here on the values are not single pieces, so PieceToFEN and PieceToNotation
            /// return a space for each of them.
            /// </summary>
            OpenHand,
            ClosedHand,
            Delete,
            AllKings,
            AllQueens,
            AllRooks,
            AllBishops,
            AllKnights,
            AllPawns,
            AllNonPawns,
            AllMinors,
            All
        }
        #endregion

        #region properties

        /// <summary>
        /// Reads one FEN board character, where uppercase means white and lowercase black. Digits,
        /// '/' and every other character fall through the switch and return None, so a caller
        /// walking a FEN rank must handle the empty-square counts itself. For example 'n' gives
        /// BlackKnight, while '3' gives None.
        /// </summary>
        public static Pieces PieceFromFEN(char piece)
        {
            Pieces ret = Pieces.None;
            switch (piece)
            {
                case 'K':
                    ret = Pieces.WhiteKing;
                    break;
                case 'Q':
                    ret = Pieces.WhiteQueen;
                    break;
                case 'R':
                    ret = Pieces.WhiteRook;
                    break;
                case 'B':
                    ret = Pieces.WhiteBishop;
                    break;
                case 'N':
                    ret = Pieces.WhiteKnight;
                    break;
                case 'P':
                    ret = Pieces.WhitePawn;
                    break;
                case 'k':
                    ret = Pieces.BlackKing;
                    break;
                case 'q':
                    ret = Pieces.BlackQueen;
                    break;
                case 'r':
                    ret = Pieces.BlackRook;
                    break;
                case 'b':
                    ret = Pieces.BlackBishop;
                    break;
                case 'n':
                    ret = Pieces.BlackKnight;
                    break;
                case 'p':
                    ret = Pieces.BlackPawn;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Inverse of PieceFromFEN for the twelve concrete pieces, so PieceFromFEN(PieceToFEN(p))
        /// returns p for each of them. None and the non-piece values return a space, and passing
        /// that space back to PieceFromFEN yields None.
        /// </summary>
        public static char PieceToFEN(Pieces piece)
        {
            char ret = ' ';
            switch (piece)
            {
                case Pieces.WhiteKing:
                    ret = 'K';
                    break;
                case Pieces.WhiteQueen:
                    ret = 'Q';
                    break;
                case Pieces.WhiteRook:
                    ret = 'R';
                    break;
                case Pieces.WhiteBishop:
                    ret = 'B';
                    break;
                case Pieces.WhiteKnight:
                    ret = 'N';
                    break;
                case Pieces.WhitePawn:
                    ret = 'P';
                    break;
                case Pieces.BlackKing:
                    ret = 'k';
                    break;
                case Pieces.BlackQueen:
                    ret = 'q';
                    break;
                case Pieces.BlackRook:
                    ret = 'r';
                    break;
                case Pieces.BlackBishop:
                    ret = 'b';
                    break;
                case Pieces.BlackKnight:
                    ret = 'n';
                    break;
                case Pieces.BlackPawn:
                    ret = 'p';
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gives the colour-free uppercase letter used in move text, so WhiteKnight and BlackKnight
        /// both give 'N'. Pawns give 'P' here, although ChessMove.ToString leaves a Piece of 'P'
        /// out when writing a move.
        /// </summary>
        public static char PieceToNotation(Pieces piece)
        {
            char ret = ' ';
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    ret = 'K';
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    ret = 'Q';
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    ret = 'R';
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    ret = 'B';
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    ret = 'N';
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    ret = 'P';
                    break;
            }
            return ret;
        }
        #endregion
    }
}
