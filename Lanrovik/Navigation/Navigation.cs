using System;


namespace Lanrovik.Navigation 
{
	/// <summary> 
	/// IGameNavigation navigates between moves in a chess game. 
	/// IGameNavigation navigates between moves in a chess game, or chess
	/// games, if it is used by IGamesNavigation. IGameNavigation provides 
	/// access to available moves such as current moves, next moves. Also it 
	/// defines the movement between the moves of a chess game.
	/// </summary>
	/// <version> 1.0. </version>
	public interface IGameNavigation {
		// Move Functions
		void FirstMove();
		/// <summary>
		/// At the last move this raises EndOfLine instead of moving.
		/// </summary>
		void NextMove();
		void PrevMove();
		void LastMove();
		
		// variation
		void NextLine();
		/// <summary>
		/// Moves between side lines at the same point in the game.
		/// </summary>
		void PrevLine();

		// Properties
		Boolean IsMoveOk {get;set;}
		/// <summary>
		/// The current move in text form, such as "e4".
		/// </summary>
		String Move {get;}
		int MoveNumber {get;}
		/// <summary>
		/// True when White is to play, which, together with MoveNumber, lets "12." and "12..." be
		/// told apart.
		/// </summary>
		Boolean IsWhitesMove {get;}

		// Delegates
		void AddEvents(IGameNavigationEvents nav);
		void RemoveEvents(IGameNavigationEvents nav);
	}

	/// <summary> 
	/// Provide events for IGameNavigation to call back.  IGameNavigation
	/// interface that inherits this and notifies client object that a client 
	/// program or another object or for all observers. 
	/// </summary>
	/// <version> 1.0. </version>
	public interface IGameNavigationEvents {
		void MovedFirstMove(IGameNavigation nav);
		void MovedNextMove(IGameNavigation nav);
		void MovedPrevMove(IGameNavigation nav);
		void MovedLastMove(IGameNavigation nav);
		void MovedNextLine(IGameNavigation nav);
		void MovedPrevLine(IGameNavigation nav);
		void EndOfLine(IGameNavigation nav);
		void BegOfLine(IGameNavigation nav);

		/// <summary>
		/// Returns an int so the listener can choose which variation to follow.
		/// </summary>
		int EnterVariation(IGameNavigation nav);
	}

	/// <note title="Contract">
	/// IGamesNavigation navigates between chess games. 
	/// </note>
	/// <version> 1.0. </version>
	public interface IGamesNavigation
	{

		/// <summary>
		/// Navigation within the game currently selected.
		/// </summary>
		IGameNavigation Game {get;}

		/// <summary>
		/// False when no valid game is selected, such as when the file has no games.
		/// </summary>
		Boolean IsGameOk {get;}
		void FirstGame();
		void NextGame();
		void PrevGame();
		void LastGame();
		/// <summary>
		/// Finds a game; at its end listeners get MovedFindGame.
		/// </summary>
		void FindGame();

		// Delegates
		void AddEvents(IGamesNavigationEvents nav);
		void RemoveEvents(IGamesNavigationEvents nav);
	}

	/// <summary> 
	/// A callback functions provider for IGamesNavigation. 
	/// It can be implemented and to receive callback events when 
	/// an event has been occured
	/// </summary>
	/// <version> 1.0. </version>
	public interface IGamesNavigationEvents {
		void MovedFirstGame(IGamesNavigation nav);
		void MovedNextGame(IGamesNavigation nav);
		void MovedPrevGame(IGamesNavigation nav);
		void MovedLastGame(IGamesNavigation nav);
		void MovedFindGame(IGamesNavigation nav);
			
		/// <summary>
		/// Raised instead of moving when NextGame is called on the last game.
		/// </summary>
		void EndOfGames(IGamesNavigation nav);
		void BegOfGames(IGamesNavigation nav);
	}
}
