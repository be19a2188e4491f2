/*
 * A modal options dialog for sending files that collects the compression level, the compression
 * method, whether to store path info, and an optional confirmed password. Callers set the
 * properties before showing it: the setters only store fields, and the Load handler copies those
 * fields into the controls. After the dialog is hidden, the getters read the controls directly and
 * refresh the fields, so they return what the user left on screen. OK checks that both password
 * boxes match when protection is on, and Cancelled tells the caller whether OK was accepted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.FormHeader;
using Xceed.Zip;
using Xceed.Compression;
using DirectXchange.Properties;

namespace DirectXchange
{
    public class DlgSendOptions : Form
    {
        /// <summary>
        /// These backing fields hold values set before the dialog loads; Load pushes them into the
        /// controls, and each getter overwrites its field from the control.
        /// </summary>
        Boolean      _fullpaths        = false;
        Boolean      _passwordprotect  = false;
        String       _password         = String.Empty;
        CompressionLevel _compressionLevel;
        CompressionMethod _compressionMethod;
        Boolean      _cancelled        = false;

        private IContainer components = null;
        private Button btnOK;
        private Button btnCancel;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox txtPasswordConfirm;
        private TextBox txtPassword;
        private Label lblPasswordConfirm;
        private Label lblPassword;
        private CheckBox chkPassword;
        private ComboBox cmbCompressionMethod;
        private ComboBox cmbCompressionLevel;
        private Label label4;
        private Label label3;
        private ImageFormHeader imageFormHeader1;
        private CheckBox chkFullPaths;

        public DlgSendOptions()
        {
            InitializeComponent();
        }

        public Boolean FullPaths
        {
            get
            {
                _fullpaths = chkFullPaths.Checked;
                return _fullpaths;
            }
            set
            {
                _fullpaths = value;
            }
        }

        public Boolean PasswordProtect
        {
            get
            {
                _passwordprotect = chkPassword.Checked;
                return _passwordprotect;
            }
            set
            {
                _passwordprotect = value;
            }
        }

        public String Password
        {
            get
            {
                _password = txtPassword.Text;
                return _password;
            }
            // Load writes this value into both the password and confirm boxes, so a prefilled
            // password starts out matched.
            set
            {
                _password = value;
            }
        }

        public CompressionLevel CompressionLevel
        {
            // SelectedItem is null if this is read before Load has filled the combo box, or if the
            // stored value matched no item, and then the .val access throws a
            // NullReferenceException.
            get
            {
                CBWrapperCompressionLevel selected = (CBWrapperCompressionLevel)cmbCompressionLevel.SelectedItem;
                _compressionLevel = selected.val;
                return _compressionLevel;
            }
            set
            {
                _compressionLevel = value;
            }
        }

        public CompressionMethod CompressionMethod
        {
            get
            {
                CBWrapperCompressionMethod selected = (CBWrapperCompressionMethod)cmbCompressionMethod.SelectedItem;
                _compressionMethod = selected.val;
                return _compressionMethod;
            }
            set
            {
                _compressionMethod = value;
            }
        }

        public Boolean Cancelled
        {
            get
            {
                return _cancelled;
            }
            set
            {
                _cancelled = value;
            }
        }

        private void DlgSendOptions_Load(object sender, EventArgs e)
        {
            // Until OK is clicked the dialog counts as cancelled, so closing it with the close box
            // cancels it too.
            _cancelled = true;

            cmbCompressionLevel.Items.Add(new CBWrapperCompressionLevel("Highest", CompressionLevel.Highest));
            cmbCompressionLevel.Items.Add(new CBWrapperCompressionLevel("Normal", CompressionLevel.Normal));
            cmbCompressionLevel.Items.Add(new CBWrapperCompressionLevel("Lowest", CompressionLevel.Lowest));
            cmbCompressionLevel.Items.Add(new CBWrapperCompressionLevel("None", CompressionLevel.None));
            // The items must be in the list before this call, because setCompressionLevel searches
            // the Items collection for the stored value.
            setCompressionLevel(_compressionLevel);

            cmbCompressionMethod.Items.Add(new CBWrapperCompressionMethod("Deflated", CompressionMethod.Deflated));
            cmbCompressionMethod.Items.Add(new CBWrapperCompressionMethod("Deflated64", CompressionMethod.Deflated64));
            cmbCompressionMethod.Items.Add(new CBWrapperCompressionMethod("Stored", CompressionMethod.Stored));
            setCompressionMethod(_compressionMethod);

            chkPassword.Checked = _passwordprotect;
            chkFullPaths.Checked = _fullpaths;
            txtPassword.Text = _password;
            txtPasswordConfirm.Text = _password;

            // This is called directly because setting Checked to its current value raises no
            // CheckedChanged. With _passwordprotect false the box stays unchecked, and without
            // this call the password fields would remain enabled.
            chkPassword_CheckedChanged(sender, e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK has no DialogResult, so returning here keeps the dialog open for correction.
            // The match is only enforced when protection is checked, and two empty boxes pass.
            if (chkPassword.Checked && txtPassword.Text != txtPasswordConfirm.Text)
            {
                MessageBox.Show(this, "The passwords do not match.", "Send Options", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _cancelled = false;
            this.Visible = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _cancelled = true;
            this.Visible = false;
        }

        /// <summary>
        /// Keeps the password boxes and labels enabled only while protection is checked. The text
        /// they hold is kept either way, so Password can be non-empty when PasswordProtect is
        /// false.
        /// </summary>
        private void chkPassword_CheckedChanged(object sender, EventArgs e)
        {
            txtPassword.Enabled = chkPassword.Checked;
            txtPasswordConfirm.Enabled = chkPassword.Checked;
            lblPassword.Enabled = chkPassword.Checked;
            lblPasswordConfirm.Enabled = chkPassword.Checked;
        }

        /// <summary>
        /// Finds the item whose val equals the given method and selects it by position. For
        /// Deflated64 the loop passes Deflated (count 0) and stops at index 1. With no match the
        /// selection is left unchanged.
        /// </summary>
        void setCompressionMethod(CompressionMethod val)
        {
            Int32 count = 0;

            foreach (var item in cmbCompressionMethod.Items)
            {
                CBWrapperCompressionMethod wrapperItem = (CBWrapperCompressionMethod)item;
                if (wrapperItem.val == val)
                {
                    cmbCompressionMethod.SelectedIndex = count;
                    break;
                }
                count += 1;
            }
        }

        /// <summary>
        /// Runs the same linear search over the level list; for example, Lowest is found at index 2
        /// after Highest and Normal.
        /// </summary>
        void setCompressionLevel(CompressionLevel val)
        {
            Int32 count = 0;

            foreach (var item in cmbCompressionLevel.Items)
            {
                CBWrapperCompressionLevel wrapperItem = (CBWrapperCompressionLevel)item;
                if (wrapperItem.val == val)
                {
                    cmbCompressionLevel.SelectedIndex = count;
                    break;
                }
                count += 1;
            }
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
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.groupBox1 = new GroupBox();
            this.chkFullPaths = new CheckBox();
            this.cmbCompressionMethod = new ComboBox();
            this.cmbCompressionLevel = new ComboBox();
            this.label4 = new Label();
            this.label3 = new Label();
            this.groupBox2 = new GroupBox();
            this.txtPasswordConfirm = new TextBox();
            this.txtPassword = new TextBox();
            this.lblPasswordConfirm = new Label();
            this.lblPassword = new Label();
            this.chkPassword = new CheckBox();
            this.imageFormHeader1 = new ImageFormHeader();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(82, 317);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(163, 317);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkFullPaths);
            this.groupBox1.Controls.Add(this.cmbCompressionMethod);
            this.groupBox1.Controls.Add(this.cmbCompressionLevel);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new Point(13, 81);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(293, 103);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Compression";
            // 
            // chkFullPaths
            // 
            this.chkFullPaths.AutoSize = true;
            this.chkFullPaths.Location = new Point(22, 74);
            this.chkFullPaths.Name = "chkFullPaths";
            this.chkFullPaths.Size = new Size(186, 17);
            this.chkFullPaths.TabIndex = 4;
            this.chkFullPaths.Text = "Save path info when compressing";
            this.chkFullPaths.UseVisualStyleBackColor = true;
            // 
            // cmbCompressionMethod
            // 
            this.cmbCompressionMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCompressionMethod.FormattingEnabled = true;
            this.cmbCompressionMethod.Location = new Point(131, 47);
            this.cmbCompressionMethod.Name = "cmbCompressionMethod";
            this.cmbCompressionMethod.Size = new Size(145, 21);
            this.cmbCompressionMethod.TabIndex = 3;
            // 
            // cmbCompressionLevel
            // 
            this.cmbCompressionLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCompressionLevel.FormattingEnabled = true;
            this.cmbCompressionLevel.Location = new Point(131, 19);
            this.cmbCompressionLevel.Name = "cmbCompressionLevel";
            this.cmbCompressionLevel.Size = new Size(145, 21);
            this.cmbCompressionLevel.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(19, 50);
            this.label4.Name = "label4";
            this.label4.Size = new Size(106, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Compression Method";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(19, 22);
            this.label3.Name = "label3";
            this.label3.Size = new Size(96, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Compression Level";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtPasswordConfirm);
            this.groupBox2.Controls.Add(this.txtPassword);
            this.groupBox2.Controls.Add(this.lblPasswordConfirm);
            this.groupBox2.Controls.Add(this.lblPassword);
            this.groupBox2.Controls.Add(this.chkPassword);
            this.groupBox2.Location = new Point(13, 190);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(293, 112);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Security";
            // 
            // txtPasswordConfirm
            // 
            this.txtPasswordConfirm.AcceptsTab = true;
            this.txtPasswordConfirm.Location = new Point(78, 77);
            this.txtPasswordConfirm.Name = "txtPasswordConfirm";
            this.txtPasswordConfirm.Size = new Size(198, 20);
            this.txtPasswordConfirm.TabIndex = 4;
            this.txtPasswordConfirm.UseSystemPasswordChar = true;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(78, 50);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(198, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblPasswordConfirm
            // 
            this.lblPasswordConfirm.AutoSize = true;
            this.lblPasswordConfirm.Location = new Point(19, 80);
            this.lblPasswordConfirm.Name = "lblPasswordConfirm";
            this.lblPasswordConfirm.Size = new Size(42, 13);
            this.lblPasswordConfirm.TabIndex = 3;
            this.lblPasswordConfirm.Text = "Confirm";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(19, 53);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(53, 13);
            this.lblPassword.TabIndex = 1;
            this.lblPassword.Text = "Password";
            // 
            // chkPassword
            // 
            this.chkPassword.AutoSize = true;
            this.chkPassword.Location = new Point(22, 27);
            this.chkPassword.Name = "chkPassword";
            this.chkPassword.Size = new Size(171, 17);
            this.chkPassword.TabIndex = 0;
            this.chkPassword.Text = "Password Protect Attachments";
            this.chkPassword.UseVisualStyleBackColor = true;
            this.chkPassword.CheckedChanged += new EventHandler(this.chkPassword_CheckedChanged);
            // 
            // imageFormHeader1
            // 
            this.imageFormHeader1.BoundrySize = 15;
            this.imageFormHeader1.Dock = DockStyle.Top;
            this.imageFormHeader1.Icon = null;
            this.imageFormHeader1.Image = Resources.mail_preferences;
            this.imageFormHeader1.Location = new Point(0, 0);
            this.imageFormHeader1.Message = "Configure options for the current file send below.";
            this.imageFormHeader1.MessageFontStyle = FontStyle.Regular;
            this.imageFormHeader1.Name = "imageFormHeader1";
            this.imageFormHeader1.Size = new Size(320, 70);
            this.imageFormHeader1.TabIndex = 2;
            this.imageFormHeader1.TextStartPosition = new Point(15, 15);
            this.imageFormHeader1.Title = "Send Options";
            this.imageFormHeader1.TitleFontStyle = FontStyle.Bold;
            // 
            // DlgSendOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(320, 349);
            this.Controls.Add(this.imageFormHeader1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSendOptions";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Send Options";
            this.Load += new EventHandler(this.DlgSendOptions_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
