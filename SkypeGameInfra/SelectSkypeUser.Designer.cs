using System.Windows.Forms;

namespace SkypeGameInfra
{
    partial class SelectSkypeUser : Form
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify the contents of this method with 
        ///  the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSkypeUser));
            axSkypeContactList1 = new AxSKYPECONTACTSLib.AxSkypeContactList();
            btnCancel = new Button();
            btnSelect = new Button();
            ((System.ComponentModel.ISupportInitialize)(axSkypeContactList1)).BeginInit();
            SuspendLayout();
            //
            // axSkypeContactList1
            //
            axSkypeContactList1.Enabled = true;
            axSkypeContactList1.Location = new System.Drawing.Point(12, 12);
            axSkypeContactList1.Name = "axSkypeContactList1";
            axSkypeContactList1.OcxState = (System.Windows.Forms.AxHost.State)resources.GetObject("axSkypeContactList1.OcxState");
            axSkypeContactList1.Size = new System.Drawing.Size(280, 229);
            axSkypeContactList1.TabIndex = 0;
            axSkypeContactList1.DoubleClickEvent += axSkypeContactList1_DoubleClickEvent;
            //
            // btnCancel
            //
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(202, 247);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(90, 31);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // btnSelect
            //
            btnSelect.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnSelect.Location = new System.Drawing.Point(106, 247);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new System.Drawing.Size(90, 31);
            btnSelect.TabIndex = 1;
            btnSelect.Text = "Select";
            btnSelect.UseVisualStyleBackColor = true;
            btnSelect.Click += btnSelect_Click;
            //
            // SelectSkypeUser
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(306, 289);
            Controls.Add(btnSelect);
            Controls.Add(btnCancel);
            Controls.Add(axSkypeContactList1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "SelectSkypeUser";
            Text = "Select Skype user";
            ((System.ComponentModel.ISupportInitialize)(axSkypeContactList1)).EndInit();
            ResumeLayout(false);
        }

        private AxSKYPECONTACTSLib.AxSkypeContactList axSkypeContactList1;

        private Button btnCancel;

        private Button btnSelect;

        #endregion
    }
}
