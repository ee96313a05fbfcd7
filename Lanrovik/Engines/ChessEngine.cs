using System;

namespace Lanrovik.Engines {
	/// <summary>
	/// A component operating a chess engine. This component not only conducts 
	/// created chess engines but also it contains all initializaton,
	/// fire events. 
	/// </summary>
	/// <version>1.0</version>
	public interface IChessEngine {
		/// <summary> Starts the chess engine </summary>
		void Start();
		/// <summary> Stops the chess engine </summary>
		void Stop();
		/// <summary> Explores the chess variations </summary>
		void Analyze(Boolean turnOn);
		/// <summary>
		/// Explores opponent's possible moves while the engine is thinking,
		/// unlike analysis, pondering is temporarily halted when it 
		/// detects an opponent move.
		/// </summary>
		void Ponder(Boolean turnOn);
		/// <summary> Adds event handler</summary>
		void AddEvents(IChessEngineEvents ievents);
		/// <summary> Removes event handler</summary>
		void RemoveEvents(IChessEngineEvents ievents);
		/// <summary> Passes a position to a chess engine</summary> 
		void SetBoard(String fenPosition);
		/// <summary> Ask the engine to move in algebraic form</summary>
		void Move(String move);
		/// <summary> Ask the engine to stop</summary>
		void Force();
		/// <summary> Returns true, if engine is running</summary>
		bool IsRunning();
		/// <summary> Returns true, if engine is running in analyis mode</summary>
		bool IsAnalyzing();
		/// <summary> Passes new game command to engine</summary>
		void NewGame();
	}

	/// <summary>
	/// Delegates to communicate between chess engine and computer program
	/// to communicate chess engine specific and related events.
	/// </summary>
	/// <remarks>
	/// Retrieves the occured event's specifications and information from chess
	/// engine such as (Crafty,GNUChess,Phalanx,Tinman ...).
	/// There may be instances when a chess engine raises some kind of events.
	/// These events are raised for local, global, chatting purposes and
	/// for distributing instructions from a computer program controling
	/// the engine to the engine itself.
	/// </remarks>
	public interface IChessEngineEvents {
		/// <summary> Raised on chess making move</summary>
		void MakeMove(object sender, EventArgs e);
		/// <summary> The analysis event</summary>
		void Analysis(object sender, EventArgs e);
		/// <summary> The information event</summary>
		void Information(object sender, EventArgs e);
		/// <summary> The error event</summary>
		void Error(object sender, EventArgs e);
		/// <summary> The events for all chess engines</summary>
		void IllegalMove(object sender, EventArgs e);
		/// <summary> Information for results</summary>
		void Results(object sender, EventArgs e);
		/// <summary> Offer Draw</summary>
		void OfferDraw(object sender, EventArgs e);
		/// <summary> Tells opponent</summary>
		void TellOpponent(object sender, EventArgs e);
		/// <summary> Tells others</summary>
		void TellOthers(object sender, EventArgs e);
		/// <summary> Tells all</summary>
		void TellAll(object sender, EventArgs e);
		/// <summary> Tells user</summary>
		void TellUser(object sender, EventArgs e);
		/// <summary> Tells user error</summary>
		void TellUserError(object sender, EventArgs e);
		/// <summary> Tells persons at an Internet Chess Server</summary>
		void TellIcs(object sender, EventArgs e);
		/// <summary>
		/// Same as TellIcs but sent without an alias.
		/// </summary>
		void TellIcsNoAlias(object sender, EventArgs e);
		/// <summary> Asks user for feedback</summary>
		void AskUser(object sender, EventArgs e);
	}

	/// <summary>
	/// Sorts engine analysis lines into a table, using a hash to skip lines already seen.
	/// </summary>
	public interface IFilterAnalysis {
		
		/// <summary>
		/// The hash is passed by ref so the caller keeps the last value between calls; the score is
		/// judged from the side given by sideToMove.
		/// </summary>
		int Filter( bool sideToMove, System.Data.DataTable table, double score, string line, ref int hash);
		/// <summary>
		/// Hides object.GetHashCode by name; this overload hashes a string.
		/// </summary>
		int GetHashCode( string str);
	}

}
