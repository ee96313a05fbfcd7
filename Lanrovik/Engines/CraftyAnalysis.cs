using System;
using System.Windows.Forms;
using System.Data;
using System.Text.RegularExpressions;
using Lanrovik.Threading;

namespace Lanrovik.Engines
{
	/// <summary>
	/// The analysis class forges a slight retro connection to the Deep Blue
	/// team(!) in that it excepts parsing of DeepBlue's analysis string:
	///   6 -0.8K/100 2:20 28378883 1.Nf3 Nf6 2.g3 e6 3.Bg2 d5 4.O-O Be7
	///   ply   score time  nodes   moves...
	/// </summary>
	public class CraftyAnalysis
	{
		/// <summary>A delegate to support UI updates</summary>
		public delegate void UIEventHandler();

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Ply = 0;

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Score = 1;

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Time = 2;

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Nodes = 3;

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Line = 4;

		/// <summary>The object declaration which gets used to add new analysis data</summary>
		public const int Hash = 5;

		/// <summary>A constant which indicates that an analysis entry should be updated if it exists</summary>
		public const int AddExisting = -1;

		/// <summary>A constant which indicates that an analysis entry should be skipped</summary>
		public const int AddNone = 0;

		/// <summary>A constant which indicates that a new analysis entry should be added</summary>
		public const int AddNew = 1;

        /// <summary>
        /// Builds the analysis table keyed by the hash of the move line, plus a view used for
        /// sorted display.
        /// </summary>
        public CraftyAnalysis( TextBox control ) 
		{
			coMaximum = 0;
			coControl = control;
			coUIEventHandler = new UIEventHandler( this.UpdateUI );
			SideToMove = false;

			coDataSet = new DataSet( "AdditionalInfo" );
			coTable = new DataTable( "Analysis" );
			DataColumn ply = new DataColumn( "ply", typeof( string ) );
			DataColumn score = new DataColumn( "score", typeof( double ) );
			DataColumn time = new DataColumn( "time", typeof( string ) );
			DataColumn nodes = new DataColumn( "nodes", typeof( string ) );
			DataColumn line = new DataColumn( "line", typeof( string ) );
			DataColumn hash = new DataColumn( "hash", typeof( int ) );
			coTable.Columns.Add( ply );
			coTable.Columns.Add( score);
			coTable.Columns.Add( time);
			coTable.Columns.Add( nodes );
			coTable.Columns.Add( line );
			coTable.Columns.Add( hash );

			/// Those hash codes have to be queriable...
			DataColumn[] keys = new DataColumn[1]; 
			keys[0] = hash;
			// Hash is the primary key, so two different lines with the same string hash cannot
			// both be stored; adding the second throws.
			coTable.PrimaryKey = keys;

			coDataSet.Tables.Add( coTable );
			coView = new DataView( coTable );

            // Groups are ply, score, time, nodes and the move text; score and time must be plain
            // integers, so a decimal score such as -0.8 does not match.
            coParser = new Regex(@"([0-9]+)[^-\w]+(-?[0-9]+)\W+([0-9]+)\W+([0-9]+)\W+(.*)", RegexOptions.Compiled);
			Filter = new CraftyFilter();
		}

		public bool Add( string analysis ) 
		{
			bool result = false;
			Match match = coParser.Match( analysis );
			// Returns true for any parsable line even if the filter chose to skip it; false only
			// when the text does not match.
			if (match.Success && match.Groups.Count == 6)
			{
				string ndxPly = match.Groups[1].ToString();
				// Score and time arrive in hundredths: a score of -80 is stored as -0.8, a time of
				// 220 as 2.2.
				double ndxScore = double.Parse( match.Groups[2].ToString() ) * .01;
				double ndxTime = double.Parse( match.Groups[3].ToString() ) * .01;
				string ndxNodes = match.Groups[4].ToString();
				string ndxLine = match.Groups[5].ToString();
				int ndxHash = ndxLine.GetHashCode();

				/// Walks over the currently posted moves, determines if we need to add
				/// something of clear the UI....
				if (Filter != null)
				{
					int filterResult = Filter.Filter( SideToMove, coTable, ndxScore, ndxLine, ref ndxHash );
					switch (filterResult)
					{
						case CraftyAnalysis.AddExisting:
							// The hash may be the one returned by the filter, which points at the
							// existing row rather than at the new line's own hash.
							DataRow[] rows = coTable.Select( String.Format( "hash = {0}",  ndxHash ) );
							if (rows != null && rows.Length > 0)
							{
								lock     ( coTable ) 
								{
									DataRow dr = rows[0];
									dr[Ply] = ndxPly;
									dr[Score] = ndxScore;
									dr[Time] = ndxTime;
									dr[Nodes] = ndxNodes;
									// The line is overwritten but the hash column is left as is,
									// so the row keeps its original key after a continuation
									// update.
									dr[Line] = ndxLine;
								}
							}
							break;

						case CraftyAnalysis.AddNew:
							lock   ( coTable )
							{
								DataRow drn = coTable.NewRow();
								drn[Ply] = ndxPly;
								drn[Score] = ndxScore;
								drn[Time] = ndxTime;
								drn[Nodes] = ndxNodes;
								drn[Line] = ndxLine;
								drn[Hash] = Filter.GetHashCode( ndxLine );
								coTable.Rows.Add( drn );
							}
							break;
					}
				}
				result = true;
			}
			return result;
		}

		public void Clear() { coTable.Rows.Clear(); }

		/// <summary>
		/// Invoke marshals UpdateUI onto the control's thread and waits for it, so this must not be
		/// called from that thread while it is blocked.
		/// </summary>
		public void DisplayAnalysis()
		{
			/// if the TextBox-Control needs updating, we use an event handler mechanism which
			/// crosses thread boundaries re: Windows ..as opposed to a .NET thing!
			if (coControl.InvokeRequired) { coControl.Invoke( coUIEventHandler ); }
			else { UpdateUI(); }
		}

		private void UpdateUI() 
		{
			lock( this ) 
			{
				if (coSort)
				{
					/// sort accordingly...
					if (SideToMove) { coView.Sort = "score DESC"; }
					else            { coView.Sort = "score ASC"; }
				}
				else 
				{
					coView.Sort = null;
				}

				coControl.Clear();
				for (int rowNdx = 0; rowNdx < coView.Count; rowNdx++)
				{
					// A Maximum of zero or less shows every row.
					if (coMaximum > 0 && rowNdx >= coMaximum) break;
					DataRowView r = coView[rowNdx];
					// Each row prints the score with two decimals, a tab, then the move line.
					coControl.AppendText( String.Format( "{0:F}\t{1}\r\n", r[Score], r[Line] ) );
				}
			}
		}

		public IFilterAnalysis Filter { set { coFilter = value; } get { return(coFilter); } }

		/// <summary>Are the moves being sorted?</summary>
		public bool IsSorting { set { coSort = value; } get { return (coSort); } }

		/// <summary>Set the color to move in this position: true for whites' turn, false otherwise</summary>
		public bool SideToMove { set { coColor = value; } get { return (coColor); } }

		/// <summary>Returns the data structre hodling the raw analysis information</summary>
		public DataTable AnalysisData { get { return ( coTable ); } }

		/// <summary>How many moves should we display?</summary>
		public int Maximum { set { coMaximum = value; } get { return ( coMaximum ); } }


		private Regex       coParser;

		private DataTable   coTable;
		private DataView    coView;
		private DataSet     coDataSet;

		private TextBox     coControl;
		private IFilterAnalysis coFilter;

		#region Job control flags

		/// <summary>The color to move in this position.</summary>
		private bool coColor;

		/// <summary>How many moves gets shown to the user?</summary>
		private int  coMaximum;

		/// <summary>Are the moves being sorted?</summary>
		private bool coSort;

		#endregion


		/// <summary>Event handler delegates</summary>
		private UIEventHandler coUIEventHandler;
	}
}
