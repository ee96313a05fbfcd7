/*
 * Dialog for picking a Skype contact from a contact-list control. After ShowDialog returns,
 * SelectedUser holds the picked handle, or an empty string.
 */
using System;
using System.Windows.Forms;

namespace SkypeGameInfra
{
    public partial class SelectSkypeUser : Form
    {
        /// <summary>
        /// Stays empty when the dialog is cancelled.
        /// </summary>
        private string selectedUser = "";

        public SelectSkypeUser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double-click picks the clicked contact and hides the form, which ends ShowDialog with OK.
        /// </summary>
        private void axSkypeContactList1_DoubleClickEvent(object sender, AxSKYPECONTACTSLib._DSkypeContactListEvents_DoubleClickEvent e)
        {
            selectedUser = ((SKYPE4COMLib.IUser) e.user).Handle;
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        public string SelectedUser
        {
            get { return selectedUser; }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Takes the handle of the item at index 1 of the control's selection. An empty
            // selection gives an empty string, while the button's OK result from the designer
            // still ends the dialog with OK.
            selectedUser = ((SKYPE4COMLib.IUserCollection) axSkypeContactList1.Selection).Count > 0 ? ((SKYPE4COMLib.IUser) ((SKYPE4COMLib.IUserCollection) axSkypeContactList1.Selection)[1]).Handle : "";
            this.Hide();
        }
    }
}
