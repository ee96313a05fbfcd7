// Stand-in for Skype4COM's collection of users, indexed from 1.
using System.Collections.Generic;

namespace SKYPE4COMLib
{
    public interface IUserCollection
    {
        int Count { get; }
        User this[int index] { get; }
    }

    /// <summary>
    /// Hosts cannot make or fill this collection, unlike Skype4COM's UserCollection, which has Add
    /// and Remove.
    /// </summary>
    public class UserCollection : IUserCollection
    {
        List<User> coUsers;

        internal UserCollection(IEnumerable<User> users)
        {
            coUsers = new List<User>(users);
        }

        public int Count
        {
            get { return coUsers.Count; }
        }

        public User this[int index]
        {
            get { return coUsers[index - 1]; }
        }
    }
}
