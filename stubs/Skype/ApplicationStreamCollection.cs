// Stand-in for Skype4COM's collection of application streams.
using System.Collections;
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    /// <summary>
    /// Only Count and enumeration are offered, unlike Skype4COM's collection, which also has an
    /// Item indexer counted from 1.
    /// </summary>
    public class ApplicationStreamCollection : IEnumerable
    {
        List<ApplicationStream> coStreams;

        internal ApplicationStreamCollection(IEnumerable<ApplicationStream> streams)
        {
            coStreams = new List<ApplicationStream>(streams);
        }

        public int Count
        {
            get { return coStreams.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return coStreams.GetEnumerator();
        }
    }
}
