using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Lanrovik.Engines
{
	/// <summary>
	/// Command object to encapsulate and support command parsing and notification
	/// of command receipt via event notification. 
	/// </summary>
	public class Command : Regex
	{
		/// <summary>
		/// When isCommand is true, only the last capture group is passed on as the command text
		/// instead of the whole input.
		/// </summary>
		public Command( string expression, RegexOptions options, bool isCommand, ConsumerEventHandler cmd )
			: base( expression, options )
		{
			coIsCommand = isCommand;
			coConsumer = cmd;
		}

		/// <summary>
		/// Returns whether the expression matched, whether or not a handler is attached.
		/// </summary>
		public bool Process( object sender, string command )
		{
			Match result = Match( command );

			if (result.Success)
			{
				/// if the Success part of the regular expression provides
				/// a subpart that is a command, we only want to parse and
				/// propagate that piece along; the entire string that matched
				/// isn't important, just the command (which may, more often than
				/// not, be the complete string).
				if (IsCommand)
				{
					// The last group is used, so the command part must be the final group of the
					// expression; with no groups this is group 0, the whole match.
					Group group = result.Groups[ result.Groups.Count - 1 ];
					command = group.ToString();
				}

				if (coConsumer != null)
				{
					/// NOTE: Setting the command arguments this way, rather than
					/// allocating a new object, we gain scalability >> if this
					/// method is being called from many threads at a time, 
					/// allocating a new event arguments instance will cause a lot
					/// of GC activity (once op =)
					coArgs.Information = command;
					// The same args instance is reused on every call, so a handler must read
					// Information before the next Process call overwrites it.
					coConsumer( sender, coArgs );
				}
			}

			return result.Success;
		}

        #region Properties

        public bool IsCommand { get { return( coIsCommand ); } set { coIsCommand = value; } }

        #endregion

		#region Event Machinery

		public delegate void ConsumerEventHandler( object sender, System.EventArgs e );
		private event ConsumerEventHandler Consumer
		{
			// Synchronized locks the instance while the handler list changes; Process reads coConsumer
			// without that lock.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add { coConsumer += value; }
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove { coConsumer -= value; }
		}

		#endregion

		#region Data members

		private bool coIsCommand;
		private ChessEventArgs coArgs = new ChessEventArgs( "" );
		private ConsumerEventHandler coConsumer;

		#endregion
	}
}
