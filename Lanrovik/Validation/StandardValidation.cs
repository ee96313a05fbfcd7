/*
 * Validates and plays chess moves on two bitboard positions, one per colour, and reports each
 * change through delegate events. Move(piece, from, to) records the squares in coFromSquare and
 * coToSquare and checks them against StandardMoves.LegalMoves. It then applies capture, en
 * passant, castling and promotion, restores both boards if the mover's king ends in check, and on
 * success updates counters and castling rights and flips SideToMove. Move(algebraic) works out the
 * origin square from notation, bitboards and pins, then calls it. Positions load through the
 * IPositionEvents methods and leave through Parse, which feeds FenNotation.
 */
using System;
using System.Collections;
using System.Text;
using Lanrovik.General;
using Lanrovik.Parsers;

namespace Lanrovik.Validation {
    /// <summary>
    /// Acts both as the validating board and as an IPositionEvents sink. The same object can
    /// receive a position from the FEN parser and send its own position back out. All game state
    /// lives in instance fields, so every call on one instance works on the same board and move
    /// record.
    /// </summary>
    [CLSCompliant(false)]
    public class StandardValidation : IPositionEvents, IValidation {
        // Castling values
        public enum Castling {
            /// <summary>
            /// Castle returns this for any move that is not a castle. That includes king and rook
            /// moves whose only effect inside Castle is to clear castling rights. Move then plays
            /// it as an ordinary move.
            /// </summary>
            CASTLING_NO,
            /// <summary>
            /// CASTLING_KING and CASTLING_QUEEN are returned only after Castle has already moved
            /// both the king and the rook on the attacker's board.
            /// </summary>
            CASTLING_KING,
            CASTLING_QUEEN,
            /// <summary>
            /// Returned when the king's passing or arrival square is attacked, after the attacker's
            /// board has been restored from its copy. Move has no case for it, so the move stays
            /// refused.
            /// </summary>
            CASTLING_THROUGH_CHECK,
            /// <summary>
            /// Returned when the king already stands in check before castling, with nothing moved.
            /// Like CASTLING_THROUGH_CHECK, it leaves IsValidMove false in Move.
            /// </summary>
            CASTLING_ERR
        }

        /// <summary>
        /// One row per castle, indexed by castlePosition in Castle: 0 white kingside, 1 white
        /// queenside, 2 black kingside, 3 black queenside. Column 0 is both the king's passing
        /// square and the rook's destination, column 1 is the king's destination, and column 2 is
        /// the rook's corner. For row 1 the king goes to d1 and then c1, and the rook goes from a1
        /// to d1.
        /// </summary>
        private static string[,] coCastleSq = new string[4, 3]{
                                            {"f1", "g1", "h1"},
                                            {"d1", "c1", "a1"},
                                            {"f8", "g8", "h8"},
                                            {"d8", "c8", "a8"}
                                        };


        //
        // Delegates
        //
        private delegate void AfterMove(Chess.Pieces piece, string from, string to);
        /// <summary>
        /// BeforeMove and AfterMove are raised by the square-based Move at its start and at its
        /// end, for accepted and refused moves alike.
        /// </summary>
        private delegate void BeforeMove(Chess.Pieces piece, string from, string to);
        /// <summary>
        /// The public delegates match the IPositionEvents methods one to one.
        /// AddEvents(IPositionEvents) wires each to the matching method, and Parse raises them.
        /// </summary>
        public delegate void EventCastling(bool WK, bool WQ, bool BK, bool BQ);
        public delegate void EventEnpassant(string Enpassant);
        public delegate void EventFinished();
        public delegate void EventFullMoves(int number);
        public delegate void EventHalfMoves(int number);
        public delegate void EventPlacePiece(Chess.Pieces piece, int square);
        public delegate void EventSideToMove(bool bColor);
        public delegate void EventStarting();
        private delegate void KingIsFree();
        private delegate void KingIsInCheck();
        private delegate void KingIsMated();
        private delegate void KingIsStaleMated();
        /// <summary>
        /// The handler picks the promotion piece by writing to the ref argument. Leaving it as None
        /// keeps the pawn unpromoted.
        /// </summary>
        private delegate void Promotion(bool color, string square, ref Chess.Pieces piece);
        private delegate void RedrawBoard();
        /// <summary>
        /// In the calls made here, the operation is MOVE, ADD or Delete. ToSquare is null for ADD
        /// and Delete, and the piece is None except for ADD.
        /// </summary>
        private delegate void UpdateBoard(Chess.Operation op, string FromSquare, string ToSquare, Chess.Pieces piece);

        //
        // Field variables
        //
        public const string WHITEPIECES = "W";
        /// <summary>
        /// WHITEPIECES and BLACKPIECES are the only keys ever put into coPieceTable.
        /// </summary>
        public const string BLACKPIECES = "B";
        public const string SQUARE = "S";

        private ulong coMovePieceBoard;

        /// <summary>
        /// Move calls ClearMove on this record, refills its per-move fields and then adjusts its
        /// HalfMove and FullMove counters. NewBoard calls Clear on it instead.
        /// </summary>
        private ChessMove coMove;

        /// <summary>
        /// Square is only stored and returned here; nothing in this class reads it.
        /// </summary>
        private int coSquare;
        /// <summary>
        /// Move sets MovedTo and MovedFrom from its arguments as soon as validation starts, before
        /// any check. They therefore also hold refused moves, but are not set when validation is
        /// off.
        /// </summary>
        private string coMovedTo;
        private string coMovedFrom;

        /// <summary>
        /// Holds the outcome of the last square-based Move. Move(algebraic) leaves it unchanged
        /// when it cannot resolve an origin square.
        /// </summary>
        private bool coValidMove;
        private bool coSideToMove;
        /// <summary>
        /// When this is false, both Move overloads accept everything without touching the bitboards
        /// or the side to move.
        /// </summary>
        private bool coIsValidating;

        /// <summary>
        /// Scratch object handed to every StandardMoves check, mate and pin call. Its contents are
        /// not read anywhere in this class.
        /// </summary>
        AttackingPieces coAttackingPieces = new AttackingPieces();
        /// <summary>
        /// Set by Move(algebraic) from a promotion letter and read by PromotePawn and by the
        /// board-update step in Move. It is reset to None after that update fires and again at the
        /// end of every algebraic move.
        /// </summary>
        Chess.Pieces coPromotionPiece = Chess.Pieces.None;
        /// <summary>
        /// Holds the two ChessPosition objects keyed W and B. The constructor creates both entries,
        /// and afterwards they are only changed in place through their own methods, never replaced.
        /// </summary>
        private Hashtable coPieceTable;
        /// <summary>
        /// coFromSquare and coToSquare are set by Move and then read by Qualified, Castle and
        /// PromotePawn during the same call, instead of being passed as arguments.
        /// </summary>
        BitboardSquare coFromSquare;
        BitboardSquare coToSquare;

        /// <summary>
        /// The FEN reader and writer, linked to this object in both directions by the constructor.
        /// </summary>
        FenNotation coFenNotation;

        //
        // External Events
        // applications registers event handler with these event
        //
        Promotion coPromotionEvent;
        KingIsMated coKingIsMatedEvent;
        KingIsStaleMated coKingIsStaleMatedEvent;
        KingIsInCheck coKingIsInCheckEvent;
        KingIsFree coKingIsFreeEvent;
        BeforeMove coBeforeMoveEvent;
        AfterMove coAfterMoveEvent;
        UpdateBoard coUpdateBoardEvent;
        RedrawBoard coRedrawBoardEvent;
        EventPlacePiece coPlacePieceEvent;
        EventSideToMove coSideToMoveEvent;
        EventCastling coCastlingEvent;
        EventEnpassant coEnpassantEvent;
        EventHalfMoves coHalfMovesEvent;
        EventFullMoves coFullMovesEvent;
        EventFinished coFinishedEvent;
        EventStarting coStartingEvent;
        //
        // Constructor and Destructor
        //
        public StandardValidation() {
            // Validation starts switched on with white to move. A game is normally set up
            // afterwards by NewBoard or by assigning FenNotation.
            coMove = new ChessMove();
            coFromSquare = new BitboardSquare(0);
            coToSquare = new BitboardSquare(0);
            coPieceTable = new Hashtable();
            coFenNotation = new FenNotation();
            // Validation and the FEN parser subscribe to each other's events. Parsing FEN fills
            // this board, and Parse on this board fills the FEN object.
            coFenNotation.AddEvents(this);
            AddEvents((IPositionEvents)coFenNotation);
            // The true argument builds the white position and false the black one, matching
            // GetPosition(true) and GetPosition(false).
            coPieceTable[WHITEPIECES] = new ChessPosition(true);
            coPieceTable[BLACKPIECES] = new ChessPosition(false);
            coIsValidating = true;
            SideToMove = true;
        }

        //
        // Fields
        //
        public IPositionEvents PositionEvents{
            get {
                // Returns this object itself, so callers can feed a position straight into the
                // board through IPositionEvents.
                return this;
            }
        }

        public string FenNotation {
            get {
                // The FEN text is rebuilt by replaying the whole position through the events
                // first.
                Parse();
                return coFenNotation.ToString();
            }
            set {
                // The parsed position reaches this board only through the IPositionEvents methods
                // below, called as the handlers linked in the constructor.
                coFenNotation.Parse(value);
            }
        }

        public string FenFormat {
            set {
                // Write-only. The value is forwarded unchanged to the FEN object's Format.
                coFenNotation.Format = value;
            }
        }

        private ulong MovePieceBoard{
            set{
                coMovePieceBoard = value;
            }
            get{
                return coMovePieceBoard;
            }
        }

        public ChessMove CurrentMove {
            get{
                // Every method here goes through this property, so all reads and writes reach the
                // single coMove object.
                return coMove;
            }
        }

        public int Square {
            set {
                coSquare = value;
            }
            get {
                return coSquare;
            }
        }

        public string MovedTo{
            set {
                coMovedTo = value;
            }
            get {
                return coMovedTo;
            }
        }


        public string  MovedFrom {
            set {
                coMovedFrom = value;
            }
            get {
                return coMovedFrom;
            }
        }

        public string Notation {
            get {
                // Returns only the move text from ChessMove.ToString, without the move-number
                // prefix that FullNotation adds.
                return CurrentMove.ToString();
            }
        }

        public string FullNotation{
            get {
                StringBuilder move = new StringBuilder();
                // After white has moved, the number is one less, so black's move is shown as
                // "N...". For example, FullMove 5 with black to move gives "4...".
                int fullMove = CurrentMove.SideToMove ? CurrentMove.FullMove : CurrentMove.FullMove - 1 ;
                move.Append(fullMove.ToString());
                move.Append(CurrentMove.SideToMove ? "." : "...");
                move.Append(CurrentMove.ToString());
                return move.ToString();
            }
        }

        public bool IsValidMove {
            set {
                coValidMove = value;
            }
            get {
                return coValidMove;
            }
        }

        /// <summary>
        /// True means white to move. The constructor, NewBoard and the upper-case letter choice in
        /// Move(algebraic) all treat true as white.
        /// </summary>
        public bool SideToMove{
            set{
                coSideToMove = value;
            }
            get{
                return coSideToMove;
            }
        }
        //
        // Events Internal
        //
        event Promotion EventPromotion{
            add {
                coPromotionEvent += value;
            }
            remove {
                coPromotionEvent -= value;
            }
        }

        event KingIsMated EventKingIsMated{
            add {
                coKingIsMatedEvent += value;
            }
            remove {
                coKingIsMatedEvent -= value;
            }
        }

        event KingIsStaleMated EventKingIsStaleMated{
            add {
                coKingIsStaleMatedEvent += value;
            }
            remove {
                coKingIsStaleMatedEvent -= value;
            }
        }

        event KingIsInCheck EventKingIsInCheck{
            add {
                coKingIsInCheckEvent += value;
            }
            remove {
                coKingIsInCheckEvent -= value;
            }
        }

        event KingIsFree EventKingIsFree{
            add {
                coKingIsFreeEvent += value;
            }
            remove {
                coKingIsFreeEvent -= value;
            }
        }

        event BeforeMove EventBeforeMove {
            add {
                coBeforeMoveEvent += value;
            }
            remove {
                coBeforeMoveEvent -= value;
            }
        }

        event AfterMove EventAfterMove {
            add {
                coAfterMoveEvent += value;
            }
            remove {
                coAfterMoveEvent -= value;
            }

        }

        event UpdateBoard EventUpdateBoard {
            add {
                coUpdateBoardEvent += value;
            }
            remove {
                coUpdateBoardEvent -= value;
            }

        }

        event RedrawBoard EventRedrawBoard {
            add {
                coRedrawBoardEvent += value;
            }
            remove {
                coRedrawBoardEvent -= value;
            }

        }

        /// <summary>
        /// Each public event adds to or removes from the same field that AddEvents(IPositionEvents)
        /// fills, so handlers added either way run together when Parse fires.
        /// </summary>
        public event EventPlacePiece EventPlacePieceHandler {
            add {
                coPlacePieceEvent += value;
            }
            remove {
                coPlacePieceEvent -= value;
            }
        }

        public event EventSideToMove EventSideToMoveHandler {
            add {
                coSideToMoveEvent += value;
            }
            remove {
                coSideToMoveEvent -= value;
            }
        }

        public event EventCastling EventCastlingHandler {
            add {
                coCastlingEvent += value;
            }
            remove {
                coCastlingEvent -= value;
            }
        }

        public event EventEnpassant EventEnpassantHandler {
            add {
                coEnpassantEvent += value;
            }
            remove {
                coEnpassantEvent -= value;
            }
        }

        public event EventHalfMoves EventHalfMovesHandler {
            add {
                coHalfMovesEvent += value;
            }
            remove {
                coHalfMovesEvent -= value;
            }
        }

        public event EventFullMoves EventFullMovesHandler {
            add {
                coFullMovesEvent += value;
            }
            remove {
                coFullMovesEvent -= value;
            }
        }

        public event EventFinished EventFinishedHandler {
            add {
                coFinishedEvent += value;
            }
            remove {
                coFinishedEvent -= value;
            }
        }

        public event EventStarting EventStartingHandler {
            add {
                coStartingEvent += value;
            }
            remove {
                coStartingEvent -= value;
            }
        }

        //
        // Methods
        //
        public ChessPosition GetPosition(bool color) {
            string key = color ? WHITEPIECES : BLACKPIECES;
            return (ChessPosition)coPieceTable[key];
        }

        /// <summary>
        /// Resets both positions and the whole move record, then gives the move to white.
        /// </summary>
        public void NewBoard() {
            ChessPosition piece = (ChessPosition)coPieceTable[WHITEPIECES];
            piece.NewBoard();
            piece = (ChessPosition)coPieceTable[BLACKPIECES];
            piece.NewBoard();
            CurrentMove.Clear();
            SideToMove = true;
        }

        /// <summary>
        /// Does less than NewBoard. It sets only CurrentMove.SideToMove, not this class's
        /// SideToMove, and does not touch the counters. Starting calls it when a position is being
        /// loaded.
        /// </summary>
        public void ClearBoard() {
            ChessPosition piece = (ChessPosition)coPieceTable[WHITEPIECES];
            piece.ClearBoard();
            piece = (ChessPosition)coPieceTable[BLACKPIECES];
            piece.ClearBoard();
            CurrentMove.SideToMove = true;
        }

        /// <summary>
        /// Move calls this for every move that passed the legality test. For king and rook moves it
        /// updates the attacker's castling rights. For a king move that matches a castling pattern,
        /// it plays the whole castle on the attacker's board, testing each king step for check, and
        /// reports the result.
        /// </summary>
        public Castling Castle(Chess.Pieces piece, string fromSquare, string toSquare, ChessPosition Attacker, ChessPosition Attacked) {
            ulong from = BitboardSquare.Mask(fromSquare);
            ulong to = BitboardSquare.Mask(toSquare);
            Castling successfull = Castling.CASTLING_NO;
            Chess.Pieces rook = Chess.Pieces.None;
            int castlePosition = -1;
            // Only a king move can be a castle; the rook branches below just drop rights.
            if (piece == Chess.Pieces.WhiteKing) {
                rook = Chess.Pieces.WhiteRook;
                // The & binds tighter than |, so this reads to | (from & mask). It is true only
                // when every bit of the mask is present in to or in the masked from.
                if ((to | from & 0x000000000000000A) == 0x000000000000000A) {
                    //short castling
                    castlePosition = 0;
                    successfull = Castling.CASTLING_KING;
                }
                else if ((to | from & 0x0000000000000028) == 0x0000000000000028) {
                    //long castling
                    castlePosition = 1;
                    successfull = Castling.CASTLING_QUEEN;
                }
                else {
                    // Any other king move gives up both castling rights at once.
                    Attacker.canCastleQueenside = false;
                    Attacker.canCastleKingside = false;
                }
            }
            else if (piece == Chess.Pieces.BlackKing) {
                rook = Chess.Pieces.BlackRook;
                // The same two-bit test for the black king, with masks 56 bits higher than
                // white's.
                if ((to | from & 0x0A00000000000000) == 0x0A00000000000000) {
                    //short castling
                    castlePosition = 2;
                    successfull = Castling.CASTLING_KING;
                }
                else if ((to | from & 0x2800000000000000) == 0x2800000000000000) {
                    //long castling
                    castlePosition = 3;
                    successfull = Castling.CASTLING_QUEEN;
                }
                else {
                    Attacker.canCastleQueenside = false;
                    Attacker.canCastleKingside = false;
                }
            }
            else if (piece == Chess.Pieces.WhiteRook) {
                // Moving a rook off its corner square removes castling rights on that side only.
                // Column 2 of coCastleSq holds the rook's starting corner.
                if (fromSquare == coCastleSq[1, 2]) {
                    Attacker.canCastleQueenside = false;
                }
                else if (fromSquare == coCastleSq[0, 2]) {
                    Attacker.canCastleKingside = false;
                }
            }
            else if (piece == Chess.Pieces.BlackRook) {
                // The black rook counterpart, using rows 3 and 2 of coCastleSq.
                if (fromSquare == coCastleSq[3, 2]) {
                    Attacker.canCastleQueenside = false;
                }
                else if (fromSquare == coCastleSq[2, 2]) {
                    Attacker.canCastleKingside = false;
                }
            }

            // Castling runs in three steps: the king may not start in check, it moves to the
            // rook's destination square, then on to its final square. Each step is tested for
            // check before the rook is moved.
            if (castlePosition != -1) {
                ChessPosition backup = new ChessPosition(Attacker);
                // New squares are built from coFromSquare and coToSquare. The shared squares
                // therefore keep the king's given from and to squares for Move's later events and
                // notation.
                BitboardSquare fSquare = new BitboardSquare(coFromSquare.Square);
                BitboardSquare tSquare = new BitboardSquare(coToSquare.Square);
                // The starting check reads the attacker's IsKingInCheck property. The two later
                // steps call StandardMoves.IsKingInCheck on the position after each king step.
                if (!Attacker.IsKingInCheck) {
                    tSquare.AlphaSquare = coCastleSq[castlePosition, 0];
                    // First king step onto the passing square. For row 0 the king lands on f1.
                    Attacker.MovePiece(piece, fSquare, tSquare);
                    if (!StandardMoves.IsKingInCheck(Attacker, Attacked, coAttackingPieces)) {
                        fSquare.AlphaSquare = coCastleSq[castlePosition, 0];
                        tSquare.AlphaSquare = coCastleSq[castlePosition, 1];
                        // Second king step, from column 0 to column 1. For row 0 this is f1 to g1.
                        Attacker.MovePiece(piece, fSquare, tSquare);

                        if (!StandardMoves.IsKingInCheck(Attacker, Attacked, coAttackingPieces)) {
                            fSquare.AlphaSquare = coCastleSq[castlePosition, 2];
                            tSquare.AlphaSquare = coCastleSq[castlePosition, 0];
                            // The rook moves only after both king steps are safe. For row 0 this
                            // is h1 to f1.
                            Attacker.MovePiece(rook, fSquare, tSquare);
                            if (coUpdateBoardEvent != null) {
                                // Only the rook move is reported here. The king move is reported
                                // later by Move through the normal update-board event.
                                coUpdateBoardEvent(Chess.Operation.MOVE, coCastleSq[castlePosition, 2], coCastleSq[castlePosition, 0], Chess.Pieces.None);
                            }
                            //remove castling right
                            Attacker.canCastleKingside = false;
                            Attacker.canCastleQueenside = false;
                        }
                        else
                            successfull = Castling.CASTLING_THROUGH_CHECK;
                    }
                    else {
                        //King is in check while moving through
                        successfull = Castling.CASTLING_THROUGH_CHECK;
                    }
                }
                else {
                    //King is in check
                    successfull = Castling.CASTLING_ERR;
                }

                // Only a failed pass through check rolls the attacker back to the backup.
                // CASTLING_ERR returns before any piece has been moved.
                if (successfull == Castling.CASTLING_THROUGH_CHECK)
                    Attacker.Copy(backup);
            }

            return successfull;
        }

        /// <summary>
        /// Move calls this after the piece has been moved to coToSquare and the move has passed the
        /// self-check test. The pawn is removed from coToSquare, and the new piece is placed there
        /// through PlacePiece, which picks the board from the piece's colour.
        /// </summary>
        public void PromotePawn(Chess.Pieces piece, ChessPosition Attacker) {
            Chess.Pieces promoteTo = Chess.Pieces.None;
            // A promotion piece preset by algebraic input is applied straight away. Otherwise the
            // promotion event is asked, but only when a pawn reaches its last rank: row 8 for
            // white, row 1 for black.
            if (coPromotionPiece != Chess.Pieces.None) {
                Attacker.RemovePiece(piece, coToSquare.SquareMask());
                PlacePiece(coPromotionPiece, coToSquare.Square);
                // Only the notation letter of the new piece is kept in the move record.
                CurrentMove.Promotion = Chess.PieceToNotation(coPromotionPiece);
            }
            else {
                if (Chess.Pieces.WhitePawn == piece && StandardMoves.BitRow(coToSquare.SquareMask()) == 8 ||
                    Chess.Pieces.BlackPawn == piece && StandardMoves.BitRow(coToSquare.SquareMask()) == 1) {
                    if (coPromotionEvent != null) {
                        // SideToMove still holds the mover's colour here, because Move flips it
                        // only later. coToSquare.ToString() gives the handler the target square.
                        coPromotionEvent(SideToMove, coToSquare.ToString(), ref promoteTo);
                        // A handler that returns None leaves the pawn standing on the last rank.
                        if (promoteTo != Chess.Pieces.None) {
                            Attacker.RemovePiece(piece, coToSquare.SquareMask());
                            PlacePiece(promoteTo, coToSquare.Square);
                            CurrentMove.Promotion = Chess.PieceToNotation(promoteTo);
                            if (coUpdateBoardEvent != null)
                                coUpdateBoardEvent(Chess.Operation.ADD, coFromSquare.ToString(), null, promoteTo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the whole position to every IPositionEvents subscriber in a fixed order: Starting,
        /// one PlacePiece per occupied square, side to move, castling rights, the en passant square
        /// if any, half moves, full moves, then Finished. Subscribers such as the FEN object see
        /// Starting first and Finished last.
        /// </summary>
        public void Parse() {
            if (coStartingEvent != null)
                coStartingEvent();

            Chess.Pieces bitPiece = Chess.Pieces.None;
            ChessPosition whitePosition = GetPosition(true);
            ChessPosition blackPosition = GetPosition(false);

            // Walks every square from the highest bit down to bit 0 and reports each occupied
            // square through the place-piece event. White bitboards are tested before black ones,
            // so if both colours hold the same bit, the white piece is reported.
            for (ulong index = 0x8000000000000000; index > 0; index >>= 1) {
                if ((index & whitePosition.Queens) > 0) {
                    bitPiece = Chess.Pieces.WhiteQueen;
                }
                else if ((index & whitePosition.Rooks) > 0) {
                    bitPiece = Chess.Pieces.WhiteRook;
                }
                else if ((index & whitePosition.Bishops) > 0) {
                    bitPiece = Chess.Pieces.WhiteBishop;
                }
                else if ((index & whitePosition.Knights) > 0) {
                    bitPiece = Chess.Pieces.WhiteKnight;
                }
                else if ((index & whitePosition.Pawns) > 0) {
                    bitPiece = Chess.Pieces.WhitePawn;
                }
                else if ((index & whitePosition.King) > 0) {
                    bitPiece = Chess.Pieces.WhiteKing;
                }
                else if ((index & blackPosition.Queens) > 0) {
                    bitPiece = Chess.Pieces.BlackQueen;
                }
                else if ((index & blackPosition.Rooks) > 0) {
                    bitPiece = Chess.Pieces.BlackRook;
                }
                else if ((index & blackPosition.Bishops) > 0) {
                    bitPiece = Chess.Pieces.BlackBishop;
                }
                else if ((index & blackPosition.Knights) > 0) {
                    bitPiece = Chess.Pieces.BlackKnight;
                }
                else if ((index & blackPosition.Pawns) > 0) {
                    bitPiece = Chess.Pieces.BlackPawn;
                }
                else if ((index & blackPosition.King) > 0) {
                    bitPiece = Chess.Pieces.BlackKing;
                }
                else {
                    bitPiece = Chess.Pieces.None;
                }

                if (bitPiece != Chess.Pieces.None) {
                    if (coPlacePieceEvent != null) {
                        // MaskToSquare turns the single bit into the square index that PlacePiece
                        // expects.
                        coPlacePieceEvent(bitPiece, BitboardSquare.MaskToSquare(index));
                    }
                }
            }

            if (coSideToMoveEvent != null) {
                coSideToMoveEvent(SideToMove);
            }

            if (coCastlingEvent != null) {
                coCastlingEvent(whitePosition.canCastleKingside, whitePosition.canCastleQueenside,
                    blackPosition.canCastleKingside, blackPosition.canCastleQueenside);
            }

            // At most one en passant square is sent, and white's stored pawn is checked first.
            if (whitePosition.Enpassant != 0) {
                // The en passant square is announced only when an enemy pawn stands directly
                // beside the pawn that just double-moved. The square behind that pawn is derived
                // by shifting it one rank back (>> 8 for white, << 8 for black).
                if (  ( (blackPosition.Pawns & (whitePosition.Enpassant << 1)) > 0
                     || (blackPosition.Pawns & (whitePosition.Enpassant >> 1)) > 0 )
                     && coEnpassantEvent != null )
                    coEnpassantEvent(BitboardSquare.MaskToAlpha(whitePosition.Enpassant >> 8));
            }
            else if (blackPosition.Enpassant != 0) {
                if ((whitePosition.Pawns & (blackPosition.Enpassant << 1)) > 0 ||
                    (whitePosition.Pawns & (blackPosition.Enpassant >> 1)) > 0) {
                    if (coEnpassantEvent != null) {
                        coEnpassantEvent(BitboardSquare.MaskToAlpha(blackPosition.Enpassant << 8));
                    }
                }
            }

            // Both counters come from CurrentMove, so they hold the last move played here or the
            // last values loaded.
            if (coHalfMovesEvent != null) {
                coHalfMovesEvent(CurrentMove.HalfMove);
            }

            if (coFullMovesEvent != null) {
                coFullMovesEvent(CurrentMove.FullMove);
            }

            if (coFinishedEvent != null) {
                coFinishedEvent();
            }
        }


        /// <summary>
        /// Writes any bitboard to the console through StandardMoves.ToString, followed by a line
        /// break.
        /// </summary>
        public void PrintBoard(ulong uboard) {
            Console.Write(StandardMoves.ToString(uboard));
            Console.WriteLine("");
        }

        public void PrintBoard() {
            Console.Write(this.ToString());
            Console.WriteLine("");
        }

        /// <summary>
        /// Both boards' occupancy is merged into one mask before printing. The text can therefore
        /// show which squares are filled, but not the colour or kind of piece on them.
        /// </summary>
        public override string ToString() {
            ChessPosition piece = (ChessPosition)coPieceTable[WHITEPIECES];
            ulong uboard = piece.Board;
            piece = (ChessPosition)coPieceTable[BLACKPIECES];
            uboard |= piece.Board;
            return StandardMoves.ToString(uboard);
        }

        /// <summary>
        /// Finds the extra text needed to tell this move apart in algebraic notation. Other pieces
        /// of the same kind that can reach the target, with pinned ones removed, decide the result.
        /// A shared rank gives the file. A shared file gives the rank. Both give the full square.
        /// Neither gives the file.
        /// </summary>
        public string Qualified(Chess.Pieces piece, string fromSquare, ChessPosition Attacker, ChessPosition Attacked) {
            string qualify = "";
            ulong otherPieces = 0;
            // Candidates are the attacker's pieces of the same kind that attack the target square,
            // minus the moving piece itself. Move must already have set coToSquare and
            // coFromSquare.
            otherPieces = StandardMoves.AttackingSquare(piece, coToSquare.SquareMask(), Attacker, Attacked) & ~coFromSquare.SquareMask();
            // Pins records pinned pieces in Attacker.Pinned, which the next line then removes from
            // the candidates.
            StandardMoves.Pins(coToSquare.SquareMask(), otherPieces, Attacked, Attacker, coAttackingPieces);
            otherPieces &= ~Attacker.Pinned;
            if (otherPieces > 0) {
                ulong bit = 0x8000000000000000;
                int row = 0;
                int column = 0;
                int rowFilePosition = StandardMoves.BitRow(coFromSquare.SquareMask());
                int columnFilePosition = StandardMoves.BitColm(coFromSquare.SquareMask());
                int count = 0;
                // Scans all 64 bits. row counts candidates on the mover's rank, and column counts
                // those on its file.
                while (bit > 0) {
                    if ((bit & otherPieces) > 0) {
                        if (rowFilePosition == StandardMoves.BitRow(bit)) {
                            row = row + 1;
                        }

                        if (columnFilePosition == StandardMoves.BitColm(bit)) {
                            column = column + 1;
                        }
                        count++;
                    }
                    bit >>= 1;
                }
                if (count > 0) {
                    if (row > 0 && column > 0) {
                        // For example, a mover on a1 with candidates on a5 and h1 gives the full
                        // "a1".
                        qualify = fromSquare;
                    }
                    else if (row > 0) {
                        // For example, a mover on a1 with a candidate on h1 shares the rank, which
                        // gives "a".
                        qualify = fromSquare[0].ToString();
                    }
                    else if (column > 0) {
                        // For example, a mover on a1 with a candidate on a5 shares the file, which
                        // gives "1".
                        qualify = fromSquare[1].ToString();
                    }
                    else {
                        // With no shared line, such as knights on b1 and f3 both reaching d2, the
                        // move from b1 gets "b".
                        qualify = fromSquare[0].ToString();
                    }
                }
            }
            return qualify;
        }

        /// <summary>
        /// Raises at most one of mated, in check, stalemated or free for the given side, in that
        /// order of priority. A mated king therefore never also gets the check event.
        /// </summary>
        void FireKingEvents(ChessPosition Attacked) {
            if (Attacked.IsKingMated) {
                if (coKingIsMatedEvent != null) {
                    coKingIsMatedEvent();
                }
            }
            else if (Attacked.IsKingInCheck) {
                if (coKingIsInCheckEvent != null) {
                    coKingIsInCheckEvent();
                }
            }
            else if (Attacked.IsKingStaleMated) {
                if (coKingIsStaleMatedEvent != null) {
                    coKingIsStaleMatedEvent();
                }
            }
            else {
                if (coKingIsFreeEvent != null) {
                    coKingIsFreeEvent();
                }
            }
        }


        /// <summary>
        /// Callers pass the piece with its colour, but the boards are picked by SideToMove, not by
        /// the piece. A move is refused, with IsValidMove left false, when the from square lacks
        /// one of the mover's pieces, the target holds one, LegalMoves excludes the target, the
        /// king would be left in check, or castling fails.
        /// </summary>
        public bool Move(Chess.Pieces piece, string fromSquare, string toSquare) {
            if (coBeforeMoveEvent != null) {
                coBeforeMoveEvent(piece, fromSquare, toSquare);
            }

            // With validation off, the move is only reported to the UI and always accepted. No
            // board, counter or side changes happen.
            if (IsValidating) {
                IsValidMove = false;
                ChessPosition AttackerBoard = (ChessPosition)coPieceTable[SideToMove ? WHITEPIECES : BLACKPIECES];
                ChessPosition AttackedBoard = (ChessPosition)coPieceTable[SideToMove ? BLACKPIECES : WHITEPIECES];
                MovedTo = toSquare;
                MovedFrom = fromSquare;
                // Once either king is mated, every further move is accepted without touching the
                // board.
                if (!AttackerBoard.IsKingMated && !(AttackedBoard.IsKingMated)) {
                    // These shared squares are what Qualified, Castle and PromotePawn read during
                    // this call.
                    coFromSquare.AlphaSquare = fromSquare;
                    coToSquare.AlphaSquare = toSquare;
                    // The backups are taken before the capture below removes anything, so a
                    // rollback also brings back a captured piece.
                    ChessPosition backupAttacker = new ChessPosition(AttackerBoard);
                    ChessPosition backupAttacked = new ChessPosition(AttackedBoard);
                    // The from square must hold one of the mover's own pieces, and the to square
                    // must not hold one.
                    if ((AttackerBoard.Board & coFromSquare.SquareMask()) != 0 &&
                        (AttackerBoard.Board & coToSquare.SquareMask()) == 0) {
                        // ClearMove runs only once both square tests pass. A move refused earlier
                        // keeps the previous move's notation in CurrentMove.
                        CurrentMove.ClearMove();
                        ulong possibleMoves = StandardMoves.LegalMoves(coFromSquare.SquareMask(), piece, AttackerBoard, AttackedBoard);
                        // A target outside possibleMoves ends the check here with the move
                        // refused. No king event fires for it, only redraw and AfterMove.
                        if ((possibleMoves & coToSquare.SquareMask()) != 0) {
                            CurrentMove.Piece = Chess.PieceToNotation(piece);
                            CurrentMove.Move = toSquare;
                            CurrentMove.SideToMove = SideToMove;
                            // Qualified runs before any capture is removed, so the board still
                            // shows the target's occupant.
                            CurrentMove.Qualify = Qualified(piece, fromSquare, AttackerBoard, AttackedBoard);
                            //Find if by chance, it is en passant
                            if ((AttackedBoard.Board & coToSquare.SquareMask()) != 0) {
                                CurrentMove.Capture = true;
                                // Pawn captures always take the origin file as qualifier, for
                                // example "e" for a pawn from e4 taking on d5.
                                if (CurrentMove.Piece == 'P')
                                    CurrentMove.Qualify = fromSquare[0].ToString();
                                // RemovePiece reports the kind of piece captured. The
                                // castling-rights step later checks it for a rook.
                                CurrentMove.Captured = AttackedBoard.RemovePiece(coToSquare);
                            }
                            else if (AttackerBoard.CaptureEnpassant == coToSquare.SquareMask()) {
                                if (piece == Chess.Pieces.WhitePawn ||
                                    piece == Chess.Pieces.BlackPawn) {
                                    // Converts the en passant pawn mask into a 0-based square
                                    // index. Columns and rows from BitColm and BitRow are 1-based.
                                    // For example, column 5 and row 4 give 4 + 3*8 = 28.
                                    int enpassantSquare = StandardMoves.BitColm(AttackedBoard.Enpassant) - 1 +
                                        (StandardMoves.BitRow(AttackedBoard.Enpassant) - 1) * 8;
                                    // The capture removes the pawn standing on the en passant
                                    // square of the attacked side.
                                    AttackedBoard.RemovePiece(Chess.Pieces.WhitePawn, new BitboardSquare(enpassantSquare));
                                    if (coUpdateBoardEvent != null) {
                                        coUpdateBoardEvent(Chess.Operation.Delete, BitboardSquare.SquareToAlpha(enpassantSquare), null, Chess.Pieces.None);
                                    }
                                    CurrentMove.Qualify = fromSquare[0].ToString();
                                    CurrentMove.Capture = true;
                                }
                            }
                            //Remove Enpassant capture
                            AttackerBoard.CaptureEnpassant = 0;
                            // Castle runs for every move, not only king moves, because it also
                            // clears castling rights after king and rook moves.
                            Castling canCastle = Castle(piece, fromSquare, toSquare, AttackerBoard, AttackedBoard);
                            // CASTLING_THROUGH_CHECK and CASTLING_ERR have no case here, so those
                            // moves stay refused. Castle has already left the attacker restored or
                            // untouched.
                            switch (canCastle) {
                                case Castling.CASTLING_NO:
                                    AttackerBoard.MovePiece(piece, coFromSquare, coToSquare);
                                    // A move that leaves the mover's own king in check restores
                                    // both boards from the backups, and IsValidMove stays false.
                                    if (StandardMoves.IsKingInCheck(AttackerBoard, AttackedBoard, coAttackingPieces)) {
                                        AttackerBoard.Copy(backupAttacker);
                                        AttackedBoard.Copy(backupAttacked);
                                    }
                                    else {
                                        PromotePawn(piece, AttackerBoard);
                                        IsValidMove = true;
                                    }
                                    // Check, mate and stalemate are refreshed even after a
                                    // rejected move, so that FireKingEvents below sees the current
                                    // state.
                                    StandardMoves.IsKingCheckedMatedStaled(AttackerBoard, AttackedBoard, coAttackingPieces);
                                    break;
                                // Castle has already moved both king and rook, so no MovePiece
                                // call is made here.
                                case Castling.CASTLING_KING:
                                case Castling.CASTLING_QUEEN:
                                    if (canCastle == Castling.CASTLING_KING) {
                                        CurrentMove.CastleKingside = true;
                                    }
                                    else if (canCastle == Castling.CASTLING_QUEEN) {
                                        CurrentMove.CastleQueenside = true;
                                    }
                                    StandardMoves.IsKingCheckedMatedStaled(AttackerBoard, AttackedBoard, coAttackingPieces);
                                    IsValidMove = true;
                                    break;
                            }

                            // Mate takes precedence, so a mating move is marked only as mate and
                            // not also as check.
                            if (AttackedBoard.IsKingMated) {
                                CurrentMove.Mate = AttackedBoard.IsKingMated;
                            }
                            else if (AttackedBoard.IsKingInCheck) {
                                CurrentMove.Check = AttackedBoard.IsKingInCheck;
                            }
                            // Fires for refused moves too, once the from, to and LegalMoves tests
                            // above have passed.
                            FireKingEvents(AttackedBoard);

                            if (IsValidMove) {
                                // Any valid move ends the opponent's en passant chance from their
                                // last double step.
                                AttackedBoard.Enpassant = 0;
                                // The full-move number rises only after black's move, before the
                                // side is flipped.
                                if (!SideToMove) {
                                    // For example, with FullMove 1 the number stays 1 after white
                                    // moves and becomes 2 after black replies.
                                    CurrentMove.FullMove += 1;
                                }
                                // Any capture or pawn move resets the half-move clock to 0. Every
                                // other move adds 1 to it.
                                if (CurrentMove.Capture || CurrentMove.Piece == 'P') {
                                    CurrentMove.HalfMove = 0;
                                }
                                else {
                                    CurrentMove.HalfMove += 1;
                                }

                                // Capturing a rook on its starting corner removes the opponent's
                                // castling right on that side. The corner bits are chosen by
                                // SideToMove, so they land on the opponent's back rank.
                                if (CurrentMove.Capture &&
                                    (CurrentMove.Captured == Chess.Pieces.WhiteRook ||
                                    CurrentMove.Captured == Chess.Pieces.BlackRook)) {
                                    ulong toBitSquare = coToSquare.SquareMask();
                                    ulong checkKingside = (ulong)(SideToMove ? 0x0100000000000000 : 0x0000000000000001);
                                    ulong checkQueenside = (ulong)(SideToMove ? 0x8000000000000000 : 0x0000000000000080);
                                    // A right that is already false is never set back to true
                                    // here.
                                    if (AttackedBoard.canCastleKingside) {
                                        AttackedBoard.canCastleKingside = (toBitSquare & checkKingside) == 0;
                                    }
                                    if (AttackedBoard.canCastleQueenside) {
                                        AttackedBoard.canCastleQueenside = (toBitSquare & checkQueenside) == 0;
                                    }
                                }

                                // The side flips only for valid moves, so after a refused move the
                                // same side is still to move.
                                SideToMove = !SideToMove;
                                if (coUpdateBoardEvent != null) {
                                    // An algebraic promotion is shown as a removal from the origin
                                    // and a new piece on the target. Promotions chosen through the
                                    // promotion event reach here with coPromotionPiece None, so
                                    // they get a MOVE after the ADD already sent by PromotePawn.
                                    if (coPromotionPiece == Chess.Pieces.None) {
                                        coUpdateBoardEvent(Chess.Operation.MOVE, fromSquare, toSquare, Chess.Pieces.None);
                                    }
                                    else {
                                        coUpdateBoardEvent(Chess.Operation.Delete, fromSquare, null, Chess.Pieces.None);
                                        coUpdateBoardEvent(Chess.Operation.ADD, toSquare, null, coPromotionPiece);
                                        coPromotionPiece = Chess.Pieces.None;
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    //game already finished
                    IsValidMove = true;
                }
            }
            else {
                IsValidMove = true;
                if (coUpdateBoardEvent != null) {
                    coUpdateBoardEvent(Chess.Operation.MOVE, fromSquare, toSquare, Chess.Pieces.None);
                }
            }
            // Redraw and AfterMove fire on every path: accepted, refused, game over, or validation
            // off.
            if (coRedrawBoardEvent != null) {
                coRedrawBoardEvent();
            }
            if (coAfterMoveEvent != null) {
                coAfterMoveEvent(piece, fromSquare, toSquare);
            }
            return IsValidMove;
        }

        /// <summary>
        /// Works out the piece and both squares from notation and hands them to Move(piece, from,
        /// to), which redoes all legality checks and rebuilds CurrentMove. The parsed fields serve
        /// only to find the origin. If none is found, the move is not played and false is returned.
        /// </summary>
        public bool Move(string algebraic) {
            bool valid = false;
            if (IsValidating) {
                string toSquare = null;
                string fromSquare = null;
                // Parse overwrites CurrentMove. After a string that cannot be played, CurrentMove
                // holds the parsed input rather than the last played move.
                CurrentMove.Parse(algebraic);
                // A space means that no promotion letter was given.
                if (CurrentMove.Promotion != ' ')
                {
                    // Case is chosen from the side to move, because PieceFromFEN tells colour
                    // apart by upper and lower case.
                    coPromotionPiece = Chess.PieceFromFEN(SideToMove ? CurrentMove.Promotion.ToString().ToUpper()[0] : CurrentMove.Promotion.ToString().ToLower()[0]);
                }
                else
                {
                    coPromotionPiece = Chess.Pieces.None;
                }
                // The piece letter is cased by side in the same way as the promotion letter.
                Chess.Pieces piece = Chess.PieceFromFEN(SideToMove ? CurrentMove.Piece.ToString().ToUpper()[0] : CurrentMove.Piece.ToString().ToLower()[0]);
                ChessPosition AttackerBoard = (ChessPosition)coPieceTable[SideToMove ? WHITEPIECES : BLACKPIECES];
                ChessPosition AttackedBoard = (ChessPosition)coPieceTable[SideToMove ? BLACKPIECES : WHITEPIECES];
                //Check castling
                if (CurrentMove.CastleKingside) {
                    // Castling uses fixed king squares for the side to move, and Castle then tests
                    // them against its own masks.
                    toSquare = SideToMove ? "g1" : "g8";
                    fromSquare = SideToMove ? "e1" : "e8";
                    piece = SideToMove ? Chess.Pieces.WhiteKing : Chess.Pieces.BlackKing;
                }
                else if (CurrentMove.CastleQueenside) {
                    toSquare = SideToMove ? "c1" : "c8";
                    fromSquare = SideToMove ? "e1" : "e8";
                    piece = SideToMove ? Chess.Pieces.WhiteKing : Chess.Pieces.BlackKing;
                }
                else {
                    ulong moves = 0;
                    ulong toMask = 0;
                    ulong fromMask = 0;
                    toSquare = CurrentMove.Move;
                    toMask = BitboardSquare.Mask(CurrentMove.Move);
                    if (piece == Chess.Pieces.BlackPawn) {
                        if (CurrentMove.Capture) {
                            if (CurrentMove.Qualify.Length == 1) {
                                // For a black pawn, a from-file letter higher than the target's
                                // letter means the pawn came from the higher file, which is 7 bits
                                // up. A lower letter means it came from 9 bits up. With no
                                // qualifier, the 7-bit shift is tried first and the 9-bit shift
                                // after it.
                                if (CurrentMove.Qualify[0] > CurrentMove.Move[0])
                                    fromMask = toMask << 7 & AttackerBoard.Pawns;
                                else
                                    fromMask = toMask << 9 & AttackerBoard.Pawns;
                            }
                            else {
                                fromMask = toMask << 7 & AttackerBoard.Pawns;
                                if (fromMask == 0)
                                    fromMask = toMask << 9 & AttackerBoard.Pawns;
                            }
                        }
                        else {
                            //Regual pawn move
                            fromMask = toMask << 8 & AttackerBoard.Pawns;
                            // With no pawn one rank behind, a double step is tried. It counts only
                            // if the source square lies on the starting rank: 7 for black, 2 for
                            // white.
                            if (fromMask == 0) {//pawn double move
                                // toMask now holds the candidate origin two ranks behind the
                                // target, while toSquare still names the target. Whether the
                                // square in between is free is left to LegalMoves inside Move.
                                toMask = toMask << 16;
                                if ((BitboardSquare.RowOrColm('7') & toMask) > 0)
                                    fromMask = toMask & AttackerBoard.Pawns;
                            }
                        }
                        // When no pawn is found, fromSquare stays null and the move is not played.
                        if (fromMask > 0) {
                            fromSquare = BitboardSquare.SquareToAlpha(BitboardSquare.MaskToSquare(fromMask));
                        }
                    }
                    else if (piece == Chess.Pieces.WhitePawn) {
                        if (CurrentMove.Capture) {
                            if (CurrentMove.Qualify.Length == 1) {
                                // The mirror image of the black-pawn case, using right shifts for
                                // white pawns moving up the board.
                                if (CurrentMove.Qualify[0] > CurrentMove.Move[0])
                                    fromMask = toMask >> 9 & AttackerBoard.Pawns;
                                else
                                    fromMask = toMask >> 7 & AttackerBoard.Pawns;
                            }
                            else {
                                fromMask = toMask >> 7 & AttackerBoard.Pawns;
                                if (fromMask == 0)
                                    fromMask = toMask >> 9 & AttackerBoard.Pawns;
                            }
                        }
                        else {
                            //Regual pawn move
                            fromMask = toMask >> 8 & AttackerBoard.Pawns;
                            if (fromMask == 0) //pawn double move
                            {
                                toMask = toMask >> 16;
                                if ((BitboardSquare.RowOrColm('2') & toMask) > 0)
                                    fromMask = toMask & AttackerBoard.Pawns;
                            }
                        }
                        if (fromMask > 0) {
                            fromSquare = BitboardSquare.SquareToAlpha(BitboardSquare.MaskToSquare(fromMask));
                        }
                    }
                    else {
                        // A two-character qualifier is a full square and is used directly as the
                        // origin.
                        if (2 == CurrentMove.Qualify.Length)
                            fromSquare = CurrentMove.Qualify;
                        else {
                            // Moves are generated outward from the target square to find candidate
                            // pieces of the same kind that could have come from there.
                            moves = StandardMoves.LegalMoves(toMask, piece, AttackerBoard, AttackedBoard);
                            fromMask = moves & AttackerBoard.GetPiece(piece);
                            // This call takes no target square, unlike the one in Qualified. Its
                            // result is read from AttackerBoard.Pinned.
                            StandardMoves.Pins(AttackedBoard, AttackerBoard, coAttackingPieces);
                            // A pinned knight can never move, so pinned knights are always dropped
                            // from the candidates.
                            if (piece == Chess.Pieces.WhiteKnight || piece == Chess.Pieces.BlackKnight) {
                                fromMask = ~AttackerBoard.Pinned & fromMask;
                            }
                            else {
                                // For pieces other than knights, a pinned candidate can survive if
                                // the target lies on its pin line.
                                ulong pinnedSquare = AttackerBoard.Pinned & fromMask;
                                if ((pinnedSquare) > 0) {
                                    // PinningPiece returns the mask of the pinning piece. If it
                                    // returns 0, every pinned candidate is dropped.
                                    ulong pinningPiece = StandardMoves.PinningPiece(pinnedSquare, AttackedBoard, AttackerBoard, coAttackingPieces);
                                    if (pinningPiece != 0) {
                                        ulong opponentAttack = StandardMoves.DirectAttack(pinnedSquare, pinningPiece) |
                                            StandardMoves.DirectAttack(pinnedSquare, AttackerBoard.King);
                                        // A pinned piece stays a candidate only when the target
                                        // lies on the line through the pinning piece and the king.
                                        if ((toMask & opponentAttack) == 0) {
                                            fromMask &= ~(AttackerBoard.Pinned);
                                        }
                                    }
                                    else {
                                        fromMask &= ~(AttackerBoard.Pinned);
                                    }
                                }
                            }
                            if (fromMask > 0) {
                                if (CurrentMove.Qualify.Length == 1)
                                    fromMask = fromMask & BitboardSquare.RowOrColm(CurrentMove.Qualify[0]);
                                // The origin is set only when exactly one candidate is left.
                                // Ambiguous or empty input leaves fromSquare null, and the move is
                                // not played.
                                if (StandardMoves.CountBits(fromMask) == 1) {
                                    fromSquare = BitboardSquare.SquareToAlpha(BitboardSquare.MaskToSquare(fromMask));
                                }
                            }
                        }
                    }
                }
                // IsValidMove is not touched when the origin is unresolved, so it keeps the result
                // of the previous move.
                if (fromSquare != null && toSquare != null)
                    valid = Move(piece, fromSquare, toSquare);
                // The promotion piece belongs to this move only, played or refused.
                coPromotionPiece = Chess.Pieces.None;
            }
            else {
                // With validation off, every string is accepted and nothing is parsed, played or
                // reported to the UI.
                valid = true;
                IsValidMove = true;
            }
            return valid;
        }

        public bool IsValidating {
            set {
                coIsValidating = value;
            }
            get {
                return coIsValidating;
            }
        }

        /// <summary>
        /// Returns the squares attacked by the given colour as a 64-entry BitArray, where index n
        /// is bit n of StandardMoves.Attacks' mask. The pawn-move mask that Attacks also returns is
        /// discarded.
        /// </summary>
        public BitArray Attacks(bool color) {
            ChessPosition AttackerBoard = (ChessPosition)coPieceTable[color ? WHITEPIECES : BLACKPIECES];
            ChessPosition AttackedBoard = (ChessPosition)coPieceTable[color ? BLACKPIECES : WHITEPIECES];

            ulong pawnMoves = 0;
            ulong ubits = StandardMoves.Attacks(AttackerBoard, AttackedBoard, StandardMoves.Suppress.GETALL, out pawnMoves);
            BitArray bitArray = new BitArray(64);
            SetBitArray(bitArray, ubits);
            return bitArray;
        }

        public BitArray Moves(Chess.Pieces piece, int square) {
            // Only the piece and a square mask are passed, not the positions, so the result does
            // not depend on the current board.
            ulong ubits = StandardMoves.PieceMoves(piece, BitboardSquare.Mask(square));
            BitArray bitArray = new BitArray(64);
            SetBitArray(bitArray, ubits);
            return bitArray;
        }

        /// <summary>
        /// bits needs at least 64 entries. For example, board 0x5 sets indices 0 and 2 and clears
        /// the other 62.
        /// </summary>
        public void SetBitArray(BitArray bits, ulong board) {
            for (int index = 0; index < 64; index++) {
                // Bit 0 of the board goes to index 0, and so on up to bit 63.
                bits.Set(index, (board & 1) == 1);
                board >>= 1;
            }
        }

        /// <summary>
        /// Each handler is wrapped in a new delegate. RemoveEvents can unsubscribe it with another
        /// new delegate because delegates compare equal when their target and method match.
        /// </summary>
        public void AddEvents(IValidationEvents ievents) {
            coPromotionEvent += new Promotion(ievents.Promotion);
            coKingIsMatedEvent += new KingIsMated(ievents.KingIsMated);
            coKingIsStaleMatedEvent += new KingIsStaleMated(ievents.KingIsStaleMated);
            coKingIsInCheckEvent += new KingIsInCheck(ievents.KingIsInCheck);
            coKingIsFreeEvent += new KingIsFree(ievents.KingIsFree);
            coBeforeMoveEvent += new BeforeMove(ievents.BeforeMove);
            coAfterMoveEvent += new AfterMove(ievents.AfterMove);
        }

        public void RemoveEvents(IValidationEvents ievents) {
            coPromotionEvent -= new Promotion(ievents.Promotion);
            coKingIsMatedEvent -= new KingIsMated(ievents.KingIsMated);
            coKingIsStaleMatedEvent -= new KingIsStaleMated(ievents.KingIsStaleMated);
            coKingIsInCheckEvent -= new KingIsInCheck(ievents.KingIsInCheck);
            coKingIsFreeEvent -= new KingIsFree(ievents.KingIsFree);
            coBeforeMoveEvent -= new BeforeMove(ievents.BeforeMove);
            coAfterMoveEvent -= new AfterMove(ievents.AfterMove);
        }

        /// <summary>
        /// UI handlers receive the MOVE, ADD and Delete board updates, plus a redraw at the end of
        /// each square-based Move call.
        /// </summary>
        public void AddEvents(IValidationUIEvents ievents) {
            coUpdateBoardEvent += new UpdateBoard(ievents.UpdateBoard);
            coRedrawBoardEvent += new RedrawBoard(ievents.RedrawBoard);
        }

        public void RemoveEvents(IValidationUIEvents ievents) {
            coUpdateBoardEvent -= new UpdateBoard(ievents.UpdateBoard);
            coRedrawBoardEvent -= new RedrawBoard(ievents.RedrawBoard);
        }

        /// <summary>
        /// Method Parser, Internal
        /// </summary>
        public void PlacePiece(Chess.Pieces piece, int square) {
            // The board is picked by enum order: every piece value below BlackKing goes to white.
            // This relies on all white pieces being declared before BlackKing in Chess.Pieces.
            string key = ((int)piece < (int)Chess.Pieces.BlackKing) ? WHITEPIECES : BLACKPIECES;
            ChessPosition chessPosition = (ChessPosition)coPieceTable[key];
            // PromotePawn also uses this method to put the promoted piece on the target square.
            chessPosition.AddPiece(piece, new BitboardSquare(square));
        }

        /// <summary>
        /// Overwrites all four rights at once. Parse sends them back out in the same order.
        /// </summary>
        public void SetCastling(bool WK, bool WQ, bool BK, bool BQ) {
            ChessPosition whitePosition = (ChessPosition)coPieceTable[WHITEPIECES];
            ChessPosition blackPosition = (ChessPosition)coPieceTable[BLACKPIECES];
            whitePosition.canCastleKingside = WK;
            whitePosition.canCastleQueenside = WQ;
            blackPosition.canCastleKingside = BK;
            blackPosition.canCastleQueenside = BQ;
        }

        public void SetEnpassant(string Enpassant) {
            // Enpassant is stored on the side that just moved, not on the side to move. The FEN
            // target square is shifted one rank to land on the pawn itself, and is kept only if a
            // pawn of that side really stands there. Otherwise it becomes 0.
            ChessPosition attackerBoard = (ChessPosition)coPieceTable[SideToMove ? BLACKPIECES : WHITEPIECES];
            attackerBoard.Enpassant = BitboardSquare.Mask(Enpassant);
            // With black to move, the white pawn stands one rank above the target, hence << 8.
            // Parse undoes this with >> 8.
            if (!SideToMove) {
                attackerBoard.Enpassant = (attackerBoard.Enpassant << 8) & attackerBoard.Pawns;
            }
            else {
                attackerBoard.Enpassant = (attackerBoard.Enpassant >> 8) & attackerBoard.Pawns;
            }
        }

        public void SetHalfMoves(int number) {
            CurrentMove.HalfMove = number;
        }

        public void SetFullMoves(int number) {
            CurrentMove.FullMove = number;
        }

        public void SetSideToMove(bool bColor) {
            SideToMove = bColor;
        }

        public void Finished() {
            ChessPosition attackerBoard = (ChessPosition)coPieceTable[SideToMove ? WHITEPIECES : BLACKPIECES];
            ChessPosition attackedBoard = (ChessPosition)coPieceTable[SideToMove ? BLACKPIECES : WHITEPIECES];
            // The arguments are passed as (attacked, attacker), so this evaluates the king of the
            // side to move after a position is loaded.
            StandardMoves.IsKingCheckedMatedStaled(attackedBoard, attackerBoard, coAttackingPieces);
        }

        /// <summary>
        /// Runs first when a position is loaded. It empties both boards, but leaves SideToMove and
        /// the counters for the Set methods to overwrite.
        /// </summary>
        public void Starting() {
            ClearBoard();
        }

        /// <summary>
        /// The constructor registers the FEN object here, so Parse feeds it. Any other
        /// IPositionEvents added here receives the same replay.
        /// </summary>
        public void AddEvents(IPositionEvents ievents) {
            coPlacePieceEvent += new EventPlacePiece(ievents.PlacePiece);
            coSideToMoveEvent += new EventSideToMove(ievents.SetSideToMove);
            coCastlingEvent += new EventCastling(ievents.SetCastling);
            coEnpassantEvent += new EventEnpassant(ievents.SetEnpassant);
            coHalfMovesEvent += new EventHalfMoves(ievents.SetHalfMoves);
            coFullMovesEvent += new EventFullMoves(ievents.SetFullMoves);
            coFinishedEvent += new EventFinished(ievents.Finished);
            coStartingEvent += new EventStarting(ievents.Starting);
        }

        public void RemoveEvents(IPositionEvents ievents) {
            coPlacePieceEvent -= new EventPlacePiece(ievents.PlacePiece);
            coSideToMoveEvent -= new EventSideToMove(ievents.SetSideToMove);
            coCastlingEvent -= new EventCastling(ievents.SetCastling);
            coEnpassantEvent -= new EventEnpassant(ievents.SetEnpassant);
            coHalfMovesEvent -= new EventHalfMoves(ievents.SetHalfMoves);
            coFullMovesEvent -= new EventFullMoves(ievents.SetFullMoves);
            coFinishedEvent -= new EventFinished(ievents.Finished);
            coStartingEvent -= new EventStarting(ievents.Starting);
        }
    }

}
