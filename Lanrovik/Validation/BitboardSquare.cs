using System;

namespace Lanrovik.Validation
{
    /// <summary>
    /// One square of the board. Squares are numbered 0..63 with a1 = 0, b1 = 1, h1 = 7, a2 = 8
    /// and h8 = 63. The bit of square s follows StandardMoves: each byte holds one row and its
    /// high bit is the a-file, so the bit is 8 * (s / 8) + 7 - s % 8 (a1 = 0x80, h8 = bit 56).
    /// </summary>
    [CLSCompliant(false)]
    public class BitboardSquare
    {
        private int coSquare;

        public BitboardSquare(int square)
        {
            coSquare = square;
        }

        public int Square
        {
            get
            {
                return coSquare;
            }
            set
            {
                coSquare = value;
            }
        }

        /// <summary>
        /// The square in algebraic notation, such as "e4".
        /// </summary>
        public string AlphaSquare
        {
            get
            {
                return SquareToAlpha(coSquare);
            }
            set
            {
                coSquare = AlphaToSquare(value);
            }
        }

        public ulong SquareMask()
        {
            return Mask(coSquare);
        }

        /// <summary>
        /// The square's bit in the board turned by 90 degrees.
        /// </summary>
        public ulong R90Mask()
        {
            int row = coSquare / 8;
            int colm = coSquare % 8;
            return 1UL << (8 * colm + 7 - row);
        }

        /// <summary>
        /// The square's bit in the board turned by 90 degrees the other way.
        /// </summary>
        public ulong L90Mask()
        {
            int row = coSquare / 8;
            int colm = coSquare % 8;
            return 1UL << (8 * (7 - colm) + 7 - row);
        }

        /// <summary>
        /// The square's bit in the board turned by 45 degrees along the a1-h8 diagonals.
        /// </summary>
        public ulong A1H8Mask()
        {
            int row = coSquare / 8;
            int colm = coSquare % 8;
            return 1UL << (8 * colm + (7 - row + colm) % 8);
        }

        /// <summary>
        /// The square's bit in the board turned by 45 degrees along the a8-h1 diagonals.
        /// </summary>
        public ulong A8H1Mask()
        {
            int row = coSquare / 8;
            int colm = coSquare % 8;
            return 1UL << (8 * (7 - colm) + (row + colm) % 8);
        }

        public override string ToString()
        {
            return AlphaSquare;
        }

        /// <summary>
        /// The bit of a square given as "e4"; 0 for text that is no square, such as "-".
        /// </summary>
        public static ulong Mask(string alpha)
        {
            int square = AlphaToSquare(alpha);
            return square < 0 ? 0 : Mask(square);
        }

        public static ulong Mask(int square)
        {
            return 1UL << (8 * (square / 8) + 7 - square % 8);
        }

        /// <summary>
        /// The square of the highest bit set in the mask; -1 for an empty mask.
        /// </summary>
        public static int MaskToSquare(ulong mask)
        {
            int bit = 63;
            while (bit >= 0 && (mask & (1UL << bit)) == 0)
            {
                bit--;
            }
            // The mapping between square and bit is its own inverse.
            return bit < 0 ? -1 : 8 * (bit / 8) + 7 - bit % 8;
        }

        public static string MaskToAlpha(ulong mask)
        {
            return SquareToAlpha(MaskToSquare(mask));
        }

        public static string SquareToAlpha(int square)
        {
            return new string(new char[] { (char)('a' + square % 8), (char)('1' + square / 8) });
        }

        /// <summary>
        /// The mask of a whole rank, '1' to '8', or of a whole file, 'a' to 'h'.
        /// </summary>
        public static ulong RowOrColm(char rowOrColm)
        {
            ulong mask = 0;
            if (rowOrColm >= '1' && rowOrColm <= '8')
            {
                mask = 0xFFUL << (8 * (rowOrColm - '1'));
            }
            else if (rowOrColm >= 'a' && rowOrColm <= 'h')
            {
                mask = 0x0101010101010101UL << (7 - (rowOrColm - 'a'));
            }
            return mask;
        }

        private static int AlphaToSquare(string alpha)
        {
            if (alpha == null || alpha.Length < 2 ||
                alpha[0] < 'a' || alpha[0] > 'h' || alpha[1] < '1' || alpha[1] > '8')
            {
                return -1;
            }
            return (alpha[0] - 'a') + 8 * (alpha[1] - '1');
        }
    }
}
