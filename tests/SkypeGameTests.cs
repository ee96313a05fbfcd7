/*
 * Plays games between several signed-in users inside one process through GameCommunication,
 * checking each side's state, status text and raised events. Each Player signs its handle in
 * before creating its GameCommunication, so the object attaches as that user. Each Player logs
 * every event as "Kind:message", and its invitation handler answers at once. Messages reach the
 * other side before the sending call returns, so tests assert right after InviteOpponent, Move or
 * StopGame. The constructor signs everybody out, and the SelectUser helper answers the contact
 * dialog from the Idle event while GameCommunication.SelectUser waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SKYPE4COMLib;
using SkypeGameInfra;
using Xunit;
using States = SkypeGameInfra.GameCommunication.ConnectionStates;

namespace Tests
{
    /// <summary>
    /// Two or more users of the stand-in Skype play in one process; each test starts with nobody
    /// signed in.
    /// </summary>
    public class SkypeGameTests
    {
        /// <summary>
        /// Application name shared by every GameCommunication and by the raw client, so all of them
        /// meet on the same application streams.
        /// </summary>
        const string App = "ChessGame";

        /// <summary>
        /// Wraps one signed-in user: its GameCommunication and a log of what it was told.
        /// </summary>
        class Player
        {
            public GameCommunication Game;
            public List<string> Log = new List<string>();
            /// <summary>
            /// Decides how the invitation handler answers. Set it to false before an invitation
            /// arrives to have it declined with "busy".
            /// </summary>
            public bool Accepts = true;

            public Player(string handle, string fullName)
            {
                // Sign-in comes first: a GameCommunication created with nobody signed in ends in
                // SKYPE_FAILED, as NobodySignedInFailsToAttach checks.
                Skype.SignIn(handle, fullName);
                Game = new GameCommunication(App);
                Game.OpponentAccepted += (s, e) => Log.Add("Accepted:" + e.Message);
                Game.OpponentDeclined += (s, e) => Log.Add("Declined:" + e.Message);
                Game.OpponentMove += (s, e) => Log.Add("Move:" + e.Message);
                Game.GameEnded += (s, e) => Log.Add("Ended:" + e.Message);
                Game.StatusChanged += (s, e) => Log.Add("Status:" + e.Message);
                Game.InvitationReceived += (s, e) =>
                {
                    // Logs the status text at the moment of the invitation, so a test can see the
                    // state the invitee was in when it answered.
                    Log.Add("Invited:" + e.Message + ":" + Status);
                    // Because the handler answers at once, the inviter already has its answer when
                    // InviteOpponent returns.
                    if (Accepts) Game.AcceptGame("you play black");
                    else Game.DeclineGame("busy");
                };
                // GameCommunication writes its status text into this label, and Status reads it
                // back.
                Game.StatusText = new Label();
            }

            public string Status { get { return Game.StatusText.Text; } }

            /// <summary>
            /// Counts the application streams still open, reading the private field "app" by
            /// reflection; renaming that field breaks this property.
            /// </summary>
            public int OpenStreams
            {
                get
                {
                    FieldInfo app = typeof(GameCommunication).GetField("app", BindingFlags.NonPublic | BindingFlags.Instance);
                    return ((SKYPE4COMLib.Application)app.GetValue(Game)).Streams.Count;
                }
            }
        }

        public SkypeGameTests()
        {
            // xUnit builds a new instance for every test, so this runs before each test and no
            // sign-in carries over between tests.
            Skype.SignOutAll();
        }

        [Fact]
        public void InviteAcceptAndPlay()
        {
            Player alice = new Player("alice", "Alice Smith"), bob = new Player("bob", "Bob Jones");
            Assert.Equal("Connected to Skype", alice.Status);
            Assert.True(alice.Game.InviteOpponent("bob"));
            Assert.Contains("Status:Inviting Bob Jones to a game ...", alice.Log);
            Assert.Contains("Status:Waiting for Bob Jones to accept ...", alice.Log);
            Assert.Contains("Accepted:you play black", alice.Log);
            Assert.Contains("Invited:alice:Invited to game by Alice Smith", bob.Log);
            // The inviter moves first: it is in GAME_MY_MOVE, and the invitee waits in
            // GAME_OPPONENT_MOVE.
            Assert.Equal(States.GAME_MY_MOVE, alice.Game.State);
            Assert.Equal(States.GAME_OPPONENT_MOVE, bob.Game.State);
            Assert.Equal("Playing with Bob Jones, your move", alice.Status);
            Assert.Equal("Playing, waiting for Alice Smith to move", bob.Status);

            // It is not the invitee's turn, so nothing reaches the inviter.
            bob.Game.Move("e7e5");                         // out of turn
            Assert.DoesNotContain(alice.Log, s => s.StartsWith("Move:"));
            // Everything after the first colon is the message, so later colons arrive unchanged.
            alice.Game.Move("e2e4:a comment: with colons");
            Assert.Contains("Move:e2e4:a comment: with colons", bob.Log);
            Assert.Equal(States.GAME_OPPONENT_MOVE, alice.Game.State);
            // Each move swaps the turn on both sides and updates the status text with the other
            // player's full name.
            Assert.Equal("Playing with Alice Smith, your move", bob.Status);
            bob.Game.Move("e7e5");
            Assert.Contains("Move:e7e5", alice.Log);
            Assert.Equal(States.GAME_MY_MOVE, alice.Game.State);
        }

        [Fact]
        public void DeclineFreesBothSides()
        {
            Player alice = new Player("alice", "Alice Smith"), bob = new Player("bob", "Bob Jones");
            bob.Accepts = false;
            Assert.True(alice.Game.InviteOpponent("bob", "a game?"));
            // The decline reaches the inviter with its message "busy". Both sides then go back to
            // SKYPE_CONNECTED with their streams closed.
            Assert.Contains("Declined:busy", alice.Log);
            Assert.Equal(States.SKYPE_CONNECTED, alice.Game.State);
            Assert.Equal(States.SKYPE_CONNECTED, bob.Game.State);
            Assert.Equal("Connected to Skype", alice.Status);
            Assert.Equal(0, alice.OpenStreams);
            Assert.Equal(0, bob.OpenStreams);
            // Inviting a handle nobody signed in with fails at once and leaves the state as it
            // was.
            Assert.False(alice.Game.InviteOpponent("nobody"));
            Assert.Equal(States.SKYPE_CONNECTED, alice.Game.State);
        }

        [Fact]
        public void StopBusyInvitationsAndStrangers()
        {
            Player alice = new Player("alice", "Alice Smith"), bob = new Player("bob", "Bob Jones");
            Player carol = new Player("carol", "Carol King");
            alice.Game.InviteOpponent("bob");

            // A second invitation while busy is declined on the sender's own stream.
            Assert.True(carol.Game.InviteOpponent("alice"));
            // The busy invitee declines with no message, so the sender's log holds exactly
            // "Declined:" and the running game is untouched.
            Assert.Contains("Declined:", carol.Log);
            Assert.Equal(States.SKYPE_CONNECTED, carol.Game.State);
            Assert.Equal(States.GAME_MY_MOVE, alice.Game.State);

            // Someone other than the opponent is not heard.
            Skype.SignIn("dave", "Dave");
            // A raw client joins as a third user, connects to the invitee and writes game messages
            // straight onto the stream.
            Skype dave = new Skype();
            dave.Attach(5, false);
            SKYPE4COMLib.Application app = dave.get_Application(App);
            app.Create();
            app.Connect("bob", false);
            foreach (ApplicationStream s in app.Streams)
            {
                // Resign, move and end messages sent by someone who is not the opponent.
                s.Write("GAME_RESIGN:now");
                s.Write("GAME_MOVE:h7h5");
                s.Write("GAME_END:");
            }
            // None of them is acted on: there is no move or end event, and the invitee still waits
            // for its opponent's move.
            Assert.DoesNotContain(bob.Log, s => s.StartsWith("Move:") || s.StartsWith("Ended:"));
            Assert.Equal(States.GAME_OPPONENT_MOVE, bob.Game.State);

            // StopGame sends its text as the end message. Both sides return to SKYPE_CONNECTED,
            // and the receiver's streams are closed.
            alice.Game.StopGame("resigns");
            Assert.Contains("Ended:resigns", bob.Log);
            Assert.Equal(States.SKYPE_CONNECTED, alice.Game.State);
            Assert.Equal(States.SKYPE_CONNECTED, bob.Game.State);
            Assert.Equal(0, bob.OpenStreams);

            // A new game with the roles swapped: the former invitee now invites, so it moves
            // first.
            bob.Game.InviteOpponent("alice");
            Assert.Equal(States.GAME_MY_MOVE, bob.Game.State);
            // Without an argument the end message is empty, which gives exactly "Ended:".
            bob.Game.StopGame();
            Assert.Contains("Ended:", alice.Log);
            Assert.Equal(States.SKYPE_CONNECTED, alice.Game.State);
        }

        [Fact]
        public void AGameRunsWithoutHandlers()
        {
            Skype.SignIn("hank", "Hank Hill");
            // This GameCommunication has no handlers and no StatusText label.
            GameCommunication hank = new GameCommunication(App);
            Player alice = new Player("alice", "Alice Smith");
            Assert.True(alice.Game.InviteOpponent("hank"));
            // With no handler to answer, the invitee stays in INVITATION_ACCEPTED until AcceptGame
            // is called directly.
            Assert.Equal(States.INVITATION_ACCEPTED, hank.State);
            hank.AcceptGame();
            Assert.Contains("Accepted:", alice.Log);
            alice.Game.Move("e2e4");
            // The inviter's move reaches the side without handlers and gives it the turn.
            Assert.Equal(States.GAME_MY_MOVE, hank.State);
            alice.Game.StopGame();
            Assert.Equal(States.SKYPE_CONNECTED, hank.State);
        }

        [Fact]
        public void NobodySignedInFailsToAttach()
        {
            GameCommunication game = new GameCommunication(App);
            // With nobody signed in, attaching fails, and an invitation is then refused with
            // false.
            Assert.Equal(States.SKYPE_FAILED, game.State);
            Assert.False(game.InviteOpponent("bob"));
        }

        [Fact]
        public void DisplayNameFallsBackToFullNameAndHandle()
        {
            // The third argument is a display name.
            Skype.SignIn("erin", "Erin Full", "Rin");
            Skype.SignIn("fred", "Fred Full");
            Player gina = new Player("gina", "");
            // The display name is used first, then the full name, then the handle when the full
            // name is empty. A handle nobody signed in with comes back unchanged.
            Assert.Equal("Rin", gina.Game.GetDisplayName("erin"));
            Assert.Equal("Fred Full", gina.Game.GetDisplayName("fred"));
            Assert.Equal("gina", gina.Game.GetDisplayName("gina"));
            Assert.Equal("nobody", gina.Game.GetDisplayName("nobody"));
        }

        static AxSKYPECONTACTSLib.AxSkypeContactList Contacts(Form form)
        {
            // Single throws unless the form holds exactly one contact list, so the test fails
            // rather than using the wrong control.
            return form.Controls.OfType<AxSKYPECONTACTSLib.AxSkypeContactList>().Single();
        }

        static void Press(Form form, string text)
        {
            // Finds the button by its caption and clicks it through PerformClick.
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        /// <summary>
        /// Runs SelectUser while the dialog is answered as soon as it shows.
        /// </summary>
        static string SelectUser(GameCommunication game, Action<SelectSkypeUser> answer)
        {
            // Declared before it is assigned, so the handler can remove itself.
            EventHandler idle = null;
            idle = delegate
            {
                // Only a visible dialog counts, so a form still being created is skipped until a
                // later idle.
                SelectSkypeUser form = System.Windows.Forms.Application.OpenForms.OfType<SelectSkypeUser>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Unhooking first means the dialog is answered only once, and the handler
                    // cannot answer the next SelectUser call.
                    System.Windows.Forms.Application.Idle -= idle;
                    answer(form);
                }
            };
            System.Windows.Forms.Application.Idle += idle;
            // GameCommunication.SelectUser returns only after the dialog is closed. The answer
            // therefore comes from the Idle handler, which runs while the dialog's messages are
            // processed.
            return game.SelectUser();
        }

        [Fact]
        public void SelectSkypeUserPicksAContact()
        {
            Skype.SignIn("bob", "Bob Jones");
            Skype.SignIn("carol", "Carol King");
            Player alice = new Player("alice", "Alice Smith");

            using (SelectSkypeUser form = new SelectSkypeUser())
            {
                form.Show();
                AxSKYPECONTACTSLib.AxSkypeContactList contacts = Contacts(form);
                // The list holds the two other signed-in users, not the user who owns the form.
                Assert.Equal(2, contacts.Items.Count);
                // Pressing Select with no entry chosen leaves SelectedUser empty.
                Press(form, "Select");
                Assert.Equal("", form.SelectedUser);
                form.Show();
                // Index 1 holds "carol" and index 0 holds "bob", as the later calls also expect.
                contacts.SelectedIndex = 1;
                Press(form, "Select");
                Assert.Equal("carol", form.SelectedUser);
            }

            // Cancel makes GameCommunication.SelectUser return an empty string.
            Assert.Equal("", SelectUser(alice.Game, form => Press(form, "Cancel")));
            Assert.Equal("bob", SelectUser(alice.Game, form =>
            {
                Contacts(form).SelectedIndex = 0;
                Press(form, "Select");
            }));
            Assert.Equal("carol", SelectUser(alice.Game, form =>
            {
                AxSKYPECONTACTSLib.AxSkypeContactList contacts = Contacts(form);
                contacts.SelectedIndex = 1;
                // OnDoubleClick is protected, so it is called by reflection. A double click is
                // expected to choose the selected contact, as the Select button does.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(contacts, new object[] { EventArgs.Empty });
            }));
        }
    }
}
