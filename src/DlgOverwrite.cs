using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Zip;

namespace DirectXchange
{
    /// <summary>
    /// Asks whether a file on disk is to be replaced by the one in the archive. Read Result after
    /// ShowDialog returns; Escape or closing the window leaves it at resCancel.
    /// </summary>
    public class DlgOverwrite : Form
    {
        public enum DlgOvrResult
        {
            resYes,
            resNo,
            resYesAll,
            resCancel
        }

        private DlgOvrResult _result = DlgOvrResult.resCancel;

        private IContainer components = null;
        private Label lblMessage;
        private Label lblExisting;
        private Label lblArchived;
        private Button btnYes;
        private Button btnYesAll;
        private Button btnNo;
        private Button btnCancel;

        public DlgOverwrite(String existingPath, ZippedFile file)
        {
            InitializeComponent();

            FileInfo existing = new FileInfo(existingPath);
            lblMessage.Text = "The file '" + file.Name + "' already exists. Do you want to replace it?";
            lblExisting.Text = "Existing file: " + existing.Length + " bytes, modified " + existing.LastWriteTime;
            lblArchived.Text = "File in the archive: " + file.Size + " bytes, modified " + file.LastWriteDateTime;
        }

        /// <summary>
        /// Gets the user's answer.
        /// </summary>
        public DlgOvrResult Result
        {
            get
            {
                return _result;
            }
        }

        private void Answer(DlgOvrResult result)
        {
            _result = result;
            this.Visible = false;
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            Answer(DlgOvrResult.resYes);
        }

        private void btnYesAll_Click(object sender, EventArgs e)
        {
            Answer(DlgOvrResult.resYesAll);
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            Answer(DlgOvrResult.resNo);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Escape also ends up here, since this button is the form's CancelButton.
            Answer(DlgOvrResult.resCancel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.lblExisting = new Label();
            this.lblArchived = new Label();
            this.btnYes = new Button();
            this.btnYesAll = new Button();
            this.btnNo = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(330, 30);
            this.lblMessage.TabIndex = 0;
            // 
            // lblExisting
            // 
            this.lblExisting.AutoSize = true;
            this.lblExisting.Location = new Point(12, 50);
            this.lblExisting.Name = "lblExisting";
            this.lblExisting.TabIndex = 1;
            // 
            // lblArchived
            // 
            this.lblArchived.AutoSize = true;
            this.lblArchived.Location = new Point(12, 72);
            this.lblArchived.Name = "lblArchived";
            this.lblArchived.TabIndex = 2;
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnYes.Location = new Point(12, 105);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new Size(75, 23);
            this.btnYes.TabIndex = 3;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new EventHandler(this.btnYes_Click);
            // 
            // btnYesAll
            // 
            this.btnYesAll.DialogResult = DialogResult.Yes;
            this.btnYesAll.Location = new Point(93, 105);
            this.btnYesAll.Name = "btnYesAll";
            this.btnYesAll.Size = new Size(75, 23);
            this.btnYesAll.TabIndex = 4;
            this.btnYesAll.Text = "Yes to All";
            this.btnYesAll.UseVisualStyleBackColor = true;
            this.btnYesAll.Click += new EventHandler(this.btnYesAll_Click);
            // 
            // btnNo
            // 
            this.btnNo.DialogResult = DialogResult.No;
            this.btnNo.Location = new Point(174, 105);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new Size(75, 23);
            this.btnNo.TabIndex = 5;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Click += new EventHandler(this.btnNo_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(255, 105);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // DlgOverwrite
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(342, 140);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblExisting);
            this.Controls.Add(this.lblArchived);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnYesAll);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgOverwrite";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Confirm File Replace";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
