// Stand-in for a Skype4COM application stream: one end of a text channel between two users.
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    public class ApplicationStream
    {
        Application coApplication;
        string coPartnerHandle;
        Queue<string> coWaiting = new Queue<string>();

        internal ApplicationStream(Application application, string partnerHandle)
        {
            coApplication = application;
            coPartnerHandle = partnerHandle;
        }

        internal ApplicationStream Partner;

        public string PartnerHandle
        {
            get { return coPartnerHandle; }
        }

        /// <summary>
        /// Hands the text to the partner's end; a closed stream sends nothing.
        /// </summary>
        public void Write(string text)
        {
            if (Partner != null)
            {
                ApplicationStream partner = Partner;
                partner.coWaiting.Enqueue(text);
                partner.coApplication.Received(partner);
            }
        }

        /// <summary>
        /// The oldest text waiting, or "" when none waits.
        /// </summary>
        public string Read()
        {
            return coWaiting.Count > 0 ? coWaiting.Dequeue() : "";
        }

        /// <summary>
        /// Closes both ends and drops them from their applications.
        /// </summary>
        public void Disconnect()
        {
            ApplicationStream partner = Partner;
            Partner = null;
            coApplication.Drop(this);
            if (partner != null)
            {
                partner.Partner = null;
                partner.coApplication.Drop(partner);
            }
        }
    }
}
