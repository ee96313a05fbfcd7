/*
 * Parses one move in algebraic notation into separate fields and writes those fields back out as
 * text. Parse runs a single regular expression, blanks the previous move, then copies each
 * captured group into a field, so the fields describe only the latest call. ToString rebuilds the
 * move from those fields in a normalised form; 'O-O', 'o-o' and '0-0' all come back as 'O-O'.
 * FullMove and HalfMove survive ClearMove and are reset only by Clear.
 */
namespace Lanrovik.General
{
    using System.Windows.Forms;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This class stores a single move in my own format.
    /// </summary>
    public class ChessMove
    {
        /// <summary>
        /// Values for SideToMove: true means white, false black.
        /// </summary>
        public const bool WHITE = true;
        public const bool BLACK = false;

        /// <summary>
        /// Capture group numbers in coMoves, counted by opening parenthesis; the lookahead is not a
        /// capturing group, so group 1 is queenside castling. Reordering or adding a capturing
        /// group in the pattern shifts every number after it.
        /// </summary>
        const int _CASTLE_Q = 1;
        const int _CASTLE_K = 2;
        const int _PIECE = 3;
        const int _PIECEX = 4;
        /// <summary>
        /// Group 5 is a from-file, from-rank or both followed by 'x', as in the 'b3x' of 'Nb3xc5'.
        /// </summary>
        const int _QUALIFIEDX = 5;
        /// <summary>
        /// Groups 6 and 7 both look like squares: when one square is written, the greedy group 6
        /// takes it and group 7 stays empty, while 'Nbd7' puts 'b' in group 6 and 'd7' in group 7.
        /// </summary>
        const int _MOVEA = 6;
        const int _MOVEB = 7;
        const int _PROMOTE = 8;
        const int _CHECK = 9;        
        const int _NAGS = 10;

        // Our move's properties.
        public bool SideToMove;
        public bool Mate;
        public bool Check;
        public bool Capture;
        public bool CastleKingside;
        public bool CastleQueenside;
        public int FullMove;
        public int HalfMove;
        /// <summary>
        /// Annotation marks such as '!' or '?!', copied unchanged from the end of the move; empty
        /// when there are none.
        /// </summary>
        public string Nags;
        /// <summary>
        /// Destination square such as 'c5'; stays empty for castling.
        /// </summary>
        public string Move;
        /// <summary>
        /// Promoted-to piece letter, or a space when the move has no promotion.
        /// </summary>
        public char Promotion;
        /// <summary>
        /// Uppercase piece letter; Parse sets 'P' whenever no letter is written, castling included.
        /// </summary>
        public char Piece;
        /// <summary>
        /// The from-file, rank or square that singles out the moving piece, stored without its 'x'.
        /// </summary>
        public string Qualify;
        public Chess.Pieces Captured;

        Regex coMoves;

        public ChessMove()
        {
            // Queenside castling is tried before kingside so "O-O-O" is not read as "O-O". Every
            // group is optional; the lookahead lets a match start only where castling or a move
            // that reaches a square begins, so text before the move, such as "12.", is skipped.
            coMoves = new Regex(
                "(?=[Oo0]-[Oo0]|[KQRBNa-h1-8x]*[a-h][1-8])" +
                "([Oo0]-[Oo0]-[Oo0])?([Oo0]-[Oo0])?" +
                "([KQRBN]?)(x)?([a-h]?[1-8]?x)?([a-h]?[1-8]?)([a-h][1-8])?" +
                "(=[QRBN])?([+#])?([!?]*)?", RegexOptions.Compiled);

            // Clear sets the counters and blanks the move, so a new object reads as white to move
            // on move 1.
            Clear();
        }

        public void switchColor()
        {
            SideToMove = !SideToMove;
        }

        public void Clear()
        {
            // Counters start at the values of a game's first move; ClearMove leaves them alone, so
            // they survive every Parse.
            FullMove = 1;
            HalfMove = 0;
            ClearMove();
        }

        /// <summary>
        /// Blanks the move and side-to-move properties.
        /// </summary>
        public void ClearMove()
        {
            // The side is reset here too, so each Parse call leaves SideToMove as WHITE and any
            // switchColor only lasts until the next Parse.
            SideToMove = WHITE;
            Mate = false;
            Check = false;
            Capture = false;
            Nags = "";
            Move = "";
            Promotion = ' ';
            Piece = ' ';
            Qualify = "";
            CastleKingside = false;
            CastleQueenside = false;
        }

        /// <summary>
        /// This function parses the chess move into its basic components.
        /// </summary>
        /// <param name="chessmove">This is a single move in chess descriptive notation. e.g. Nb3xc5.</param>
        public bool Parse(string chessmove)
        {
            // Match stops at the first place the lookahead accepts, so only the first move in the
            // text is read: for '12. e4 e5' the fields describe 'e4'.
            Match match = coMoves.Match(chessmove);

            // Text that holds no move leaves a blank move behind, not the previous one.
            ClearMove();
            if (match.Success)
            {                

                if (match.Groups[_CASTLE_K].Length > 0)
                {
                    CastleKingside = true;
                }

                if (match.Groups[_CASTLE_Q].Length > 0)
                {
                    CastleQueenside = true;
                }

                // When both square groups are filled, group 7 is the destination and group 6 the
                // qualifier; otherwise group 6 alone is the destination.
                if (match.Groups[_MOVEB].Length > 0)
                {
                    Move = match.Groups[_MOVEB].ToString();
                    Qualify = match.Groups[_MOVEA].ToString();
                }
                else if(match.Groups[_MOVEA].Length > 0)
                {
                    Move = match.Groups[_MOVEA].ToString();
                }

                if (match.Groups[_PIECE].Length > 0)
                {
                    // Group 4 is read only here, so an 'x' directly after a piece letter, as in
                    // 'Nxe5', marks a capture.
                    Piece = match.Groups[_PIECE].ToString()[0];
                    if (match.Groups[_PIECEX].Length > 0)
                    {
                        Capture = true;
                    }
                }
                else
                {
                    Piece = 'P';
                }

                // This later step overwrites any Qualify taken from group 6 and cuts off the 'x'
                // that always ends group 5, so 'b3x' becomes 'b3'.
                if (match.Groups[_QUALIFIEDX].Length > 0)
                {
                    Qualify = match.Groups[_QUALIFIEDX].ToString();
                    Qualify = Qualify.Substring(0,Qualify.Length -1);
                    Capture = true;
                }

                if (match.Groups[_PROMOTE].Length > 0)
                {
                    // Index 1 skips the '=' of a group such as '=Q'.
                    Promotion = match.Groups[_PROMOTE].ToString()[1];
                }

                if (match.Groups[_CHECK].Length > 0)
                {
                    // Group 9 holds one character, so at most one of Check and Mate becomes true.
                    Check = (match.Groups[_CHECK].ToString()[0] == '+');
                    Mate = (match.Groups[_CHECK].ToString()[0] == '#');
                }

                Nags = match.Groups[_NAGS].ToString();
            }

            // False means no move was found and every move field is left blank.
            return match.Success;
        }

        /// <summary>
        /// Builds the text in a fixed order: piece letter, qualifier, 'x', square, promotion, then
        /// check or mate and annotations, so a parsed 'Nb3xc5+!' comes back unchanged.
        /// </summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();

            // Queenside is tested first, and either castle replaces the piece, square and
            // promotion parts.
            if (CastleQueenside)
            {
                ret.Append("O-O-O");
            }
            else if (CastleKingside)
            {
                ret.Append("O-O");
            }
            else
            {
                // Pawns are written without a letter, so a parsed 'exd5' comes back as 'exd5'.
                if (Piece != 'P')
                {
                    ret.Append(Piece);
                }
                if (Qualify.Length > 0)
                {
                    ret.Append(Qualify);
                }

                if (Capture)
                {
                    ret.Append("x");
                }

                ret.Append(Move);

                if (Promotion != ' ')
                {
                    ret.Append('=');
                    ret.Append(Promotion);
                }
            }

            if (Check)
            {
                ret.Append('+');
            }

            if (Mate)
            {
                ret.Append('#');
            }

            if (Nags.Length > 0)
            {
                ret.Append(Nags);
            }

            return ret.ToString();
        }

    }
}
