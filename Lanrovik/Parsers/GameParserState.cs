namespace Lanrovik.Parsers
{
    /// <summary>
    /// Where a game parser stands in the file.
    /// </summary>
    public class GameParserState
    {
        public enum State
        {
            /// <summary>Inside a game's header, among its tags.</summary>
            Header,
            /// <summary>Among the moves of a game.</summary>
            Moves
        }
    }
}
