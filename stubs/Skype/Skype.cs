// Stand-in for Skype4COM's Skype object: the Skype program, with its sign-in, cannot run here.
// Users of one process talk to each other: the host signs a user in, and the next Skype object
// speaks for that user.
using System;
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    public delegate void ApplicationStreamsEventHandler(Application pApp, ApplicationStreamCollection pStreams);
    public delegate void ApplicationReceivingEventHandler(Application pApp, ApplicationStreamCollection pStreams);

    public class Skype
    {
        static Dictionary<string, User> coSignedIn = new Dictionary<string, User>();
        static string coCurrentHandle;

        string coHandle;
        Dictionary<string, Application> coApplications = new Dictionary<string, Application>();

        public event ApplicationStreamsEventHandler ApplicationStreams;
        public event ApplicationReceivingEventHandler ApplicationReceiving;

        /// <summary>
        /// Stands for Skype's own sign-in: the Skype objects made from now on speak for this user.
        /// </summary>
        public static void SignIn(string handle, string fullName, string displayName = "")
        {
            coSignedIn[handle] = new User(handle, fullName, displayName);
            coCurrentHandle = handle;
        }

        /// <summary>
        /// Forgets every user, so that nobody is signed in.
        /// </summary>
        public static void SignOutAll()
        {
            coSignedIn.Clear();
            coCurrentHandle = null;
        }

        /// <summary>
        /// The signed-in users.
        /// </summary>
        internal static IEnumerable<User> SignedIn
        {
            get { return coSignedIn.Values; }
        }

        internal static string CurrentHandle
        {
            get { return coCurrentHandle; }
        }

        public Skype()
        {
            coHandle = coCurrentHandle;
        }

        internal string Handle
        {
            get { return coHandle; }
        }

        /// <summary>
        /// Fails when nobody has signed in.
        /// </summary>
        public void Attach(int protocol, bool wait)
        {
            if (coHandle == null)
                throw new InvalidOperationException("Nobody is signed in to Skype");
        }

        public User get_User(string handle)
        {
            User user;
            return coSignedIn.TryGetValue(handle, out user) ? user : new User(handle, "", "");
        }

        public Application get_Application(string name)
        {
            Application application;
            if (!coApplications.TryGetValue(name, out application))
            {
                application = new Application(this, name);
                coApplications[name] = application;
            }
            return application;
        }

        internal void RaiseApplicationStreams(Application application, ApplicationStreamCollection streams)
        {
            if (ApplicationStreams != null)
                ApplicationStreams(application, streams);
        }

        internal void RaiseApplicationReceiving(Application application, ApplicationStreamCollection streams)
        {
            if (ApplicationReceiving != null)
                ApplicationReceiving(application, streams);
        }
    }
}
