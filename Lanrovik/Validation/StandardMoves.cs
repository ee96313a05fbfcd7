/*
 * Computes chess moves, attacks, pins, check, checkmate and stalemate on 64-bit bitboards. Bit 63
 * is row 8 column 1, and each row is one byte, with higher rows in higher bytes. Within a byte the
 * 0x80 bit is column 1 and the 0x01 bit is column 8, so a left shift by 1 steps one column toward
 * column 1 and a left shift by 8 steps one row up. Single-square generators build move sets whose
 * sliding rays stop on, and include, the first piece of either side; Attacks, IsKingInCheck, Pins
 * and PinningPiece combine them over a whole side, and IsKingCheckedMatedStaled calls these in
 * sequence. State passes through mutable ChessPosition and AttackingPieces objects, whose Pinned,
 * Pinning, CaptureEnpassant, check flags and line fields are overwritten by these calls, so their
 * values depend on which method ran last.
 */
using System;
using System.Text;
using static Lanrovik.General.Chess;

namespace Lanrovik.Validation
{
    /// <summary>
    /// CLSCompliant(false) is needed because the public members take and return ulong, which is not
    /// a CLS-compliant type.
    /// </summary>
    [CLSCompliant(false)]
    public class StandardMoves
    {
        #region Generic
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public StandardMoves()
        {
        }

        /// <summary>
        /// Tests each of the 64 bits in turn from bit 63 down, so the loop always runs 64 times; an
        /// empty board gives 0.
        /// </summary>
        static public int CountBits(ulong bits)
        {
            int count = 0;
            for (ulong i = 0x8000000000000000; i != 0; i >>= 1)
            {
                if ((bits & i) > 0) count++;
            }
            return count;
        }
        /// <summary>
        /// Returns row 1-8 of the highest byte holding a set bit, or 0 for an empty board; for
        /// example 0x0000000000001000 lies in the second byte and gives 2. With several bits set
        /// only the topmost row is reported, so callers pass single squares.
        /// </summary>
        static public int BitRow(ulong bit)
        {
            if ((0xFF00000000000000 & bit) != 0) return 8;
            else if ((0x00FF000000000000 & bit) != 0) return 7;
            else if ((0x0000FF0000000000 & bit) != 0) return 6;
            else if ((0x000000FF00000000 & bit) != 0) return 5;
            else if ((0x00000000FF000000 & bit) != 0) return 4;
            else if ((0x0000000000FF0000 & bit) != 0) return 3;
            else if ((0x000000000000FF00 & bit) != 0) return 2;
            else if ((0x00000000000000FF & bit) != 0) return 1;
            else return 0;
        }
        /// <summary>
        /// Returns column 1-8, testing column 1 (the 0x80 bit of every row) first, or 0 for an
        /// empty board; for example 0x10 gives 4. With several bits set the lowest column number
        /// wins.
        /// </summary>
        static public int BitColm(ulong bit)
        {
            if ((0x8080808080808080 & bit) != 0) return 1;
            else if ((0x4040404040404040 & bit) != 0) return 2;
            else if ((0x2020202020202020 & bit) != 0) return 3;
            else if ((0x1010101010101010 & bit) != 0) return 4;
            else if ((0x0808080808080808 & bit) != 0) return 5;
            else if ((0x0404040404040404 & bit) != 0) return 6;
            else if ((0x0202020202020202 & bit) != 0) return 7;
            else if ((0x0101010101010101 & bit) != 0) return 8;
            else return 0;
        }
        /// <summary>
        /// Dispatches on piece to the generator for the square in mask, with Attacker's and
        /// Attacked's pieces as blockers. Each ray keeps its first blocking square whichever side
        /// holds it, and knight and king steps ignore occupancy, so squares of the mover's own
        /// pieces can appear; pins and check are not considered here.
        /// </summary>
        static public ulong LegalMoves(ulong mask, Pieces piece, ChessPosition Attacker, ChessPosition Attacked)
        {
            ulong ret = 0;
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    // Castling rights come from Attacker; KingMoves only tests occupancy of the
                    // squares between king and rook.
                    ret = KingMoves(Attacker.Color, Attacker.canCastleKingside, Attacker.canCastleQueenside, mask, Attacker.Board, Attacked.Board);
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    ret = QueenMoves(mask, Attacker.Board, Attacked.Board);
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    ret = RookMoves(mask, Attacker.Board, Attacked.Board);
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    ret = BishopMoves(mask, Attacker.Board, Attacked.Board);
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    ret = KnightMoves(mask, Attacker.Board, Attacked.Board);
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    // Pawns combine pushes onto empty squares, diagonal captures kept only where
                    // Attacked has a piece, and an en passant target whose call also sets
                    // Attacker.CaptureEnpassant.
                    ret = PawnMoves(mask, Attacker.Color, Attacker.Board, Attacked.Board);
                    ret |= Attacked.Board & PawnAttacks(mask, Attacker.Color);
                    ret |= PawnEnpassant(mask, Attacker, Attacked);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Gives the pattern of a piece type from the square in mask on an otherwise empty board:
        /// mask is passed as both blocker sets, and every ray steps off the start square before
        /// testing blockers, so a single-square mask never blocks itself. The king gets no
        /// castling, and pawns get only pushes, upward for WhitePawn and downward otherwise, with
        /// the double step from row 2 or 7.
        /// </summary>
        static public ulong PieceMoves(Pieces piece, ulong mask)
        {
            ulong ret = 0;
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    ret = KingMoves(true, false, false, mask, mask, mask);
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    ret = QueenMoves(mask, mask, mask);
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    ret = RookMoves(mask, mask, mask);
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    ret = BishopMoves(mask, mask, mask);
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    ret = KnightMoves(mask, mask, mask);
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    ret = PawnMoves(mask, piece == Pieces.WhitePawn, 0, 0);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Finds Attacked's pieces pinned to their king by Attacker's queens, rooks and bishops,
        /// storing pinned squares in Attacked.Pinned and pinners in Attacked.Pinning after
        /// resetting both. For each slider on a king line, its ray along that line is intersected
        /// with the king's ray and Attacked's pieces; both rays stop at their first piece, so they
        /// meet on a defender only when it is the single piece between them. A slider giving direct
        /// check yields nothing, since the king's rays exclude the king square.
        /// </summary>
        static public void Pins(ChessPosition Attacker, ChessPosition Attacked, AttackingPieces Attacking)
        {
            // The line fields are overwritten with the king's full lines on an empty board, king
            // square excluded; they only select which line a slider shares with the king.
            Attacking.DiagonalLR = DiagonalLR(Attacked.King, 0, 0);
            Attacking.DiagonalRL = DiagonalRL(Attacked.King, 0, 0);
            Attacking.Files = FileMoves(Attacked.King, 0, 0);
            Attacking.Ranks = RankMoves(Attacked.King, 0, 0);

            // These rays from the king stop on, and include, the first piece of either side.
            ulong kingDiagonalLR = DiagonalLR(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingDiagonalRL = DiagonalRL(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingFile = FileMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingRank = RankMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong ret = 0;
            Attacked.Pinned = 0;
            Attacked.Pinning = 0;
            for (ulong i = 0x8000000000000000; i != 0; i >>= 1)
            {
                ret = 0;
                // A square lies on at most one line through the king, so each else-if chain tests
                // one line per slider; rooks check only file and rank, bishops only the diagonals.
                if ((i & Attacker.Queens) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        // Example: king on row 1 column 5, defending knight on row 3 column 5,
                        // enemy rook on row 6 column 5; the rook's downward ray and the king's
                        // upward ray both stop on the knight, so the intersection is the knight's
                        // square.
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    if (ret != 0)
                    {
                        Attacked.Pinned |= ret;
                        Attacked.Pinning |= i;
                    }
                }
                else if ((i & Attacker.Rooks) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    if (ret != 0)
                    {
                        Attacked.Pinned |= ret;
                        Attacked.Pinning |= i;
                    }
                }
                else if ((i & Attacker.Bishops) > 0)
                {
                    if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    if (ret != 0)
                    {
                        Attacked.Pinned |= ret;
                        Attacked.Pinning |= i;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same pin search as Pins, but instead of storing results it returns the square
        /// of the first slider, scanning from bit 63 down, whose pinned squares overlap pinned, or
        /// 0 if none. Attacked.Pinned and Pinning are untouched, but the line fields of Attacking
        /// are still overwritten.
        /// </summary>
        static public ulong PinningPiece(ulong pinned, ChessPosition Attacker, ChessPosition Attacked, AttackingPieces Attacking)
        {
            Attacking.DiagonalLR = DiagonalLR(Attacked.King, 0, 0);
            Attacking.DiagonalRL = DiagonalRL(Attacked.King, 0, 0);
            Attacking.Files = FileMoves(Attacked.King, 0, 0);
            Attacking.Ranks = RankMoves(Attacked.King, 0, 0);

            ulong kingDiagonalLR = DiagonalLR(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingDiagonalRL = DiagonalRL(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingFile = FileMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingRank = RankMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong ret = 0;
            ulong pinning = 0;
            for (ulong i = 0x8000000000000000; i != 0; i >>= 1)
            {
                ret = 0;
                if ((i & Attacker.Queens) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    // break ends the scan at the first matching pinner.
                    if ((ret & pinned) != 0)
                    {
                        pinning = i;
                        break;
                    }
                }
                else if ((i & Attacker.Rooks) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    if ((ret & pinned) != 0)
                    {
                        pinning = i;
                        break;
                    }
                }
                else if ((i & Attacker.Bishops) > 0)
                {
                    if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    if ((ret & pinned) != 0)
                    {
                        pinning = i;
                        break;
                    }
                }
            }
            return pinning;
        }

        /// <summary>
        /// Same pin search as the other Pins, except that no pin is recorded when the pinner stands
        /// on moveTo and the pinned square is in canCapture, so a piece able to capture its own
        /// pinner there stays unpinned. For ulong the &lt;= 0 tests mean == 0.
        /// </summary>
        static public void Pins(ulong moveTo, ulong canCapture, ChessPosition Attacker, ChessPosition Attacked, AttackingPieces Attacking)
        {
            Attacking.DiagonalLR = DiagonalLR(Attacked.King, 0, 0);
            Attacking.DiagonalRL = DiagonalRL(Attacked.King, 0, 0);
            Attacking.Files = FileMoves(Attacked.King, 0, 0);
            Attacking.Ranks = RankMoves(Attacked.King, 0, 0);

            ulong kingDiagonalLR = DiagonalLR(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingDiagonalRL = DiagonalRL(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingFile = FileMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong kingRank = RankMoves(Attacked.King, Attacked.Board, Attacker.Board);
            ulong ret = 0;
            Attacked.Pinned = 0;
            Attacked.Pinning = 0;
            for (ulong i = 0x8000000000000000; i != 0; i >>= 1)
            {
                ret = 0;
                if ((i & Attacker.Queens) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    // Example: a rook on moveTo pinning a bishop whose square is in canCapture
                    // makes both parts false, so the pin is skipped; the same rook on any other
                    // square is recorded.
                    if ((ret != 0) && ((ret & canCapture) <= 0 || i != moveTo))
                    {
                        Attacked.Pinned |= ret;
                        Attacked.Pinning |= i;
                    }
                }
                else if ((i & Attacker.Rooks) > 0)
                {
                    if ((i & Attacking.Files) > 0)
                    {
                        ret = FileMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingFile & Attacked.Board;
                    }
                    else if ((i & Attacking.Ranks) > 0)
                    {
                        ret = RankMoves(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingRank & Attacked.Board;
                    }
                    if ((ret != 0) && ((ret & canCapture) <= 0 || i != moveTo))
                    {
                        Attacked.Pinned |= ret;
                        Attacked.Pinning |= i;
                    }
                }
                else if ((i & Attacker.Bishops) > 0)
                {
                    if ((i & Attacking.DiagonalLR) > 0)
                    {
                        ret = DiagonalLR(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalLR & Attacked.Board;
                    }
                    else if ((i & Attacking.DiagonalRL) > 0)
                    {
                        ret = DiagonalRL(i, Attacker.Board, Attacked.Board);
                        ret = ret & kingDiagonalRL & Attacked.Board;
                    }
                    if (ret != 0)
                    {
                        if ((ret & canCapture) <= 0 || i != moveTo)
                        {
                            Attacked.Pinned |= ret;
                            Attacked.Pinning |= i;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds Attacker's queens, rooks, bishops, knights and pawns that reach square by
        /// generating each type's moves outward from square and keeping squares where Attacker has
        /// that type, which works because these moves are symmetric. For pawns, PawnAttacks in
        /// Attacked's direction gives the squares diagonally ahead of square, where Attacker's
        /// pawns would capture from. Kings are not included.
        /// </summary>
        static public ulong AttackingSquare(ulong square, ChessPosition Attacker, ChessPosition Attacked)
        {
            ulong ret = 0;
            ret |= QueenMoves(square, Attacker.Board, Attacked.Board) & Attacker.Queens;
            ret |= RookMoves(square, Attacker.Board, Attacked.Board) & Attacker.Rooks;
            ret |= BishopMoves(square, Attacker.Board, Attacked.Board) & Attacker.Bishops;
            ret |= KnightMoves(square, Attacker.Board, Attacked.Board) & Attacker.Knights;
            ret |= PawnAttacks(square, Attacked.Color) & Attacker.Pawns;
            return ret;
        }
        /// <summary>
        /// Single-type version; kings, pawns and any other value give 0.
        /// </summary>
        static public ulong AttackingSquare(Pieces piece, ulong square, ChessPosition Attacker, ChessPosition Attacked)
        {
            ulong ret = 0;
            switch (piece)
            {
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    ret = QueenMoves(square, Attacker.Board, Attacked.Board) & Attacker.Queens;
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    ret = BishopMoves(square, Attacker.Board, Attacked.Board) & Attacker.Bishops;
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    ret = RookMoves(square, Attacker.Board, Attacked.Board) & Attacker.Rooks;
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    ret = KnightMoves(square, Attacker.Board, Attacked.Board) & Attacker.Knights;
                    break;
                case Pieces.WhiteKing:
                case Pieces.WhitePawn:
                case Pieces.BlackKing:
                case Pieces.BlackPawn:
                default:
                    ret = 0;
                    break;
            }
            return ret;
        }
        #endregion
        #region Pieces
        /// <summary>
        /// Returns the en passant target for one pawn square, or 0. Attacked.Enpassant must be a
        /// square on the pawn's own row in an adjacent column; the target is that square moved one
        /// row forward in Attacker's direction. Attacker.CaptureEnpassant is overwritten with the
        /// result, 0 included, which is why Attacks accumulates it across pawns.
        /// </summary>
        static public ulong PawnEnpassant(ulong pawn, ChessPosition Attacker, ChessPosition Attacked)
        {
            ulong ret = 0;
            // An Enpassant of 0 means no target, giving 0 for both the result and
            // CaptureEnpassant.
            if (Attacked.Enpassant > 0)
            {
                int pawnRow = BitRow(pawn);
                int enpassantRow = BitRow(Attacked.Enpassant);
                if (pawnRow == enpassantRow)
                {
                    int pawnColm = BitColm(pawn);
                    int enpassantColm = BitColm(Attacked.Enpassant);
                    if ((pawnColm + 1) == enpassantColm || (pawnColm - 1) == enpassantColm)
                    {
                        // Example: white pawn on row 5 column 4 and Enpassant on row 5 column 5
                        // (0x0000000800000000); same row, columns differ by 1, so << 8 gives row 6
                        // column 5.
                        if (Attacker.Color) ret = Attacked.Enpassant << 8;
                        else ret = Attacked.Enpassant >> 8;
                    }
                }
            }
            Attacker.CaptureEnpassant = ret;
            return ret;
        }
        /// <summary>
        /// Pushes for a pawn on bit: dir true moves up a row (&lt;&lt; 8), false moves down
        /// (&gt;&gt; 8), and a square counts only if neither blocker set has a piece there. The
        /// double step is tried only when the single step was added and the pawn stands on row 2
        /// going up or row 7 going down, so a blocked first square also blocks the second. A push
        /// off the board shifts to 0 and adds nothing.
        /// </summary>
        static public ulong PawnMoves(ulong bit, bool dir, ulong attacker, ulong defender)
        {
            ulong ret = 0;
            int row = BitRow(bit);
            int colm = BitColm(bit);
            if (dir)
            {
                bit <<= 8;
                if (((bit & attacker) == 0) && (((bit & defender) == 0)))
                    ret |= bit;
                if (ret > 0 && row == 2)
                {
                    bit <<= 8;
                    if (((bit & attacker) == 0) && (((bit & defender) == 0)))
                        ret |= bit;
                }
            }
            else
            {
                bit >>= 8;
                if (((bit & attacker) == 0) && (((bit & defender) == 0)))
                    ret |= bit;
                if (ret > 0 && row == 7)
                {
                    bit >>= 8;
                    if (((bit & attacker) == 0) && (((bit & defender) == 0)))
                        ret |= bit;
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns the two diagonal squares ahead of pawn, up for color true and down otherwise,
        /// without checking occupancy. After the row shift, &gt;&gt; 1 steps toward column 8 and
        /// &lt;&lt; 1 toward column 1, and the column tests keep those shifts from wrapping into
        /// the next row. Example: row 2 column 5 with color true gives row 3 columns 4 and 6.
        /// </summary>
        static public ulong PawnAttacks(ulong pawn, bool color)
        {
            ulong ret = 0;
            int row = BitRow(pawn);
            int colm = BitColm(pawn);
            if (color)
            {
                pawn <<= 8;
                if (colm != 8) { ret |= pawn >> 1; }
                if (colm != 1) ret |= pawn << 1;
            }
            else
            {
                pawn >>= 8;
                if (colm != 8) { ret |= pawn >> 1; }
                if (colm != 1) ret |= pawn << 1;
            }
            return ret;
        }
        /// <summary>
        /// Builds knight jumps from byte patterns: first marks the columns one away from colm and
        /// second the columns two away, both in the bottom byte, then each is shifted to its row.
        /// The attacker and defender arguments are not read, so occupied squares of either side are
        /// included; an empty input gives 0.
        /// </summary>
        static public ulong KnightMoves(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret;
            ulong first = 0;
            ulong second = 0;
            int row;
            int colm;
            row = BitRow(bit);
            colm = BitColm(bit);
            switch (colm)
            {
                case 1:
                    // Column 1 is the 0x80 bit, so for colm 4 (0x10) first is 0x28 (columns 3 and
                    // 5) and second is 0x44 (columns 2 and 6); edge columns omit the off-board
                    // side.
                    first = 0x0000000000000040;
                    second = 0x0000000000000020;
                    break;
                case 2:
                    first = 0x00000000000000A0;
                    second = 0x0000000000000010;
                    break;
                case 3:
                    first = 0x0000000000000050;
                    second = 0x0000000000000088;
                    break;
                case 4:
                    first = 0x0000000000000028;
                    second = 0x0000000000000044;
                    break;
                case 5:
                    first = 0x0000000000000014;
                    second = 0x0000000000000022;
                    break;
                case 6:
                    first = 0x000000000000000A;
                    second = 0x0000000000000011;
                    break;
                case 7:
                    first = 0x0000000000000005;
                    second = 0x0000000000000008;
                    break;
                case 8:
                    first = 0x0000000000000002;
                    second = 0x0000000000000004;
                    break;
            }
            // Row r sits at shift 8*(r-1), so the four shifts land one row up, two up, one down
            // and two down, and the guards drop rows off the board. Example: row 1 column 2 gives
            // row 2 column 4 and row 3 columns 1 and 3.
            ret = 0;
            if (row < 8) ret |= second << 8 * row;
            if (row < 7) ret |= first << 8 * (row + 1);
            if (row > 1) ret |= second << 8 * (row - 2);
            if (row > 2) ret |= first << 8 * (row - 3);

            return ret;
        }
        /// <summary>
        /// Union of rank, file and both diagonal rays, each including its first blocker.
        /// </summary>
        static public ulong QueenMoves(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret = RankMoves(bit, attacker, defender);
            ret |= FileMoves(bit, attacker, defender);
            ret |= BishopMoves(bit, attacker, defender);
            return ret;
        }
        /// <summary>
        /// Union of rank and file rays.
        /// </summary>
        static public ulong RookMoves(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret = RankMoves(bit, attacker, defender);
            ret |= FileMoves(bit, attacker, defender);
            return ret;
        }
        /// <summary>
        /// Adds up to eight neighbours of bit; &lt;&lt; 1, &lt;&lt; 9 and &gt;&gt; 7 step toward
        /// column 1 and &gt;&gt; 1, &lt;&lt; 7 and &gt;&gt; 9 toward column 8, so the column guards
        /// stop wrapping into another row. Occupancy is ignored for these steps.
        /// </summary>
        static public ulong KingMoves(bool bColor, bool canCastleKingside, bool canCastleQueenside, ulong bit, ulong attacker, ulong defender)
        {
            ulong temp = 0;
            int row = BitRow(bit);
            int colm = BitColm(bit);
            if (colm != 1) temp |= bit << 1;
            if (colm != 8) temp |= bit >> 1;
            if (row != 8)
            {
                temp |= bit << 8;
                if (colm != 1) temp |= bit << 9;
                if (colm != 8) temp |= bit << 7;
            }
            if (row != 1)
            {
                temp |= bit >> 8;
                if (colm != 1) temp |= bit >> 7;
                if (colm != 8) temp |= bit >> 9;
            }
            // Kingside castling needs column 8 of row 1 (white) or row 8 occupied and columns 6
            // and 7 empty, then adds the square two columns toward column 8 (>> 2); only occupancy
            // is tested.
            if (canCastleKingside)
            {
                if (bColor)
                {
                    if (((attacker | defender) & 0x7) == 0x1)//white
                        temp |= bit >> 2;
                }
                else
                {
                    if (((attacker | defender) & 0x0700000000000000) == 0x0100000000000000)
                        temp |= bit >> 2;
                }
            }
            // Queenside needs column 1 occupied and columns 2 to 4 empty (0xF0 masks columns 1-4),
            // then adds the square two columns toward column 1 (<< 2).
            if (canCastleQueenside)
            {
                if (bColor)
                {
                    if (((attacker | defender) & 0xF0) == 0x80)
                        temp |= bit << 2;
                }
                else
                {
                    if (((attacker | defender) & 0xF000000000000000) == 0x8000000000000000)
                        temp |= bit << 2;
                }
            }
            return temp;
        }

        /// <summary>
        /// Walks the four diagonals, counting row i and column x alongside each shift so a walk
        /// stops at the edge before it could wrap; each ray adds its first occupied square of
        /// either side and stops. &lt;&lt; 9 goes up toward column 1, &lt;&lt; 7 up toward column
        /// 8, &gt;&gt; 9 down toward column 8 and &gt;&gt; 7 down toward column 1. An empty input
        /// gives 0.
        /// </summary>
        static public ulong BishopMoves(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret = 0;
            ulong org = bit;
            int startrow = BitRow(bit);//1-8 wide from 1st row
            int startcolm = BitColm(bit);//1-8 length from a file
            if (startrow == 0 || startcolm == 0) return ret;
            else
            {
                for (int i = startrow, x = startcolm; i != 8 && x != 1; i++, x--)
                {
                    bit <<= 9;
                    ret |= bit;
                    if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
                }
                bit = org;
                for (int i = startrow, x = startcolm; i != 8 && x != 8; i++, x++)
                {
                    bit <<= 7;
                    ret |= bit;
                    if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
                }
                bit = org;
                for (int i = startrow, x = startcolm; i != 1 && x != 8; i--, x++)
                {
                    bit >>= 9;
                    ret |= bit;
                    if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
                }
                bit = org;
                for (int i = startrow, x = startcolm; i != 1 && x != 1; i--, x--)
                {
                    bit >>= 7;
                    ret |= bit;
                    if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
                }
                return ret;
            }
        }
        /// <summary>
        /// Only the &lt;&lt; 9 and &gt;&gt; 9 rays of BishopMoves; with both blocker sets 0 it
        /// gives that whole diagonal minus the start square.
        /// </summary>
        static public ulong DiagonalLR(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret = 0;
            ulong org = bit;
            int startrow = BitRow(bit);//1-8 wide from 1st row
            int startcolm = BitColm(bit);//1-8 length from a file
            if (startrow == 0 || startcolm == 0) return ret;
            for (int i = startrow, x = startcolm; i != 8 && x != 1; i++, x--)
            {
                bit <<= 9;
                ret |= bit;
                if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
            }
            bit = org;
            for (int i = startrow, x = startcolm; i != 1 && x != 8; i--, x++)
            {
                bit >>= 9;
                ret |= bit;
                if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
            }
            return ret;
        }
        /// <summary>
        /// Only the &lt;&lt; 7 and &gt;&gt; 7 rays, the other diagonal; DiagonalLR and DiagonalRL
        /// together equal BishopMoves.
        /// </summary>
        static public ulong DiagonalRL(ulong bit, ulong attacker, ulong defender)
        {
            ulong ret = 0;
            ulong org = bit;
            int startrow = BitRow(bit);//1-8 wide from 1st row
            int startcolm = BitColm(bit);//1-8 length from a file
            if (startrow == 0 || startcolm == 0) return ret;
            bit = org;
            for (int i = startrow, x = startcolm; i != 8 && x != 8; i++, x++)
            {
                bit <<= 7;
                ret |= bit;
                if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
            }
            bit = org;
            for (int i = startrow, x = startcolm; i != 1 && x != 1; i--, x--)
            {
                bit >>= 7;
                ret |= bit;
                if (((bit & attacker) != 0) || ((bit & defender) != 0)) break;
            }
            return ret;
        }
        /// <summary>
        /// Ray along one row: &gt;&gt; 1 moves toward column 8 for 8 - startcolm steps and &lt;&lt;
        /// 1 toward column 1 for startcolm - 1 steps, so no shift leaves the row, and each
        /// direction stops after its first occupied square. Example: column 3 on an empty row gives
        /// columns 4-8 and 1-2. The initial 0x80 in patSq is overwritten before use.
        /// </summary>
        static public ulong RankMoves(ulong piece, ulong attacker, ulong defender)
        {
            ulong patSq = 0x80;
            ulong ret = 0;
            int startcolm = BitColm(piece);

            int check = startcolm + 1;
            patSq = piece;
            while (check < 9)
            {
                patSq >>= 1;
                ret |= patSq;
                if (((patSq & attacker) != 0) || ((patSq & defender) != 0)) break;
                check++;
            }
            check = startcolm - 1;
            patSq = piece;
            while (check > 0)
            {
                patSq <<= 1;
                ret |= patSq;
                if (((patSq & attacker) != 0) || ((patSq & defender) != 0)) break;
                check--;
            }
            return ret;
        }
        /// <summary>
        /// File ray: &lt;&lt; 8 walks up and &gt;&gt; 8 walks down, each stopping after its first
        /// occupied square. The counters can allow one step past the last row, but a shift beyond
        /// the top or bottom of a ulong gives 0 and adds nothing; the row 8 and row 1 adjustments
        /// skip that direction outright.
        /// </summary>
        static public ulong FileMoves(ulong piece, ulong attacker, ulong defender)
        {
            ulong patSq = 0x80;
            ulong ret = 0;
            int startRow = BitRow(piece);

            int check = startRow;
            patSq = piece;
            if (check == 8) check++;
            while (check < 9)
            {
                patSq <<= 8;
                ret |= patSq;
                if (((patSq & attacker) != 0) || ((patSq & defender) != 0)) break;
                check++;
            }
            check = startRow;
            if (check == 1) check--;
            patSq = piece;
            while (check > 0)
            {
                patSq >>= 8;
                ret |= patSq;
                if (((patSq & attacker) != 0) || ((patSq & defender) != 0)) break;
                check--;
            }
            return ret;
        }

        /// <summary>
        /// Sets Attacked's IsKingInCheck, IsKingMated and IsKingStaleMated flags and returns
        /// IsKingMated. It fills Attacking through IsKingInCheck, then looks for a king flight
        /// square; only when there is none are other pieces examined, with Pins used so pinned
        /// pieces are left out of Attacks. In check, mate needs a checker that can be neither
        /// captured nor blocked; out of check, stalemate needs no piece with a move.
        /// </summary>
        static public bool IsKingCheckedMatedStaled(ChessPosition Attacker, ChessPosition Attacked, AttackingPieces Attacking)
        {
            Attacked.IsKingMated = false;
            Attacked.IsKingStaleMated = false;
            // IsKingInCheck takes Attacked first, unlike most methods here, and rebuilds
            // Attacking, which later steps read.
            if (IsKingInCheck(Attacked, Attacker, Attacking))
            {
                Attacked.IsKingInCheck = true;
            }
            else
            {
                Attacked.IsKingInCheck = false;
            }
            Attacked.Board &= ~Attacked.King;//temporarily allow the king to just get out of the way
            ulong pawnMoves;
            // Attacker's full attack set with nothing suppressed, so empty squares covered by pawn
            // diagonals also deny the king.
            ulong enemyAttacks = Attacks(Attacker, Attacked, Suppress.GETALL, out pawnMoves);
            Attacked.Board |= Attacked.King;
            // King steps not onto its own pieces, without castling.
            ulong kingMoves = ~Attacked.Board & KingMoves(Attacked.Color, false, false, Attacked.King, Attacked.Board, Attacker.Board);

            bool bKingCantMove = (kingMoves & ~enemyAttacks) == 0;
            if (bKingCantMove && Attacking.Count > 1)//the king can't move and more than one piece is attacking
            {
                Attacked.IsKingInCheck = true;
                Attacked.IsKingMated = true;
            }
            else if (bKingCantMove)
            {
                Pins(Attacker, Attacked, Attacking);//find the pinned pieces, they cannot defend the king
                // Squares the defender's unpinned non-king pieces reach; pawn diagonals count only
                // onto Attacker's pieces or by en passant, and pushes go to pawnMoves.
                ulong attacked = Attacks(Attacked, Attacker, Suppress.KINGS | Suppress.PAWNILLEGALATTACKS, out pawnMoves);
                ulong attackDirection = 0;
                /*
                 * If checked, can the checking piece be taken?
                 *      Otherwise find the direction of attack for a potential block
                 * If not checked, for the king to be stale mated no other piece may move
                 */
                if (Attacked.IsKingInCheck)
                {
                    // Only the first checker in the order queen, rook, bishop, knight, pawn is
                    // examined; attackDirection stays 0 when that checker's square is in attacked,
                    // meaning it can be captured, and then no mate is set.
                    if (Attacking.Queen > 0)
                    {
                        if ((attacked & Attacking.Queen) == 0)
                        {
                            // DirectAttack gives the squares from checker to king inclusive, where
                            // a piece could block.
                            attackDirection = DirectAttack(Attacking.Queen, Attacked.King);
                        }
                    }
                    else if (Attacking.Rook > 0)
                    {
                        if ((attacked & Attacking.Rook) == 0)
                        {
                            attackDirection = DirectAttack(Attacking.Rook, Attacked.King);
                        }
                    }
                    else if (Attacking.Bishop > 0)
                    {
                        if ((attacked & Attacking.Bishop) == 0)
                        {
                            attackDirection = DirectAttack(Attacking.Bishop, Attacked.King);
                        }
                    }
                    else if (Attacking.Knight > 0)
                    {
                        if ((attacked & Attacking.Knight) == 0)
                        {
                            // A knight check cannot be blocked, so only the knight and king
                            // squares are marked.
                            attackDirection = (Attacking.Knight | Attacked.King);
                        }
                    }
                    else if (Attacking.Pawn > 0)
                    {
                        if ((attacked & Attacking.Pawn) == 0)
                        {
                            // A checking pawn that made the en passant move can still be taken en
                            // passant if the Attacks call above set the defender's
                            // CaptureEnpassant, so no direction is set then.
                            if ((Attacker.Enpassant & Attacking.Pawn) == 0 || Attacked.CaptureEnpassant == 0)
                            {
                                attackDirection = DirectAttack(Attacking.Pawn, Attacked.King);
                            }
                        }
                    }

                    /*This section checks if direction of attack can be blocked
                     * else the king is checkmated*/
                    if (attackDirection != 0)
                    {
                        // Recomputed without pawn diagonals so pawns count only by pushes; & binds
                        // tighter than |, so only the king square is removed, as the king cannot
                        // block its own check.
                        attacked = Attacks(Attacked, Attacker, Suppress.KINGS | Suppress.PAWNATTACKS, out pawnMoves);
                        attacked = pawnMoves | attacked & ~Attacked.King;
                        // Mate when no square of the line, checker's square included, is
                        // reachable.
                        if ((attackDirection & ~attacked) == attackDirection)
                        {
                            Attacked.IsKingMated = true;
                        }
                        // Pins are cleared after the mate test.
                        Attacked.Pinned = 0;
                        Attacked.Pinning = 0;
                    }
                }
                else
                {
                    // Attacks skipped the pinned pieces; each may still move along the line
                    // between its pinner and the king.
                    ulong pinned = Attacked.Pinned;
                    for (ulong bit = 0x8000000000000000; bit != 0; bit >>= 1)
                    {
                        if ((pinned & bit) != 0)
                        {
                            // PinningPiece finds this piece's pinner and DirectAttack the squares
                            // from it to the king; DirectAttack throws if given 0.
                            ulong line = DirectAttack(PinningPiece(bit, Attacker, Attacked, Attacking), Attacked.King);
                            ulong pinnedPawnMoves;
                            // Marking every other square as pinned makes Attacks look only at this
                            // one piece, whose reach is then clipped to the pin line.
                            Attacked.Pinned = ~bit;
                            attacked |= line & Attacks(Attacked, Attacker, Suppress.KINGS | Suppress.PAWNILLEGALATTACKS, out pinnedPawnMoves);
                            pawnMoves |= line & pinnedPawnMoves;
                        }
                    }
                    // Restores the pin set found by Pins.
                    Attacked.Pinned = pinned;
                    // Squares that hold the defender's own pieces are no moves.
                    if ((attacked & ~Attacked.Board) == 0 && pawnMoves == 0)
                        Attacked.IsKingStaleMated = true;
                }
            }

            return Attacked.IsKingMated;
        }

        /// <summary>
        /// Looks outward from the king square as each piece type, with the defender's pieces
        /// blocking, and keeps squares where Attacker has that type; those are the checkers. They
        /// are stored per type in Attacking, queens from diagonals and lines combined, and the
        /// result is true if any checker or an adjacent enemy king is found.
        /// </summary>
        static public bool IsKingInCheck(ChessPosition Attacked, ChessPosition Attacker, AttackingPieces Attacking)
        {
            ulong attacks = 0;
            Attacking.Clear();
            // Unlike Pins, these line fields include the king square.
            Attacking.DiagonalLR = Attacked.King | DiagonalLR(Attacked.King, 0, 0);
            Attacking.DiagonalRL = Attacked.King | DiagonalRL(Attacked.King, 0, 0);
            Attacking.Files = Attacked.King | FileMoves(Attacked.King, 0, 0);
            Attacking.Ranks = Attacked.King | RankMoves(Attacked.King, 0, 0);

            // temp includes the first piece on each diagonal; masking out defenders leaves only
            // Attacker bishops or queens directly in line.
            ulong temp = BishopMoves(Attacked.King, Attacked.Board, Attacker.Board);
            Attacking.Bishop = temp & ~Attacked.Board & Attacker.Bishops;
            attacks |= Attacking.Bishop;
            ulong bishopQueens = temp & ~Attacked.Board & Attacker.Queens;
            attacks |= bishopQueens;

            temp = RookMoves(Attacked.King, Attacked.Board, Attacker.Board);
            Attacking.Rook = temp & ~Attacked.Board & Attacker.Rooks;
            attacks |= Attacking.Rook;
            // & binds tighter than |, so this joins bishopQueens with the queens found on ranks
            // and files.
            Attacking.Queen = bishopQueens | temp & ~Attacked.Board & Attacker.Queens;
            attacks |= Attacking.Queen;

            temp = KnightMoves(Attacked.King, Attacked.Board, Attacker.Board);
            Attacking.Knight = temp & ~Attacked.Board & Attacker.Knights;
            attacks |= Attacking.Knight;

            // Uses the king's own direction: squares diagonally ahead of the king are where an
            // enemy pawn attacks it from. Example: white king on row 1 column 5 gives row 2
            // columns 4 and 6.
            temp = Attacker.Board & PawnAttacks(Attacked.King, Attacked.Color);
            Attacking.Pawn = temp & ~Attacked.Board & Attacker.Pawns;
            attacks |= Attacking.Pawn;
            // An adjacent enemy king counts toward the result but is not stored in Attacking.
            temp = KingMoves(Attacked.Color, Attacked.canCastleKingside, Attacked.canCastleQueenside, Attacked.King, Attacked.Board, Attacker.Board);
            attacks |= (temp & ~Attacked.Board & Attacker.King);

            return attacks > 0;
        }

        /// <summary>
        /// Scans Attacker's squares from bit 63 down, skips those in Attacker.Pinned, and ORs each
        /// piece's move set into the result unless suppress excludes its type. Each square is
        /// classed by the first match in the order queen, rook, bishop, knight, pawn, king.
        /// Sliding, knight and king sets can include squares of Attacker's own pieces, and pawn
        /// pushes go to pawnMoves, not the result.
        /// </summary>
        static public ulong Attacks(ChessPosition Attacker, ChessPosition Attacked, Suppress suppress, out ulong pawnMoves)
          {
              ulong AllmyAttacks = 0;
              ulong captureEnpassant = 0;
              ulong bit = 0x8000000000000000;
              pawnMoves = 0;
              while (bit != 0)
              {
                   if ((Attacker.Pinned & bit) == 0)//is not pinned
                   {
                       if ((bit & Attacker.Queens) > 0)
                       {
                           if ((suppress & Suppress.QUEENS) == 0)
                               AllmyAttacks |= QueenMoves(bit, Attacker.Board, Attacked.Board);
                       }
                       else if ((bit & Attacker.Rooks) > 0)
                       {
                           if ((suppress & Suppress.ROOKS) == 0)
                               AllmyAttacks |= RookMoves(bit, Attacker.Board, Attacked.Board);
                       }
                       else if ((bit & Attacker.Bishops) > 0)
                       {
                           if ((suppress & Suppress.BISHOPS) == 0)
                               AllmyAttacks |= BishopMoves(bit, Attacker.Board, Attacked.Board);
                       }
                       else if ((bit & Attacker.Knights) > 0)
                       {
                           if ((suppress & Suppress.KNIGHTS) == 0)
                               AllmyAttacks |= KnightMoves(bit, Attacker.Board, Attacked.Board);
                       }
                       else if ((bit & Attacker.Pawns) > 0)
                       {
                           if ((suppress & Suppress.PAWNS) == 0)
                           {
                               if ((suppress & Suppress.PAWNATTACKS) == 0)
                               {
                                   // PAWNILLEGALATTACKS keeps only diagonals onto Attacked's
                                   // pieces; without it empty diagonals also count as covered.
                                   if ((suppress & Suppress.PAWNILLEGALATTACKS) == 0)
                                       AllmyAttacks |= PawnAttacks(bit, Attacker.Color);
                                   else
                                       AllmyAttacks |= Attacked.Board & PawnAttacks(bit, Attacker.Color);
                                   // En passant targets are included whenever pawn attacks are.
                                   // Attacker.CaptureEnpassant keeps the target if any pawn
                                   // scanned so far can capture en passant.
                                   AllmyAttacks |= PawnEnpassant(bit, Attacker, Attacked);
                                   captureEnpassant |= Attacker.CaptureEnpassant;
                                   Attacker.CaptureEnpassant = captureEnpassant;
                               }
                               // Pushes are still gathered when PAWNATTACKS is set; only PAWNS or
                               // PAWNMOVES stop them.
                               if ((suppress & Suppress.PAWNMOVES) == 0)
                                   pawnMoves |= PawnMoves(bit, Attacker.Color, Attacker.Board, Attacked.Board);
                           }
                       }
                       else if ((bit & Attacker.King) > 0)
                       {
                           // Kings are added without castling squares.
                           if ((suppress & Suppress.KINGS) == 0)
                               AllmyAttacks |= KingMoves(Attacker.Color, false, false, bit, Attacker.Board, Attacked.Board);
                       }
                   }
                   bit >>= 1;
               }
              return AllmyAttacks;
          }
        #endregion
        /// <summary>
        /// Returns the squares from attacker to attacked, both ends included, by stepping attacker
        /// one square at a time toward attacked. Both must be single squares on a common rank, file
        /// or diagonal, since each loop runs until attacker equals attacked. Example: 0x80 (row 1
        /// column 1) to 0x08 (row 1 column 5) gives 0xF8.
        /// </summary>
        public static ulong DirectAttack(ulong attacker, ulong attacked)
        {
            int attackerRow = BitRow(attacker);
            int attackerColm = BitColm(attacker);
            int attackedRow = BitRow(attacked);
            int attackedColm = BitColm(attacked);
            ulong ret = attacker | attacked;
            // An empty square on either side throws.
            if (attackerRow == 0 || attackerColm == 0 || attackedRow == 0 || attackedColm == 0) throw new NullReferenceException("getDirectAttack parameter invalid");
            if (attackerRow == attackedRow)
            {
                // Steps follow the layout: << 1 toward column 1, >> 1 toward column 8, << 8 up, >>
                // 8 down, << 9 up toward column 1, << 7 up toward column 8, >> 7 down toward
                // column 1, >> 9 down toward column 8.
                if (attackerColm > attackedColm) while (attacker != attacked) { attacker <<= 1; ret |= attacker; }
                else while (attacker != attacked) { attacker >>= 1; ret |= attacker; }
            }
            else if (attackerColm == attackedColm)
            {
                if (attackerRow > attackedRow) while (attacker != attacked) { attacker >>= 8; ret |= attacker; }
                else while (attacker != attacked) { attacker <<= 8; ret |= attacker; }
            }
            else if (attackerRow < attackedRow)
            {
                if (attackerColm > attackedColm) while (attacker != attacked) { attacker <<= 9; ret |= attacker; }
                else while (attacker != attacked) { attacker <<= 7; ret |= attacker; }
            }
            else if (attackerRow > attackedRow)
            {
                if (attackerColm > attackedColm) while (attacker != attacked) { attacker >>= 7; ret |= attacker; }
                else while (attacker != attacked) { attacker >>= 9; ret |= attacker; }
            }
            return ret;
        }
        /// <summary>
        /// Prints eight lines of '0' and '1', row 8 first and column 1 leftmost, each ended by
        /// CRLF.
        /// </summary>
        static public string ToString(ulong board)
        {
            int count=0;
            StringBuilder ret = new StringBuilder(100);
            ulong i = 0x8000000000000000;
            while (i > 0)
            {
                ulong temp = i & board;
                if (temp > 0)
                {
                    ret.Append('1');
                }
                else
                {
                    ret.Append('0');
                }
                i >>= 1;
                count++;
                if ((count % 8) == 0)
                {
                    ret.Append("\r\n");
                }
            }
            return ret.ToString();
        }
        /// <summary>
        /// Bit flags for Attacks, combined with |; GETALL (0) suppresses nothing. ALL is 0xFF,
        /// which covers KINGS through PAWNILLEGALATTACKS but not PAWNMOVES (0x100), so pawn pushes
        /// are still collected with ALL.
        /// </summary>
        public enum Suppress
        {
            GETALL = 0,
            KINGS = 0x01,
            QUEENS = 0x02,
            ROOKS = 0x04,
            BISHOPS = 0x08,
            KNIGHTS = 0x10,
            PAWNS = 0x20,
            /// <summary>
            /// PAWNATTACKS drops pawn diagonals and en passant; PAWNILLEGALATTACKS only narrows
            /// diagonals to occupied enemy squares.
            /// </summary>
            PAWNATTACKS = 0x40,
            PAWNILLEGALATTACKS = 0x80,
            PAWNMOVES = 0x100,
            ALL = 0XFF
        }
    }
}
