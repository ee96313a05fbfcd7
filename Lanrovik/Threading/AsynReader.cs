using System;
using System.IO;
using System.Collections;

using Lanrovik.Reflections;

namespace Lanrovik.Threading {
	/// <summary> File Interface </summary>
	public interface ITextReader {
		// Properties
		Int32 FieldCount{get; }
		/// <summary>
		/// Zero-based column index, from 0 up to FieldCount - 1.
		/// </summary>
		String GetName(int ndx); 
		/// <summary>
		/// The array should hold at least FieldCount items.
		/// </summary>
		void GetValues(Object[] objects);
		/// <summary>
		/// Call Open, then Read until it returns false, then Close.
		/// </summary>
		void Open();
		/// <summary>
		/// Returns false once no rows are left; each true means a row is ready for GetValues.
		/// </summary>
		Boolean Read( );
		void Close();
	}

	/// <summary> Text reader events so to run ThreadedTextReader <see cref="ThreadedTextReader"/>.</summary>
	public interface IThreadedReaderEvents {
		/// <summary> ReaderEventsCollection begin event.</summary>
		Boolean processRow( IList oColumnNames, IList oValues);
		/// <summary> ReaderEventsCollection begin event. </summary>
		void beginProducer();
		/// <summary> ReaderEventsCollection end event. </summary>
		void endProducer( Int32 count);
		/// <summary> ReaderEventsCollection begin event. </summary>
		void beginConsumer();
		/// <summary> ReaderEventsCollection end event. </summary> 
		void endConsumer( Int32 count);
		/// <summary> ReaderEventsCollection end event. </summary> 
		void finished();
	}
}
