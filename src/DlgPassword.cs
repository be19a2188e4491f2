/*
 * A modal password prompt with a masked text box: the caller shows it, then reads Cancelled and
 * Password once it has been hidden. OK clears the cancelled flag and Cancel sets it, and each
 * hides the form. Enter and Escape reach those buttons through AcceptButton and CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.FormHeader;
using DirectXchange.Properties;

namespace DirectXchange
{
    public class DlgPassword : Form
    {
        private Boolean _cancelled = false;
        private String _password = String.Empty;

        private IContainer components = null;
        private Button btnCancel;
        private Button btnOK;
        private ImageFormHeader imageFormHeader1;
        private Label label1;
        private TextBox txtPassword;

        public DlgPassword()
        {
            InitializeComponent();
        }

        private void DlgPassword_Load(object sender, EventArgs e)
        {
            // Until OK is clicked the dialog counts as cancelled, so closing it with the close box
            // or Alt+F4 cancels it too.
            _cancelled = true;
            txtPassword.Focus();
        }

        /// <summary>
        /// Clearing the flag here is the only path that leaves Cancelled false after a showing;
        /// Enter reaches this handler too because btnOK is the AcceptButton.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            _cancelled = false;
            this.Visible = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _cancelled = true;
            this.Visible = false;
        }

        /// <summary>
        /// Gets or sets the password that the user typed in.
        /// You should handle the behaviour that you want when password is empty.
        /// </summary>
        public String Password
        {
            get
            {
                // This reads the box on every call, so it returns what is typed now. The setter
                // puts its value into the box.
                _password = txtPassword.Text;
                return _password;
            }
            // Set this before showing to prefill the box; the text stays masked because
            // UseSystemPasswordChar is on.
            set
            {
                _password = value;
                txtPassword.Text = value;
            }
        }

        /// <summary>
        /// Gets or Sets if this dialog was cancelled or not. Default is false.
        /// You should check for this value to determine if this dialog was
        /// cancelled before performing any actions.
        /// </summary>
        public Boolean Cancelled
        {
            get
            {
                return _cancelled;
            }
            // A value set before the dialog is shown is overwritten to true by the Load handler.
            set
            {
                _cancelled = value;
            }
        }

        /// <summary>
        /// Releases the components container when disposing; the base Form disposal handles the
        /// controls added to Controls.
        /// </summary>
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
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.label1 = new Label();
            this.txtPassword = new TextBox();
            this.imageFormHeader1 = new ImageFormHeader();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(170, 143);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(89, 143);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 98);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new Point(74, 95);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(230, 20);
            this.txtPassword.TabIndex = 1;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // imageFormHeader1
            // 
            this.imageFormHeader1.BoundrySize = 15;
            this.imageFormHeader1.Dock = DockStyle.Top;
            this.imageFormHeader1.Icon = null;
            this.imageFormHeader1.Image = Resources.unlock;
            this.imageFormHeader1.Location = new Point(0, 0);
            this.imageFormHeader1.Message = "A password is required to decrypt this archive.";
            this.imageFormHeader1.MessageFontStyle = FontStyle.Regular;
            this.imageFormHeader1.Name = "imageFormHeader1";
            this.imageFormHeader1.Size = new Size(335, 70);
            this.imageFormHeader1.TabIndex = 4;
            this.imageFormHeader1.TextStartPosition = new Point(15, 15);
            this.imageFormHeader1.Title = "Enter Password";
            this.imageFormHeader1.TitleFontStyle = FontStyle.Bold;
            // 
            // DlgPassword
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(335, 178);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.imageFormHeader1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPassword";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "DlgPassword";
            this.Load += new EventHandler(this.DlgPassword_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
