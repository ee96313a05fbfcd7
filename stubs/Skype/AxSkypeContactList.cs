// Stand-in for the Skype contact list ActiveX control: a list of the other signed-in users.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SKYPE4COMLib;

namespace AxSKYPECONTACTSLib
{
    public delegate void _DSkypeContactListEvents_DoubleClickEventHandler(object sender, _DSkypeContactListEvents_DoubleClickEvent e);

    public class _DSkypeContactListEvents_DoubleClickEvent
    {
        public object user;

        public _DSkypeContactListEvents_DoubleClickEvent(object user)
        {
            this.user = user;
        }
    }

    public class AxSkypeContactList : ListBox, ISupportInitialize
    {
        public event _DSkypeContactListEvents_DoubleClickEventHandler DoubleClickEvent;

        public AxSkypeContactList()
        {
            DisplayMember = "Handle";
        }

        public AxHost.State OcxState { get; set; }

        /// <summary>
        /// The users selected in the list.
        /// </summary>
        public IUserCollection Selection
        {
            get { return new UserCollection(SelectedItems.Cast<User>()); }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Lists the signed-in users other than the one Skype speaks for.
        /// </summary>
        public void EndInit()
        {
            Items.Clear();
            foreach (User user in Skype.SignedIn)
            {
                if (user.Handle != Skype.CurrentHandle)
                    Items.Add(user);
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (SelectedItem != null && DoubleClickEvent != null)
                DoubleClickEvent(this, new _DSkypeContactListEvents_DoubleClickEvent(SelectedItem));
        }
    }
}
