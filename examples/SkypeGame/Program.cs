using System;
using System.Windows.Forms;
using SkypeGameInfra;

namespace SkypeGame
{
    /// <summary>
    /// The host's part of a two players' game over Skype: two users of the stand-in Skype play a
    /// few moves in one process. With an argument, the first user picks an opponent from the
    /// contact list instead.
    /// </summary>
    class Program
    {
        static GameCommunication Player(string handle, string fullName)
        {
            // Stands for the user signing in to Skype.
            SKYPE4COMLib.Skype.SignIn(handle, fullName);
            GameCommunication game = new GameCommunication("ChessGame");
            game.StatusChanged += (s, e) => Console.WriteLine(handle + " status: " + e.Message);
            game.OpponentAccepted += (s, e) => Console.WriteLine(handle + ": opponent accepted (" + e.Message + ")");
            game.OpponentDeclined += (s, e) => Console.WriteLine(handle + ": opponent declined (" + e.Message + ")");
            game.OpponentMove += (s, e) => Console.WriteLine(handle + ": opponent moved " + e.Message);
            game.GameEnded += (s, e) => Console.WriteLine(handle + ": game ended (" + e.Message + ")");
            game.InvitationReceived += (s, e) => Console.WriteLine(handle + ": invited by " + e.Message);
            game.StatusText = new Label();
            return game;
        }

        [STAThread]
        static void Main(string[] args)
        {
            GameCommunication alice = Player("alice", "Alice Smith");
            GameCommunication bob = Player("bob", "Bob Jones");
            bob.InvitationReceived += (s, e) => bob.AcceptGame("alice plays white");

            if (args.Length > 0)
            {
                SKYPE4COMLib.Skype.SignIn("alice", "Alice Smith");
                Console.WriteLine("alice chose: " + alice.SelectUser());
                return;
            }

            alice.InviteOpponent("bob");
            alice.Move("e2e4");
            bob.Move("e7e5");
            alice.Move("g1f3");
            bob.StopGame("bob resigns");
            Console.WriteLine("alice: " + alice.StatusText.Text + "; bob: " + bob.StatusText.Text);
        }
    }
}
