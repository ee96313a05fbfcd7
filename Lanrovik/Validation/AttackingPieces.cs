using System;

namespace Lanrovik.Validation
{
    /// <summary>
    /// The masks that StandardMoves fills while it looks at a king: the four lines through the
    /// king, and for each kind of piece the enemy pieces of that kind that give check.
    /// </summary>
    [CLSCompliant(false)]
    public class AttackingPieces
    {
        public ulong DiagonalLR;
        public ulong DiagonalRL;
        public ulong Files;
        public ulong Ranks;
        public ulong Queen;
        public ulong Rook;
        public ulong Bishop;
        public ulong Knight;
        public ulong Pawn;

        public void Clear()
        {
            DiagonalLR = DiagonalRL = Files = Ranks = 0;
            Queen = Rook = Bishop = Knight = Pawn = 0;
        }

        /// <summary>
        /// The number of checking pieces.
        /// </summary>
        public int Count
        {
            get
            {
                return StandardMoves.CountBits(Queen | Rook | Bishop | Knight | Pawn);
            }
        }
    }
}
