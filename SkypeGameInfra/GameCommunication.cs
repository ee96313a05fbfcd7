/*
 * Runs one two-player, turn-based game over a Skype application stream, with the whole session
 * held as a state machine in `state`. The constructor attaches to Skype and creates the named
 * application. InviteOpponent opens a connection, and when Skype reports the new stream,
 * skype_ApplicationStreams sends GAME_INVITE. Incoming text is parsed into ApplicationMessage
 * values in skype_ApplicationReceiving, which moves the state and raises the game events, while
 * Move, AcceptGame, DeclineGame and StopGame send the outgoing side. The fields stream,
 * opponentHandle and opponentName describe the single current opponent and are cleared when a game
 * is declined or ended.
 */
using System;

namespace SkypeGameInfra
{
    public class GameCommunication
    {
        /// <summary>
        /// Passed unchanged to skype.Attach in the constructor.
        /// </summary>
        const int SKYPE_ATTACH_PROTOCOL = 5;
        const bool SKYPE_ATTACH_WAIT = false;

        public class StringEventArgs : EventArgs
        {
            private string message;

            public StringEventArgs(string s)
            {
                message = s;
            }

            public string Message
            {
                get { return message; }
                set { message = value; }
            }

        }

        /// <summary>
        /// Inviter path: SKYPE_CONNECTED, OPENING_CONNECTION, SENDING_INVITATION, WAITING_ACCEPT on
        /// INVITE_ACK, then GAME_MY_MOVE on GAME_ACCEPT. Invitee path: SKYPE_CONNECTED,
        /// INVITATION_ACCEPTED on GAME_INVITE, then GAME_OPPONENT_MOVE after AcceptGame. So the
        /// inviter always moves first, and the two move states then alternate on each side.
        /// INVITATION_ACCEPTED means an invitation has arrived but has not yet been answered.
        /// </summary>
        public enum ConnectionStates
        {
            UNKNOWN,
            SKYPE_FAILED,
            SKYPE_CONNECTED,
            OPENING_CONNECTION,
            SENDING_INVITATION,
            INVITATION_ACCEPTED,
            WAITING_ACCEPT,
            GAME_MY_MOVE,
            GAME_OPPONENT_MOVE
        };

        /// <summary>
        /// Raised from inside the Skype callbacks. InvitationReceived carries the inviter's handle,
        /// StatusChanged the status text, and the others the data field of the received message.
        /// </summary>
        public event EventHandler<StringEventArgs> OpponentAccepted;
        public event EventHandler<StringEventArgs> OpponentDeclined;
        public event EventHandler<StringEventArgs> InvitationReceived;
        public event EventHandler<StringEventArgs> OpponentMove;
        public event EventHandler<StringEventArgs> GameEnded;
        public event EventHandler<StringEventArgs> StatusChanged;

        string appName;
        SKYPE4COMLib.Skype skype;
        SKYPE4COMLib.Application app;
        /// <summary>
        /// The stream to the current opponent, null when there is none. Move and AcceptGame write
        /// to it without a null check and rely on the states they test implying that it has been
        /// set.
        /// </summary>
        SKYPE4COMLib.ApplicationStream stream;

        System.Windows.Forms.Control statusOutput;

        ConnectionStates state;
        string opponentHandle;
        string opponentName;

        /// <summary>
        /// Attaches to Skype and creates the application of that name. The caller subscribes the
        /// events and then sets StatusText, which writes the first status.
        /// </summary>
        public GameCommunication(string applicationName)
        {
            appName = applicationName;
            skype = new SKYPE4COMLib.Skype();
            // Handlers are hooked up before attaching, so stream and message callbacks are in
            // place once the application exists.
            skype.ApplicationStreams += skype_ApplicationStreams;
            skype.ApplicationReceiving += skype_ApplicationReceiving;
            // A failure in Attach, get_Application or Create leaves the state at SKYPE_FAILED.
            // InviteOpponent then always returns false, because it requires SKYPE_CONNECTED.
            try
            {
                skype.Attach(SKYPE_ATTACH_PROTOCOL, SKYPE_ATTACH_WAIT);
                app = skype.get_Application(appName);
                app.Create();
                state = ConnectionStates.SKYPE_CONNECTED;
            }
            catch (Exception)
            {
                state = ConnectionStates.SKYPE_FAILED;
            }
        }

        public bool InviteOpponent(string skypeUsername)
        {
            return InviteOpponent(skypeUsername, "");
        }

        /// <summary>
        /// Works only from the idle SKYPE_CONNECTED state. Returns false when busy or when Connect
        /// throws.
        /// </summary>
        public bool InviteOpponent(string skypeUsername, string data)
        {
            if (state != ConnectionStates.SKYPE_CONNECTED)
                return false;

            // The state and the handle are set before Connect because skype_ApplicationStreams
            // adopts a stream only when both match them.
            state = ConnectionStates.OPENING_CONNECTION;
            opponentHandle = skypeUsername;
            opponentName = GetDisplayName(opponentHandle);

            try
            {
                app.Connect(opponentHandle, false);
            }
            catch (Exception)
            {
                // On failure the state goes back to idle so another invite can be tried. No status
                // is written in that case.
                state = ConnectionStates.SKYPE_CONNECTED;
                return false;
            }

            // GAME_INVITE is not sent here. It goes out later, when Skype reports the stream to
            // this partner.
            writeStatus();
            return true;
        }

        public ConnectionStates State
        {
            get { return state; }
        }

        /// <summary>
        /// Setting the control writes the current status at once, so a failure in the constructor
        /// shows up as soon as a control is attached.
        /// </summary>
        public System.Windows.Forms.Control StatusText
        {
            set
            {
                statusOutput = value;
                writeStatus();
            }
            get { return statusOutput; }
        }
        /// <summary>
        /// Acts only on this player's turn and is silently ignored otherwise. The turn is handed to
        /// the opponent before the GAME_MOVE is written.
        /// </summary>
        public void Move(string data)
        {
            if (state == ConnectionStates.GAME_MY_MOVE)
            {
                state = ConnectionStates.GAME_OPPONENT_MOVE;
                writeStatus();
                ApplicationMessage msg = new ApplicationMessage();
                msg.Type = ApplicationMessage.MessageType.GAME_MOVE;
                msg.Data = data;
                stream.Write(msg.ToString());
            }
        }

        public void AcceptGame()
        {
            AcceptGame("");
        }

        /// <summary>
        /// The invitee's answer to an invitation. After it, the invitee waits, because the inviter
        /// moves first. The data reaches the inviter through OpponentAccepted.
        /// </summary>
        public void AcceptGame(string data)
        {
            if (state == ConnectionStates.INVITATION_ACCEPTED)
            {
                state = ConnectionStates.GAME_OPPONENT_MOVE;
                writeStatus();
                ApplicationMessage msg = new ApplicationMessage();
                msg.Type = ApplicationMessage.MessageType.GAME_ACCEPT;
                msg.Data = data;
                stream.Write(msg.ToString());
            }
        }

        public void DeclineGame()
        {
            DeclineGame("");
        }

        /// <summary>
        /// Sends GAME_DECLINE, then drops the stream and disconnects every stream of the
        /// application, returning to idle. Ignored unless an invitation is pending.
        /// </summary>
        public void DeclineGame(string data)
        {
            if (state == ConnectionStates.INVITATION_ACCEPTED)
            {
                state = ConnectionStates.SKYPE_CONNECTED;
                writeStatus();
                opponentHandle = "";
                opponentName = "";
                ApplicationMessage msg = new ApplicationMessage();
                msg.Type = ApplicationMessage.MessageType.GAME_DECLINE;
                msg.Data = data;
                stream.Write(msg.ToString());
                stream = null;
                closeAllApplicationStreams();
            }
        }

        public void StopGame()
        {
            StopGame("");
        }

        /// <summary>
        /// Works from any state and always returns to idle. GAME_END is sent only when a stream
        /// exists, for example not while OPENING_CONNECTION.
        /// </summary>
        public void StopGame(string data)
        {
            state = ConnectionStates.SKYPE_CONNECTED;
            writeStatus();
            opponentHandle = "";
            opponentName = "";

            if (stream != null)
            {
                ApplicationMessage msg = new ApplicationMessage();
                msg.Type = ApplicationMessage.MessageType.GAME_END;
                msg.Data = data;
                stream.Write(msg.ToString());
                stream = null;
            }
            closeAllApplicationStreams();
        }

        /// <summary>
        /// Returns the chosen handle, or an empty string on Cancel. An empty string can also come
        /// back with OK when nothing was selected.
        /// </summary>
        public string SelectUser()
        {
            SelectSkypeUser f = new SelectSkypeUser();
            System.Windows.Forms.DialogResult ret = f.ShowDialog();
            if (ret == System.Windows.Forms.DialogResult.OK)
                return f.SelectedUser;
            else
                return "";
        }

        /// <summary>
        /// Falls back from DisplayName to FullName to the handle itself, and any exception also
        /// yields the handle. For example, an empty DisplayName with a non-empty FullName returns
        /// the FullName.
        /// </summary>
        public string GetDisplayName(string username)
        {
            try
            {
                SKYPE4COMLib.User user = skype.get_User(username);
                if (user == null)
                    return username;
                if (user.DisplayName.Length > 0)
                    return user.DisplayName;
                else if (user.FullName.Length > 0)
                    return user.FullName;
                else
                    return username;
            }
            catch (Exception)
            {
                return username;
            }
        }

        /// <summary>
        /// Disconnects every stream of this application, not only the game stream.
        /// </summary>
        private void closeAllApplicationStreams()
        {
            foreach (SKYPE4COMLib.ApplicationStream s in app.Streams)
            {
                s.Disconnect();
            }
        }

        /// <summary>
        /// Skype reports streams for all applications, so others are filtered out by name. Only the
        /// first stream to the invited partner, seen while OPENING_CONNECTION, is adopted, because
        /// the stream == null test blocks any later one. GAME_INVITE is sent with empty data.
        /// </summary>
        private void skype_ApplicationStreams(SKYPE4COMLib.Application pApp, SKYPE4COMLib.ApplicationStreamCollection pStreams)
        {
            if (pApp.Name != appName)
                return;

            foreach (SKYPE4COMLib.ApplicationStream s in pStreams)
            {
                if (s.PartnerHandle == opponentHandle && stream == null && state == ConnectionStates.OPENING_CONNECTION)
                {
                    stream = s;
                    state = ConnectionStates.SENDING_INVITATION;
                    writeStatus();
                    ApplicationMessage msg = new ApplicationMessage();
                    msg.Type = ApplicationMessage.MessageType.GAME_INVITE;
                    stream.Write(msg.ToString());
                }
            }
        }

        /// <summary>
        /// Reads one message from each reported stream and dispatches it by type. A message that
        /// does not fit the current state or comes from another partner is dropped, except an
        /// invite, which gets a decline. Once a message changes the state, the method returns, and
        /// any later streams in this batch are not read in that call.
        /// </summary>
        private void skype_ApplicationReceiving(SKYPE4COMLib.Application pApp, SKYPE4COMLib.ApplicationStreamCollection pStreams)
        {
            if (pApp.Name != appName)
                return;

            foreach (SKYPE4COMLib.ApplicationStream s in pStreams)
            {
                ApplicationMessage msg = new ApplicationMessage();
                // Malformed or unknown text parses as UNKNOWN, which matches no case and is
                // ignored.
                msg.ParseString(s.Read());
                ApplicationMessage ans = new ApplicationMessage();
                switch (msg.Type)
                {
                    case ApplicationMessage.MessageType.GAME_INVITE:
                        // Only an idle player takes an invite. A busy player answers GAME_DECLINE
                        // on the caller's stream and leaves its own state and stream untouched.
                        if (state == ConnectionStates.SKYPE_CONNECTED)
                        {
                            state = ConnectionStates.INVITATION_ACCEPTED;
                            opponentHandle = s.PartnerHandle;
                            opponentName = GetDisplayName(opponentHandle);
                            stream = s;
                            // INVITE_ACK tells the inviter that the invitation arrived, which
                            // moves it to WAITING_ACCEPT.
                            ans.Type = ApplicationMessage.MessageType.INVITE_ACK;
                            stream.Write(ans.ToString());
                            writeStatus();
                            if (InvitationReceived != null)
                                InvitationReceived((object) this, new StringEventArgs(opponentHandle));
                            return;
                        }
                        else
                        {
                            ans.Type = ApplicationMessage.MessageType.GAME_DECLINE;
                            s.Write(ans.ToString());
                        }
                        break;
                    case ApplicationMessage.MessageType.INVITE_ACK:
                        // Counted only while still SENDING_INVITATION and only from the invited
                        // partner.
                        if (state == ConnectionStates.SENDING_INVITATION && s.PartnerHandle == opponentHandle)
                        {
                            state = ConnectionStates.WAITING_ACCEPT;
                            writeStatus();
                        }
                        break;
                    case ApplicationMessage.MessageType.GAME_ACCEPT:
                        // Also accepted in SENDING_INVITATION, so a GAME_ACCEPT arriving before
                        // the INVITE_ACK still starts the game.
                        if ((state == ConnectionStates.SENDING_INVITATION || state == ConnectionStates.WAITING_ACCEPT) && s.PartnerHandle == opponentHandle)
                        {
                            state = ConnectionStates.GAME_MY_MOVE;
                            writeStatus();
                            if (OpponentAccepted != null)
                                OpponentAccepted((object) this, new StringEventArgs(msg.Data));
                            return;
                        }
                        break;
                    case ApplicationMessage.MessageType.GAME_DECLINE:
                        // This also handles the automatic decline sent by a busy peer. It clears
                        // the opponent and closes the streams just as DeclineGame does.
                        if ((state == ConnectionStates.SENDING_INVITATION || state == ConnectionStates.WAITING_ACCEPT) && s.PartnerHandle == opponentHandle)
                        {
                            state = ConnectionStates.SKYPE_CONNECTED;
                            writeStatus();
                            stream = null;
                            opponentHandle = "";
                            opponentName = "";
                            closeAllApplicationStreams();
                            if (OpponentDeclined != null)
                                OpponentDeclined((object) this, new StringEventArgs(msg.Data));
                            return;
                        }
                        break;
                    case ApplicationMessage.MessageType.GAME_MOVE:
                        // Taken only while waiting for the opponent, after which the turn passes
                        // back to this player.
                        if (state == ConnectionStates.GAME_OPPONENT_MOVE && s.PartnerHandle == opponentHandle)
                        {
                            state = ConnectionStates.GAME_MY_MOVE;
                            writeStatus();
                            if (OpponentMove != null)
                                OpponentMove((object) this, new StringEventArgs(msg.Data));
                            return;
                        }
                        break;
                    case ApplicationMessage.MessageType.GAME_END:
                        // Honored in every active state, including before a game has started, so
                        // either side can abort an invitation.
                        if (state != ConnectionStates.SKYPE_CONNECTED && state != ConnectionStates.UNKNOWN && s.PartnerHandle == opponentHandle)
                        {
                            state = ConnectionStates.SKYPE_CONNECTED;
                            writeStatus();
                            stream = null;
                            opponentHandle = "";
                            opponentName = "";
                            closeAllApplicationStreams();
                            if (GameEnded != null)
                                GameEnded((object) this, new StringEventArgs(msg.Data));
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Raises StatusChanged first, if anyone listens, then mirrors the same text into the
        /// attached control, if there is one.
        /// </summary>
        private void writeStatus()
        {
            // Texts for the active states include opponentName, which is blank once the opponent
            // has been cleared. The default branch covers UNKNOWN.
            string status;
            switch (state)
            {
                case ConnectionStates.SKYPE_FAILED:
                    status = "Failed to attach to Skype";
                    break;
                case ConnectionStates.SKYPE_CONNECTED:
                    status = "Connected to Skype";
                    break;
                case ConnectionStates.OPENING_CONNECTION:
                    status = "Connecting to " + opponentName + "...";
                    break;
                case ConnectionStates.SENDING_INVITATION:
                    status = "Inviting " + opponentName + " to a game ...";
                    break;
                case ConnectionStates.INVITATION_ACCEPTED:
                    status = "Invited to game by " + opponentName;
                    break;
                case ConnectionStates.WAITING_ACCEPT:
                    status = "Waiting for " + opponentName + " to accept ...";
                    break;
                case ConnectionStates.GAME_MY_MOVE:
                    status = "Playing with " + opponentName + ", your move";
                    break;
                case ConnectionStates.GAME_OPPONENT_MOVE:
                    status = "Playing, waiting for " + opponentName + " to move";
                    break;
                default:
                    status = "Unknown state";
                    break;
            }
            if (StatusChanged != null)
                StatusChanged((object) this, new StringEventArgs(status));

            if (statusOutput != null)
                statusOutput.Text = status;
        }
    }
}
