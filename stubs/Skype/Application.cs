// Stand-in for a Skype4COM application: a named channel between users' copies of one program.
using System;
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    public class Application
    {
        static Dictionary<string, Application> coCreated = new Dictionary<string, Application>();

        Skype coSkype;
        string coName;
        List<ApplicationStream> coStreams = new List<ApplicationStream>();

        internal Application(Skype skype, string name)
        {
            coSkype = skype;
            coName = name;
        }

        public string Name
        {
            get { return coName; }
        }

        /// <summary>
        /// A copy of the open streams.
        /// </summary>
        public ApplicationStreamCollection Streams
        {
            get { return new ApplicationStreamCollection(coStreams); }
        }

        /// <summary>
        /// Makes the application reachable by its user's partners.
        /// </summary>
        public void Create()
        {
            coCreated[coSkype.Handle + "/" + coName] = this;
        }

        /// <summary>
        /// Opens a stream to the partner's application of the same name, and tells both sides.
        /// </summary>
        public void Connect(string handle, bool wait)
        {
            Application partner;
            if (!coCreated.TryGetValue(handle + "/" + coName, out partner))
                throw new InvalidOperationException(handle + " has no application " + coName);

            ApplicationStream mine = new ApplicationStream(this, handle);
            ApplicationStream theirs = new ApplicationStream(partner, coSkype.Handle);
            mine.Partner = theirs;
            theirs.Partner = mine;
            coStreams.Add(mine);
            partner.coStreams.Add(theirs);

            coSkype.RaiseApplicationStreams(this, Streams);
            partner.coSkype.RaiseApplicationStreams(partner, partner.Streams);
        }

        internal void Drop(ApplicationStream stream)
        {
            coStreams.Remove(stream);
        }

        /// <summary>
        /// Tells the user that text waits on the stream.
        /// </summary>
        internal void Received(ApplicationStream stream)
        {
            coSkype.RaiseApplicationReceiving(this, new ApplicationStreamCollection(new[] { stream }));
        }
    }
}
