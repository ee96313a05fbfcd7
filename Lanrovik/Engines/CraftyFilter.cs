using System;
using System.Data;

namespace Lanrovik.Engines
{
	public class CraftyFilter : IFilterAnalysis
	{
		/// <summary>
		/// Returns -1 to update the row whose hash is written to hash, 0 to skip, 1 to add a new
		/// row; columns 1, 4 and 5 are score, line and hash.
		/// </summary>
		public int Filter( bool sideToMove, DataTable table, double score, string line, ref int hash ) 
		{
			DataRow found = null;
			int result = CraftyAnalysis.AddNew;
			DataRow[] rows = table.Select( String.Format( "hash = {0}", line.GetHashCode() ));
			if (rows != null && rows.Length > 0)
			{
				found = rows[0];
				double foundScore = Convert.ToDouble( found[CraftyAnalysis.Score] );
				if (sideToMove)
				{
					// An identical line is replaced only if the new score is better for the side
					// to move: higher when sideToMove is true, lower otherwise.
					if (score > foundScore) { result = CraftyAnalysis.AddExisting; hash = (int) found[CraftyAnalysis.Hash]; }
					else { result = CraftyAnalysis.AddNone; }
				}
				else
				{
					if (score < foundScore) { result = CraftyAnalysis.AddExisting; hash = (int) found[CraftyAnalysis.Hash]; }
					else { result = CraftyAnalysis.AddNone; }
				}
			}
			else
			{
				/// No exact match was found, which means that the analysis line found is
				/// a continuation of an existing line (OR is a line that is in-variant).
				/// The other possibility is that the analysis line has totally changed,
				/// in which case we'll want to cook in a new entry.  This is determined
				/// (ultimately) by finding the substring delimiters several lines below!

				foreach (DataRow row in table.Rows)
				{
					string currentLine = row[CraftyAnalysis.Line] as string;
					// A line that extends a stored line, such as "e4 e5 Nf3" after "e4 e5",
					// updates that row; the first such row in table order wins.
					if (line.StartsWith( currentLine )) 
					{ 
						result = CraftyAnalysis.AddExisting; 
						hash = (int) row[CraftyAnalysis.Hash]; 
						break; 
					}
					else { result = CraftyAnalysis.AddNew; }
				}
			}
			return result;
		}

		/// <summary>
		/// Converts, as required by disjoint engines, to hash codes for lines.
		/// This method is used here since Crafty gives analysis as a string
		/// and not something more printy, like hashcode.
		/// </summary>
		/// <param name="str">Incoming string.</param>
		/// <returns>The hash index of following convention.</returns>
		public int GetHashCode( string str ) 
		{ 
			// Must match the hash Add computes for the line, since rows are looked up by that
			// value.
			return( str.GetHashCode() ); 
		}
	}
}
