// Stand-in for a Skype4COM user: a handle with its names.
namespace SKYPE4COMLib
{
    public interface IUser
    {
        string Handle { get; }
    }

    public class User : IUser
    {
        string coHandle;
        string coFullName;
        string coDisplayName;

        internal User(string handle, string fullName, string displayName)
        {
            coHandle = handle;
            coFullName = fullName;
            coDisplayName = displayName;
        }

        public string Handle
        {
            get { return coHandle; }
        }

        public string FullName
        {
            get { return coFullName; }
        }

        public string DisplayName
        {
            get { return coDisplayName; }
        }
    }
}
