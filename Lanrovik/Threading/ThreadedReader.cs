using System;
using System.Collections;
using System.Threading;

namespace Lanrovik.Threading {
	/// <summary> Reads an ITextReader row by row on a background thread and hands every row to
	/// the IThreadedReaderEvents listeners. </summary>
	public class ThreadedReader {
		private ITextReader coReader;
		private ArrayList coEvents = new ArrayList();
		private Thread coThread;

		public ThreadedReader(ITextReader reader) {
			coReader = reader;
		}

		public void addEvents(IThreadedReaderEvents ievents) {
			coEvents.Add(ievents);
		}

		/// <summary> Starts reading; the thread is a background thread, so it does not keep the
		/// process alive. </summary>
		public void start() {
			coThread = new Thread(new ThreadStart(run));
			coThread.IsBackground = true;
			coThread.Start();
		}

		private void run() {
			IThreadedReaderEvents[] listeners = (IThreadedReaderEvents[])coEvents.ToArray(typeof(IThreadedReaderEvents));
			foreach (IThreadedReaderEvents ievents in listeners) ievents.beginProducer();
			foreach (IThreadedReaderEvents ievents in listeners) ievents.beginConsumer();

			string[] names = new string[coReader.FieldCount];
			for (int i = 0; i < names.Length; i++) names[i] = coReader.GetName(i);

			int count = 0;
			bool reading = true;
			coReader.Open();
			while (reading && coReader.Read()) {
				object[] values = new object[coReader.FieldCount];
				coReader.GetValues(values);
				count++;
				// A listener that returns false ends the reading.
				foreach (IThreadedReaderEvents ievents in listeners) reading &= ievents.processRow(names, values);
			}
			coReader.Close();

			foreach (IThreadedReaderEvents ievents in listeners) ievents.endConsumer(count);
			foreach (IThreadedReaderEvents ievents in listeners) ievents.endProducer(count);
			foreach (IThreadedReaderEvents ievents in listeners) ievents.finished();
		}
	}
}
