using System;
using Lanrovik;
using static Lanrovik.General.Chess;

namespace Lanrovik.Validation
{
    /// <summary>
    /// class to represent one chess position
    /// </summary>
    [CLSCompliant(false)]
    public class ChessPosition
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="bColor">true for White</param>
        public ChessPosition(bool bColor)
        {
            // Color must be set before NewBoard, because NewBoard picks the white or black layout
            // from it.
            Color = bColor;
            NewBoard();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="position">copy constructor</param>
        public ChessPosition(ChessPosition position)
        {
            // Every field is a ulong or a bool, so Copy leaves this position independent of the
            // source; a null source throws NullReferenceException.
            Copy(position);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="position"></param>
        public void Copy(ChessPosition position)
        {
            // Each field of the class is assigned here, so a new field must be added to Copy as
            // well or copies will silently lose it.
            this.Board = position.Board;
            this.King = position.King;
            this.Queens = position.Queens;
            this.Rooks = position.Rooks;
            this.Bishops = position.Bishops;
            this.Knights = position.Knights;
            this.Pawns = position.Pawns;
            this.RotatedR90 = position.RotatedR90;
            this.RotatedL90 = position.RotatedL90;
            this.RotatedA1H8 = position.RotatedA1H8;
            this.RotatedA8H1 = position.RotatedA8H1;
            this.Pinning = position.Pinning;
            this.Pinned = position.Pinned;
            this.Enpassant = position.Enpassant;
            this.CaptureEnpassant = position.CaptureEnpassant;
            this.canCastleKingside = position.canCastleKingside;
            this.canCastleQueenside = position.canCastleQueenside;
            this.Color = position.Color;
            this.IsKingInCheck = position.IsKingInCheck;
            this.IsKingMated = position.IsKingMated;
            this.IsKingStaleMated = position.IsKingStaleMated;
        }

        /// <summary>
        /// clear the board
        /// </summary>
        public void ClearBoard()
        {
            // This leaves the side with no pieces, yet castling stays allowed; code that builds a
            // position on a cleared board must reset castling itself.
            this.Board =
                this.King =
                this.Queens =
                this.Rooks =
                this.Bishops =
                this.Knights =
                this.Pawns =
                RotatedR90 =
                RotatedL90 =
                RotatedA1H8 =
                RotatedA8H1 =
                this.Pinning =
                this.Pinned =
                Enpassant =
                CaptureEnpassant =
                0L;
            this.canCastleKingside = true;
            this.canCastleQueenside = true;
            this.IsKingMated =
                this.IsKingInCheck =
                this.IsKingStaleMated =
                false;
        }

        /// <summary>
        /// set a new board
        /// </summary>
        public void NewBoard()
        {
            // Bit 0 is the first square of White's back rank: white pawns 0xFF00 fill bits 8 to
            // 15, and Board 0xFFFF is exactly the union of the six piece fields.
            if (this.Color)
            {
                // white pieces
                this.Pawns = 0xFF00L;
                this.Rooks = 0x81L;
                this.Knights = 0x42L;
                this.Bishops = 0x24L;
                this.Queens = 0x10L;
                this.King = 0x08L;
                this.Board = 0xFFFFL;
                // The rotated boards hold the same sixteen squares in other bit orders; they must
                // match the BitboardSquare rotated masks, because moves update them incrementally
                // with those masks.
                RotatedR90 = 0xC0C0C0C0C0C0C0C0UL;
                RotatedL90 = 0xC0C0C0C0C0C0C0C0UL;
                RotatedA1H8 = 6931066266442760640UL;
                RotatedA8H1 = 217874930004443265UL;
            }
            else
            {
                // black pieces
                this.Pawns = 0xFF00UL << 5 * 8;
                this.Rooks = 0x81UL << 7 * 8;
                this.Knights = 0x42UL << 7 * 8;
                this.Bishops = 0x24UL << 7 * 8;
                this.Queens = 0x10UL << 7 * 8;
                this.King = 0x08UL << 7 * 8;
                // 0xFFFF << 48 covers bits 48 to 63, again the union of the black piece fields.
                this.Board = 0xFFFFUL << 6 * 8;
                RotatedR90 = 0x0303030303030303UL;
                RotatedL90 = 0x0303030303030303UL;
                RotatedA1H8 = 9349578586099287555UL;
                RotatedA8H1 = 13871371651785437280UL;
            }
            this.Pinning =
                this.Pinned =
                Enpassant =
                CaptureEnpassant =
                0L;
            this.canCastleKingside = true;
            this.canCastleQueenside = true;
            this.IsKingMated =
                this.IsKingInCheck =
                this.IsKingStaleMated =
                false;
        }

        /// <summary>
        /// add a piece at a given position
        /// </summary>
        /// <param name="piece">piece to add</param>
        /// <param name="mask">bitboard for determining square</param>
        public void AddPiece(Pieces piece, ulong mask)
        {
            // Both colours map to the same field because one position holds a single side; this
            // overload changes neither Board nor the rotated boards, and Pieces.None changes
            // nothing.
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    King |= mask;
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    Queens |= mask;
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    Rooks |= mask;
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    Bishops |= mask;
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    Knights |= mask;
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    Pawns |= mask;
                    break;
            }
        }

        /// <summary>
        /// remove a piece from a given position
        /// </summary>
        /// <param name="piece">piece to remove</param>
        /// <param name="mask">bitboard for determining square</param>
        public void RemovePiece(Pieces piece, ulong mask)
        {
            // Clearing a bit that is not set has no effect, so removing from an empty square is
            // harmless.
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    King &= ~mask;
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    Queens &= ~mask;
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    Rooks &= ~mask;
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    Bishops &= ~mask;
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    Knights &= ~mask;
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    Pawns &= ~mask;
                    break;
            }
        }

        /// <summary>
        /// move a piece to another position
        /// </summary>
        /// <param name="piece">piece to move</param>
        /// <param name="from">current square</param>
        /// <param name="to">new square</param>
        public void MovePiece(Pieces piece, BitboardSquare from, BitboardSquare to)
        {
            // The order matters if from equals to: removing first and then adding leaves the piece
            // on its square.
            RemovePiece(piece, from.SquareMask());
            AddPiece(piece, to.SquareMask());
            // An en passant square lasts for one move only, so every move clears it, and only a
            // pawn double step sets it again.
            Enpassant = 0;
            if (piece == Pieces.BlackPawn || piece == Pieces.WhitePawn)
            {
                if (IsPotentialEnpassant(from.SquareMask(), to.SquareMask()))
                {
                    Enpassant = to.SquareMask();
                }
            }
            // Board and the rotated boards are cleared at from before being set at to, so a move
            // onto the same square keeps it occupied.
            Board &= ~from.SquareMask();
            Board |= to.SquareMask();
            RotatedA8H1 &= ~from.A8H1Mask();
            RotatedA8H1 |= to.A8H1Mask();
            RotatedA1H8 &= ~from.A1H8Mask();
            RotatedA1H8 |= to.A1H8Mask();
            RotatedR90 &= ~from.R90Mask();
            RotatedR90 |= to.R90Mask();
            RotatedL90 &= ~from.L90Mask();
            RotatedL90 |= to.L90Mask();
        }

        /// <summary>
        /// determine wether pawn move is en passant possible
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public bool IsPotentialEnpassant(ulong from, ulong to)
        {
            bool result = false;
            // A black pawn leaving bits 48 to 55 for bits 32 to 39, or a white pawn leaving bits 8
            // to 15 for bits 24 to 31, is a double step. For example, from 0x1000 (bit 12) to
            // 0x10000000 (bit 28) returns true. Neither the file nor the pawn colour is checked.
            if ((0x00FF000000000000UL & from) != 0 && (0x000000FF00000000UL & to) != 0)
            {
                result = true;
            }
            else if ((0x000000000000FF00UL & from) != 0 && (0x00000000FF000000UL & to) != 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// add a piece at a given position
        /// </summary>
        /// <param name="piece">piece to add</param>
        /// <param name="to">bitboard for determining square</param>
        public void AddPiece(Pieces piece, BitboardSquare to)
        {
            // Unlike the mask overload, this one also keeps Board and the rotated boards in step
            // with the piece fields.
            AddPiece(piece, to.SquareMask());
            Board |= to.SquareMask();
            RotatedA8H1 |= to.A8H1Mask();
            RotatedA1H8 |= to.A1H8Mask();
            RotatedR90 |= to.R90Mask();
            RotatedL90 |= to.L90Mask();
        }

        /// <summary>
        /// remove a piece from a given position
        /// </summary>
        /// <param name="piece">piece to remove</param>
        /// <param name="square">bitboard for determining square</param>
        public void RemovePiece(Pieces piece, BitboardSquare square)
        {
            ulong mask = square.SquareMask();
            RemovePiece(piece, mask);
            Board &= ~mask;
            RotatedA8H1 &= ~square.A8H1Mask();
            RotatedA1H8 &= ~square.A1H8Mask();
            RotatedR90 &= ~square.R90Mask();
            RotatedL90 &= ~square.L90Mask();
        }

        /// <summary>
        /// remove a piece from a given position
        /// </summary>
        /// <param name="square">bitboard for determining square</param>
        /// <returns>removed piece</returns>
        public Pieces RemovePiece(BitboardSquare square)
        {
            // Piece fields are expected not to overlap, so the first field that holds the square
            // decides the piece; its colour comes from Color.
            Pieces piece = Pieces.None;
            ulong mask = square.SquareMask();
            if ((mask & Pawns) != 0) piece = Color ? Pieces.WhitePawn : Pieces.BlackPawn;
            else if ((mask & Knights) != 0) piece = Color ? Pieces.WhiteKnight : Pieces.BlackKnight;
            else if ((mask & Bishops) != 0) piece = Color ? Pieces.WhiteBishop : Pieces.BlackBishop;
            else if ((mask & Rooks) != 0) piece = Color ? Pieces.WhiteRook : Pieces.BlackRook;
            else if ((mask & Queens) != 0) piece = Color ? Pieces.WhiteQueen : Pieces.BlackQueen;
            else if ((mask & King) != 0) piece = Color ? Pieces.WhiteKing : Pieces.BlackKing;
            // On an empty square nothing changes and Pieces.None is returned.
            if (piece != Pieces.None)
            {
                RemovePiece(piece, square);
            }
            return piece;
        }

        /// <summary>
        /// retrieve a bitboard representing one given piece
        /// </summary>
        /// <param name="piece">piece to retrieve</param>
        /// <returns>bitboard representing given piece</returns>
        public ulong GetPiece(Pieces piece)
        {
            // White and black pieces return the same field; Pieces.None and unknown values return
            // 0.
            ulong result = 0;
            switch (piece)
            {
                case Pieces.WhiteKing:
                case Pieces.BlackKing:
                    result = King;
                    break;
                case Pieces.WhiteQueen:
                case Pieces.BlackQueen:
                    result = Queens;
                    break;
                case Pieces.WhiteRook:
                case Pieces.BlackRook:
                    result = Rooks;
                    break;
                case Pieces.WhiteBishop:
                case Pieces.BlackBishop:
                    result = Bishops;
                    break;
                case Pieces.WhiteKnight:
                case Pieces.BlackKnight:
                    result = Knights;
                    break;
                case Pieces.WhitePawn:
                case Pieces.BlackPawn:
                    result = Pawns;
                    break;
            }
            return result;
        }

        #region fields

        /// <summary>
        /// pieces of side to move represented
        /// as sixty-four-bit integer field
        /// </summary>
        public ulong Board;
        /// <summary>
        /// king of side to move
        /// </summary>
        public ulong King;
        /// <summary>
        /// queens of side to move
        /// </summary>
        public ulong Queens;
        /// <summary>
        /// rooks of side to move
        /// </summary>
        public ulong Rooks;
        /// <summary>
        /// bishops of side to move
        /// </summary>
        public ulong Bishops;
        /// <summary>
        /// knights of side to move
        /// </summary>
        public ulong Knights;
        /// <summary>
        /// pawns of side to move
        /// </summary>
        public ulong Pawns;
        /// <summary>
        /// pieces of side to move expressed in 90 degrees rotated bitboard
        /// </summary>
        public ulong RotatedR90;
        /// <summary>
        /// pieces of side to move expressed in 90 degrees left rotated bitboard
        /// </summary>
        public ulong RotatedL90;
        /// <summary>
        /// pieces of side to move expressed in 45 degrees a1 h8 rotated bitboard
        /// </summary>
        public ulong RotatedA1H8;
        /// <summary>
        /// pieces of side to move expressed in 45 degrees a8 h1 rotated bitboard
        /// </summary>
        public ulong RotatedA8H1;
        /// <summary>
        /// pieces of the other side pinning pieces of side to move
        /// </summary>
        public ulong Pinning;
        /// <summary>
        /// pieces of side to move pinned by the other side
        /// </summary>
        public ulong Pinned;
        /// <summary>
        /// square for en passant capturing
        /// represented as one bit in a sixty-four bit integer
        /// </summary>
        public ulong Enpassant;
        /// <summary>
        /// square where neighbour pawn was moved, set during the previous half move
        /// </summary>
        public ulong CaptureEnpassant;
        /// <summary>
        /// not moved yet (rook on h1 or h8)
        /// </summary>
        public bool canCastleKingside;
        /// <summary>
        /// not moved yet (rook on a1 or a8)
        /// </summary>
        public bool canCastleQueenside;
        /// <summary>
        /// color of the side to move
        /// </summary>
        public bool Color;
        public bool IsKingMated;
        public bool IsKingInCheck;
        public bool IsKingStaleMated;

        #endregion
    }

}
