/*
 * Tests for the password and send-options dialogs, all built the same way. Each test first
 * registers a Ui.When action that waits until the dialog is visible, then calls Ui.ShowDialog.
 * ShowDialog blocks until the action's click or Close ends the dialog, so the action must be
 * registered before the call. Values staged on the dialog before it is shown are expected to
 * appear in its controls. The assertions run after ShowDialog returns and read the dialog's
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xceed.Compression;
using Xunit;

namespace DirectXchange.Tests
{
    public class PasswordTests
    {
        [Fact]
        public void TypedPasswordAndOkGivesIt()
        {
            using (DlgPassword dlg = new DlgPassword())
            {
                // The timer fires inside the dialog's own message loop, so it can type and click
                // as a user would while ShowDialog is still blocked.
                Ui.When(() => dlg.Visible, delegate
                {
                    Ui.Find<TextBox>(dlg, "txtPassword").Text = "s3cret";
                    Ui.Find<Button>(dlg, "btnOK").PerformClick();
                });
                Ui.ShowDialog(dlg);

                // OK must leave Cancelled false and return the typed text through Password.
                Assert.False(dlg.Cancelled);
                Assert.Equal("s3cret", dlg.Password);
            }
        }

        [Fact]
        public void CancelOrTheCloseBoxSetsCancelled()
        {
            // Both ways of dismissing are covered, each with a new dialog, so one round's state
            // cannot leak into the next.
            foreach (bool closeBox in new[] { false, true })
                using (DlgPassword dlg = new DlgPassword())
                {
                    Ui.When(() => dlg.Visible, delegate
                    {
                        // Close goes through the form's closing path, as the title-bar close box
                        // does, with no button involved.
                        if (closeBox)
                            dlg.Close();
                        else
                            Ui.Find<Button>(dlg, "btnCancel").PerformClick();
                    });
                    Ui.ShowDialog(dlg);

                    Assert.True(dlg.Cancelled);
                }
        }

        [Fact]
        public void PasswordSetBeforeShowingIsInTheBox()
        {
            using (DlgPassword dlg = new DlgPassword())
            {
                // The text is read while the dialog is still open, so it shows what the box held
                // before OK was clicked; it is checked after ShowDialog returns.
                String shown = null;
                dlg.Password = "staged";
                Ui.When(() => dlg.Visible, delegate
                {
                    shown = Ui.Find<TextBox>(dlg, "txtPassword").Text;
                    Ui.Find<Button>(dlg, "btnOK").PerformClick();
                });
                Ui.ShowDialog(dlg);

                Assert.Equal("staged", shown);
                Assert.Equal("staged", dlg.Password);
            }
        }
    }

    public class SendOptionsTests
    {
        [Fact]
        public void StagedValuesShowAndOkReturnsTheControls()
        {
            using (DlgSendOptions dlg = new DlgSendOptions())
            {
                String shown = null;
                dlg.FullPaths = true;
                dlg.PasswordProtect = true;
                dlg.Password = "pw";
                dlg.CompressionLevel = CompressionLevel.Lowest;
                dlg.CompressionMethod = CompressionMethod.Deflated64;
                Ui.When(() => dlg.Visible, delegate
                {
                    // The six control values are joined into one string so that one assert checks
                    // them all in order: both check states, both password boxes and both combo
                    // texts.
                    shown = String.Join(",", Ui.Find<CheckBox>(dlg, "chkFullPaths").Checked, Ui.Find<CheckBox>(dlg, "chkPassword").Checked,
                                        Ui.Find<TextBox>(dlg, "txtPassword").Text, Ui.Find<TextBox>(dlg, "txtPasswordConfirm").Text,
                                        Ui.Find<ComboBox>(dlg, "cmbCompressionLevel").Text, Ui.Find<ComboBox>(dlg, "cmbCompressionMethod").Text);
                    // Index 0 is expected to be Highest, which the assert below checks. OK must
                    // read the combo back instead of returning the staged Lowest.
                    Ui.Find<ComboBox>(dlg, "cmbCompressionLevel").SelectedIndex = 0;
                    Ui.Find<Button>(dlg, "btnOK").PerformClick();
                });
                Ui.ShowDialog(dlg);

                // The confirmation box also shows "pw", so both password boxes are expected to be
                // filled from Password.
                Assert.Equal("True,True,pw,pw,Lowest,Deflated64", shown);
                Assert.False(dlg.Cancelled);
                Assert.True(dlg.FullPaths);
                Assert.True(dlg.PasswordProtect);
                Assert.Equal("pw", dlg.Password);
                Assert.Equal(CompressionLevel.Highest, dlg.CompressionLevel);
                Assert.Equal(CompressionMethod.Deflated64, dlg.CompressionMethod);
            }
        }

        [Fact]
        public void DifferentConfirmationWarnsAndKeepsTheDialogOpen()
        {
            using (DlgSendOptions dlg = new DlgSendOptions())
            {
                List<String> boxes = new List<String>();
                bool openAfterWarning = false;
                dlg.PasswordProtect = true;
                dlg.Password = "pw";
                Ui.When(() => dlg.Visible, delegate
                {
                    Ui.Find<TextBox>(dlg, "txtPasswordConfirm").Text = "other";
                    // Registered before OK is clicked, because the warning box is modal and
                    // PerformClick does not return until the timer has closed it.
                    Ui.CloseMessageBox(boxes);
                    Ui.Find<Button>(dlg, "btnOK").PerformClick();
                    // Read as soon as the click returns, to show that the mismatch kept the dialog
                    // open; Cancel then ends it.
                    openAfterWarning = dlg.Visible;
                    Ui.Find<Button>(dlg, "btnCancel").PerformClick();
                });
                Ui.ShowDialog(dlg);

                Assert.Equal(new[] { "Send Options: The passwords do not match." }, boxes);
                Assert.True(openAfterWarning);
                Assert.True(dlg.Cancelled);
            }
        }

        [Fact]
        public void TheCloseBoxSetsCancelled()
        {
            using (DlgSendOptions dlg = new DlgSendOptions())
            {
                Ui.When(() => dlg.Visible, () => dlg.Close());
                Ui.ShowDialog(dlg);

                Assert.True(dlg.Cancelled);
            }
        }

        [Fact]
        public void ProtectionOffDisablesThePasswordFieldsAndSkipsTheComparison()
        {
            using (DlgSendOptions dlg = new DlgSendOptions())
            {
                // PasswordProtect is never set here, so both password boxes are expected to be
                // disabled.
                bool fieldsEnabled = true;
                Ui.When(() => dlg.Visible, delegate
                {
                    fieldsEnabled = Ui.Find<TextBox>(dlg, "txtPassword").Enabled || Ui.Find<TextBox>(dlg, "txtPasswordConfirm").Enabled;
                    // The confirmation differs from the empty password, yet OK must close the
                    // dialog. No message box closer is registered, so a warning would stay open
                    // and the test would time out.
                    Ui.Find<TextBox>(dlg, "txtPasswordConfirm").Text = "other";
                    Ui.Find<Button>(dlg, "btnOK").PerformClick();
                });
                Ui.ShowDialog(dlg);

                Assert.False(fieldsEnabled);
                Assert.False(dlg.Cancelled);
                Assert.False(dlg.PasswordProtect);
            }
        }
    }
}
