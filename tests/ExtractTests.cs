/*
 * Tests for the extract window. Each test builds a real zip with SharpZipLib, encrypted when a
 * password is given, and passes it as an attachment to Program.FillMailClient. It then opens
 * DlgExtract on that mail client and drives it with Ui timers while it is shown. WithArchive waits
 * until the archive is listed, runs the test's actions inside the dialog's message loop, then
 * clicks Close, and the assertions run after the dialog has ended. Each test instance gets its own
 * work folder, made by the constructor and removed with its contents by Dispose. Saved attachments
 * and viewed files go to the system temp folder instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Interop.Outlook;
using Microsoft.Win32;
using Xunit;

namespace DirectXchange.Tests
{
    /// <summary>
    /// The Extract window, handed the stand-in mail client as the example fills it.
    /// </summary>
    public class ExtractTests : IDisposable
    {
        /// <summary>
        /// These are 10 and 9 ASCII bytes long: the sizes the listing test expects in the size
        /// column and the sort test orders by.
        /// </summary>
        private const String Readme = "hello root";
        private const String Numbers = "123456789";
        /// <summary>
        /// Format "N" gives 32 hex digits with no dashes, so each instance gets a fresh folder
        /// name.
        /// </summary>
        private readonly String _work = Path.Combine(Path.GetTempPath(), "extract-tests-" + Guid.NewGuid().ToString("N"));

        public ExtractTests()
        {
            Directory.CreateDirectory(_work);
        }

        public void Dispose()
        {
            // Recursive, so extracted subfolders and helper scripts go too.
            Directory.Delete(_work, true);
        }

        /// <summary>
        /// A zip with a file at its root and one in a subfolder, named uniquely, as the archive's
        /// header value names it.
        /// </summary>
        private String MakeZip(String password)
        {
            // Saved maps an attachment to the temp folder by file name alone, so a unique name
            // keeps a copy left by an earlier test from passing a File.Exists check.
            String path = Path.Combine(_work, "archive" + Guid.NewGuid().ToString("N") + ".zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                // Null writes plain entries; a password encrypts the entries written after it,
                // which makes the window ask for one.
                zip.Password = password;
                // The "sub/" prefix uses the zip's forward slash, giving one entry at the root and
                // one in a subfolder.
                foreach (KeyValuePair<String, String> entry in new Dictionary<String, String> { { "readme.txt", Readme }, { "sub/numbers.txt", Numbers } })
                {
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    Byte[] bytes = Encoding.ASCII.GetBytes(entry.Value);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
            return path;
        }

        private String Write(String name, String contents)
        {
            String path = Path.Combine(_work, name);
            // Creates any parent folders, so names like out/sub/numbers.txt can be written
            // directly.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
            return path;
        }

        private static String Saved(String file)
        {
            // The file name is combined with a DirectXchange folder under the system temp folder,
            // where the window is expected to save attachments.
            return Path.Combine(Path.GetTempPath(), "DirectXchange", Path.GetFileName(file));
        }

        /// <summary>
        /// Shows the window, runs act once the archive is listed, then ends it with Cancel.
        /// </summary>
        private static void WithArchive(DlgExtract dlg, Action<ListView> act)
        {
            ListView list = Ui.Find<ListView>(dlg, "ZipContentsList");
            // The wait is on a filled list, not on visibility, so act runs only after the archive
            // has been read and listed.
            Ui.When(() => list.Items.Count > 0, delegate
            {
                act(list);
                // Clicked in the same tick after act, so the dialog ends once act is done; it is
                // ended through its own Close button.
                ToolBarButton(dlg, "btnClose").PerformClick();
            });
            Ui.ShowDialog(dlg);
        }

        private static ToolStripItem ToolBarButton(DlgExtract dlg, String name)
        {
            // Tool strip items are not controls, so Controls.Find cannot reach them; they are
            // looked up by name in the strip's Items.
            return Ui.Find<ToolStrip>(dlg, "toolStrip1").Items[name];
        }

        private static String[] Names(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        [Fact]
        public void ListsTheArchiveOfTheSelectedMessageFromTheMatchingMessages()
        {
            String zip = MakeZip(null);
            String matching = Write("matching" + Guid.NewGuid().ToString("N") + ".txt", "same archive");
            String unrelated = Write("unrelated" + Guid.NewGuid().ToString("N") + ".txt", "another archive");
            _Application app = Program.FillMailClient(new[] { zip, matching });
            // The mail client's collections start at index 1, so Selection[1] is the first
            // selected message; its parent folder receives a second message.
            MAPIFolder folder = (MAPIFolder)((_MailItem)app.ActiveExplorer().Selection[1]).Parent;
            _MailItem other = folder.Items.Add();
            // This message has a different archive header value, so its attachment must not be
            // saved.
            other.Headers[Program.ArchiveHeader] = "another";
            other.Attachments.Add(unrelated);
            List<String[]> rows = null;

            using (DlgExtract dlg = new DlgExtract(app))
            {
                WithArchive(dlg, list => rows = list.Items.Cast<ListViewItem>()
                    .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToList());
            }

            String sep = Path.DirectorySeparatorChar.ToString();
            // Columns 0, 2 and 6 hold the name, the size in bytes and the folder. The root file's
            // folder is just the separator, and the subfolder's path has separators at both ends.
            Assert.Equal(new[] { "readme.txt", "10", sep }, new[] { rows[0][0], rows[0][2], rows[0][6] });
            Assert.Equal(new[] { "numbers.txt", "9", sep + "sub" + sep }, new[] { rows[1][0], rows[1][2], rows[1][6] });
            Assert.Equal(7, rows[0].Length);
            Assert.True(File.Exists(Saved(zip)));
            Assert.True(File.Exists(Saved(matching)));
            // Only the attachments of messages whose header matches the selected one are expected
            // in the save folder.
            Assert.False(File.Exists(Saved(unrelated)));
        }

        [Fact]
        public void MessageWithoutTheHeaderWarnsAndListsNothing()
        {
            List<String> boxes = new List<String>();
            // No files are handed over, so the selected message is expected to carry no archive,
            // which leads to the warning below.
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new String[0])))
            {
                Ui.CloseMessageBox(boxes);
                // With nothing listed, WithArchive's wait would never fire, so Close is clicked
                // once the warning has been recorded.
                Ui.When(() => boxes.Count > 0, () => ToolBarButton(dlg, "btnClose").PerformClick());
                Ui.ShowDialog(dlg);

                Assert.Equal(new[] { "DirectXchange: Warning: There are no DirectXchange archives in this message." }, boxes);
                Assert.Empty(Ui.Find<ListView>(dlg, "ZipContentsList").Items);
            }
        }

        [Fact]
        public void ZipThatNeverArrivedSaysSoAndClosesTheWindow()
        {
            List<String> boxes = new List<String>();
            // Only a .z01 part is attached, with no .zip, so the archive cannot be opened.
            String attachment = Write("part" + Guid.NewGuid().ToString("N") + ".z01", "first part");
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { attachment })))
            {
                bool closed = false;
                // Set only if the form really closes itself. The watchdog merely hides it, and no
                // Close click is registered.
                dlg.FormClosed += delegate { closed = true; };
                Ui.CloseMessageBox(boxes);
                Ui.ShowDialog(dlg);

                Assert.Single(boxes);
                Assert.StartsWith("DirectXchange: Error: There is a problem opening the archive.", boxes[0]);
                Assert.True(closed);
            }
        }

        [Fact]
        public void ExtractsAllFilesIntoTheirFolders()
        {
            String dest = Path.Combine(_work, "out");
            Directory.CreateDirectory(dest);
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
            {
                // UnzipFiles is called directly, with every listed item, while the window is open.
                WithArchive(dlg, list => dlg.UnzipFiles(dest, list.Items, false));
            }

            Assert.Equal(Readme, File.ReadAllText(Path.Combine(dest, "readme.txt")));
            // The entry's subfolder is expected to be recreated under the destination.
            Assert.Equal(Numbers, File.ReadAllText(Path.Combine(dest, "sub", "numbers.txt")));
        }

        [Fact]
        public void EncryptedArchiveAsksForThePasswordAndAWrongOneEndsInTheErrorBox()
        {
            String good = Path.Combine(_work, "good");
            String bad = Path.Combine(_work, "bad");
            Directory.CreateDirectory(good);
            Directory.CreateDirectory(bad);
            List<String> boxes = new List<String>();
            bool usableAfterPrompt = false;
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip("pw") })))
            {
                WithArchive(dlg, delegate(ListView list)
                {
                    // Registered before UnzipFiles, which shows the password prompt modally and
                    // returns only after it is answered.
                    Ui.WhenShown<DlgPassword>(prompt => Answer(prompt, "pw"));
                    dlg.UnzipFiles(good, list.Items, false);
                    // Checks that the window is enabled again once the prompt is gone.
                    usableAfterPrompt = dlg.Enabled;
                    Ui.WhenShown<DlgPassword>(prompt => Answer(prompt, "wrong"));
                    Ui.CloseMessageBox(boxes);
                    // Against the wrong password, one error box is expected and no file is written
                    // to the second folder.
                    dlg.UnzipFiles(bad, list.Items, false);
                });
            }

            Assert.Equal(Readme, File.ReadAllText(Path.Combine(good, "readme.txt")));
            Assert.Equal(Numbers, File.ReadAllText(Path.Combine(good, "sub", "numbers.txt")));
            Assert.True(usableAfterPrompt);
            Assert.Single(boxes);
            Assert.StartsWith("DirectXchange: Error: DirectXchange has encountered a problem extracting a file.", boxes[0]);
            Assert.False(File.Exists(Path.Combine(bad, "readme.txt")));
        }

        private static void Answer(DlgPassword prompt, String password)
        {
            Ui.Find<TextBox>(prompt, "txtPassword").Text = password;
            Ui.Find<Button>(prompt, "btnOK").PerformClick();
        }

        [Fact]
        public void ReplacePromptAnswersDecideWhichFilesAreReplaced()
        {
            String dest = Path.Combine(_work, "out");
            String readme = Write(Path.Combine("out", "readme.txt"), "old");
            String numbers = Write(Path.Combine("out", "sub", "numbers.txt"), "old");
            Dictionary<String, String[]> results = new Dictionary<String, String[]>();
            bool usableAfterPrompts = false;
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
            {
                WithArchive(dlg, delegate(ListView list)
                {
                    // Each round starts from two "old" files. No then Yes replaces only
                    // numbers.txt. YesAll on the first prompt covers both files. Cancel on the
                    // first prompt stops before anything is replaced.
                    foreach (String[] answers in new[] { new[] { "btnNo", "btnYes" }, new[] { "btnYesAll" }, new[] { "btnCancel" } })
                    {
                        File.WriteAllText(readme, "old");
                        File.WriteAllText(numbers, "old");
                        AnswerReplacePrompts(new Queue<String>(answers));
                        dlg.UnzipFiles(dest, list.Items, false);
                        results[String.Join(",", answers)] = new[] { File.ReadAllText(readme), File.ReadAllText(numbers) };
                    }
                    usableAfterPrompts = dlg.Enabled;
                });
            }

            Assert.Equal(new[] { "old", Numbers }, results["btnNo,btnYes"]);
            Assert.Equal(new[] { Readme, Numbers }, results["btnYesAll"]);
            Assert.Equal(new[] { "old", "old" }, results["btnCancel"]);
            Assert.True(usableAfterPrompts);
        }

        /// <summary>
        /// Clicks the next answer on each replace prompt. A prompt more than the answers is left
        /// open, and the test fails when the dialog times out.
        /// </summary>
        private static void AnswerReplacePrompts(Queue<String> answers)
        {
            Ui.WhenShown<DlgOverwrite>(delegate(DlgOverwrite prompt)
            {
                Button answer = Ui.Find<Button>(prompt, answers.Dequeue());
                // The wait for the next prompt is armed before the click, because the click lets
                // UnzipFiles show the next modal prompt before PerformClick returns.
                if (answers.Count > 0)
                    AnswerReplacePrompts(answers);
                answer.PerformClick();
            });
        }

        [Fact]
        public void ClickOnSizeSortsByValueAndASecondClickReverses()
        {
            List<String[]> orders = new List<String[]>();
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
            {
                WithArchive(dlg, delegate(ListView list)
                {
                    // OnColumnClick is protected, so it is invoked by reflection to raise
                    // ColumnClick as a header click would. Column 2 is the size.
                    MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    for (int i = 0; i < 2; i++)
                    {
                        click.Invoke(list, new object[] { new ColumnClickEventArgs(2) });
                        orders.Add(Names(list));
                    }
                });
            }

            // Ascending by value puts 9 bytes before 10, and the second click on the same column
            // reverses the order.
            Assert.Equal(new[] { "numbers.txt", "readme.txt" }, orders[0]);
            Assert.Equal(new[] { "readme.txt", "numbers.txt" }, orders[1]);
        }

        [Fact]
        public void DroppedTempFilesGetTheirContentsWhenTheDropAsksForThem()
        {
            // The temp file is named like the selected entry, where the drop is expected to fill
            // it in.
            String temp = Path.Combine(Path.GetTempPath(), "readme.txt");
            String duringDrag = null;
            String[] dropped = null;
            using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
            {
                WithArchive(dlg, delegate(ListView list)
                {
                    // As DlgExtract starts a drag: an empty temp file for each selected item.
                    list.Items[0].Selected = true;
                    File.WriteAllText(temp, "");
                    ShellDataObject data = new ShellDataObject();
                    data.BaseDialog = dlg;
                    data.SetData(DataFormats.FileDrop, new[] { temp });
                    // While the shell's drag loop is running, a request for the file list must
                    // leave the file empty.
                    data.SetData("InShellDragLoop", 1);
                    data.GetData(DataFormats.FileDrop);
                    duringDrag = File.ReadAllText(temp);
                    // Once the loop flag is cleared, the request counts as the drop and the
                    // entry's contents are expected to be written into the file.
                    data.SetData("InShellDragLoop", 0);
                    dropped = (String[])data.GetData(DataFormats.FileDrop);
                });
            }

            Assert.Equal("", duringDrag);
            Assert.Equal(new[] { temp }, dropped);
            Assert.Equal(Readme, File.ReadAllText(temp));
        }

        [Fact]
        public void ViewFileHandsTheExtractedFileToTheSystemsHandlerOrToTheViewer()
        {
            String log = Path.Combine(_work, "opened");
            String bin = Path.Combine(_work, "bin");
            Directory.CreateDirectory(bin);
            foreach (String program in new[] { "xdg-open", "viewer" })
                Script(Path.Combine(bin, program), "echo \"" + program + " $1\" >> " + log);
            String path = Environment.GetEnvironmentVariable("PATH");
            // Joined with ':', the Unix path separator, so these scripts are found before any real
            // programs.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            String file = Path.Combine(Path.GetTempPath(), "readme.txt");
            String[] opened = null;
            String fileType = null;
            try
            {
                using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
                {
                    dlg.ViewerPath = "viewer";
                    WithArchive(dlg, delegate(ListView list)
                    {
                        // Read before any registry class exists for .txt, when "TXT File" is
                        // expected.
                        fileType = dlg.GetFileType(".txt");
                        list.Items[0].Selected = true;
                        // The menu's View File goes to the viewer and writes the log's first line.
                        list.ContextMenuStrip.Items["mnuViewFile"].PerformClick();
                        WaitForLines(log, 1);
                        // Then a class with a name, a missing class and a class without a name.
                        Registry.ClassesRoot.CreateSubKey("test.named").SetValue("", "Text");
                        Registry.ClassesRoot.CreateSubKey("test.noname");
                        int count = 1;
                        // A named class is expected to open through xdg-open; a missing class or
                        // one without a name is expected to fall back to the viewer.
                        foreach (String type in new[] { "test.named", "test.missing", "test.noname" })
                        {
                            Registry.ClassesRoot.CreateSubKey(".txt").SetValue("", type);
                            // OnDoubleClick is protected, so it is invoked by reflection to act as
                            // a double click on the selected item.
                            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                            // Each open adds one line, so the wait grows by one each round.
                            opened = WaitForLines(log, ++count);
                        }
                    });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                // Passing false means a key that was never made, like test.missing, does not
                // throw.
                Registry.ClassesRoot.DeleteSubKeyTree(".txt", false);
                Registry.ClassesRoot.DeleteSubKeyTree("test.named", false);
                Registry.ClassesRoot.DeleteSubKeyTree("test.noname", false);
            }

            Assert.Equal("TXT File", fileType);
            Assert.Equal(new[] { "viewer " + file, "xdg-open " + file, "viewer " + file, "viewer " + file }, opened);
            // The viewed file is expected to be extracted into the system temp folder with the
            // entry's contents.
            Assert.Equal(Readme, File.ReadAllText(file));
        }

        [Fact]
        public void HelpOpensTheHelpFileOfInstallDirOrWarns()
        {
            const String key = @"SOFTWARE\Quaroro Software\DirectXchange";
            String log = Path.Combine(_work, "help");
            String viewer = Script(Path.Combine(_work, "helpviewer"), "echo \"$1\" >> " + log);
            List<String> boxes = new List<String>();
            String[] shown = null;
            // Points the help viewer variable at the script that logs its argument.
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            try
            {
                using (DlgExtract dlg = new DlgExtract(Program.FillMailClient(new[] { MakeZip(null) })))
                {
                    WithArchive(dlg, delegate(ListView list)
                    {
                        // Removed first, so the first Help click finds no install folder and
                        // warns, and the box closer records that warning.
                        Registry.CurrentUser.DeleteSubKeyTree(key, false);
                        Ui.CloseMessageBox(boxes);
                        ToolBarButton(dlg, "btnHelp").PerformClick();
                        Registry.CurrentUser.CreateSubKey(key).SetValue("InstallDir", _work);
                        // With InstallDir set, the second click is expected to pass the help file
                        // in that folder to the viewer script.
                        ToolBarButton(dlg, "btnHelp").PerformClick();
                        shown = WaitForLines(log, 1);
                    });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }

            Assert.Equal(new[] { "DirectXchange: Warning: Cannot find the help file. Please contact Quaroro Support" }, boxes);
            Assert.Equal(new[] { Path.Combine(_work, "DirectXchange.chm") }, shown);
        }

        private static String Script(String path, String command)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + command + "\n");
            // The scripts need the execute bit before they can be started by name.
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        /// <summary>
        /// The lines of a file that a started program writes, once it has count of them.
        /// </summary>
        private static String[] WaitForLines(String path, int count)
        {
            // Tries up to 100 times, 100 ms apart (about 10 seconds). If the file never appears it
            // returns no lines, so the assert reports the difference instead of throwing.
            for (int i = 0; i < 100 && (!File.Exists(path) || File.ReadAllLines(path).Length < count); i++)
                Thread.Sleep(100);
            return File.Exists(path) ? File.ReadAllLines(path) : new String[0];
        }
    }
}
