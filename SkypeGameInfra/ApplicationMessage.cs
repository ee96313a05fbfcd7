using System;

namespace SkypeGameInfra
{
    class ApplicationMessage
    {
        /// <summary>
        /// Member names are the wire format, since ToString writes them and ParseString reads them
        /// back, so renaming one breaks talking to peers that use the old names.
        /// </summary>
        public enum MessageType { 
            UNKNOWN,
            GAME_INVITE,
            INVITE_ACK, 
            GAME_DECLINE, 
            GAME_ACCEPT, 
            GAME_MOVE, 
            GAME_END
        };

        MessageType type;
        string data = "";

        public ApplicationMessage()
        {
        }


        /// <summary>
        /// Produces "TYPE:data", for example GAME_MOVE with data "3,4" becomes "GAME_MOVE:3,4".
        /// </summary>
        public override string ToString()
        {
            string str = Enum.GetName(typeof(MessageType), type);
            str += ":";
            str += data;
            return str;
        }
        public void ParseString(string str)
        {
            type = MessageType.UNKNOWN;
            data = "";
            // The text is split at the first colon only, so data may itself contain colons.
            int colon = str.IndexOf(":");
            // With no colon, or with an empty type before it, the message stays UNKNOWN with empty
            // data; a type this version does not know also leaves it UNKNOWN.
            if (colon > 0)
            {
                string typestr = str.Substring(0, colon);
                Enum.TryParse(typestr, out type);
                data = str.Substring(colon + 1);
            }
        }

        public MessageType Type
        {
            get { return type; }
            set { type = value; }
        }
        public string Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
