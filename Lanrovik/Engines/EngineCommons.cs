using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using Lanrovik.Threading;

namespace Lanrovik.Engines
{
	/// <summary>Support class for generic events with chess stuff.</summary>
	public class ChessEventArgs : System.EventArgs 
	{
		public ChessEventArgs( string data ) { Information = data; }

		public string Information;
	}

	/// <summary>Command parsing, messaging and order assurance.</summary>
	public class CommandManager
	{
		/// <summary>
		/// The sender given here is passed as the event sender to every command this manager holds.
		/// </summary>
		public CommandManager( object sender ) 
		{
			coList   = new ArrayList();
			coSender = sender;
		}

		/// <summary>
		/// Commands are tried in the order they were added; the first that matches consumes the
		/// data, so more specific expressions must be added before general ones. Returns false when
		/// none matches or the list is empty.
		/// </summary>
		public bool Process( string data )
		{
			bool result = false;
			foreach (Command cmd in coList)
			{
				/// It can only go to one command manager, so if we come across one that 
				/// makes use of our data, we utilize and exit without further processing.
				if (cmd.Process( coSender, data )) { result = true; break; }
			}

			return result;
		}

		public int Add( Command aCommand ) { return coList.Add( aCommand ); }

		#region Data Members

		private ArrayList coList; 
		private object    coSender;

		#endregion
	}

    #region Process chatter stuff

    public class ConsoleReader : ITextReader
    {
        /// <summary>
        /// Reads engine output one character at a time and hands out each piece as a single field
        /// named "data".
        /// </summary>
        public ConsoleReader(Process aProcess)
        {
            coProcess = aProcess;
            coBuilder = new System.Text.StringBuilder();
            values = new string[1];
        }

        #region ITextReader Members

        public int FieldCount { get { return (1); } }

		public string GetName( int ndx ) 
		{
			string result = null;
			if (ndx == 0) { result = "data"; }
			return (result); 
		}

		public void GetValues( object[] objects )
        {
            // Only one value is kept, so objects must have at least one slot; the second branch
            // never runs.
            if (values.Length > 0) { objects[0] = values[0]; }
            if (values.Length == 2) { objects[1] = values[1]; }
        }


        public void Open()
        {
        }

        /// <summary>Parameter free HiSpeed reader for real time chess.</summary>
        public bool Read()
        {
            // A chunk ends at a newline or a colon, and the terminator is kept in the returned
            // text; reading a colon ends the chunk so prompts without a newline are delivered at
            // once. Returns true only for a new chunk and false once the output has ended; text
            // after the last terminator is then not delivered.
            while (coProcess.StandardOutput.Read(buffer, 0, 1) == 1)
            {
                if (buffer[0] == '\n')
                {
                    coBuilder.Append(buffer[0]);
                    values[0] = coBuilder.ToString();
                    coBuilder.Length = 0;
                    return (true);
                }
                else if (buffer[0] == ':')
                {
                    coBuilder.Append(buffer[0]);
                    values[0] = coBuilder.ToString();
                    coBuilder.Length = 0;
                    return (true);
                }
                else
                    coBuilder.Append(buffer[0]);
            }
            return (false);
        }

        public void Close()
        {
        }

        #endregion

        #region data members

        private System.Diagnostics.Process coProcess;
        private System.Text.StringBuilder coBuilder;
        private string[] values;
        private char[] delimiter = { ' ' };
        private char[] buffer = {' ', ' '};

        #endregion
    }

    #endregion
}
