// The example plays the add-in's part: it opens each dialog the way the add-in would and prints
// what the dialog gives back.
using System;
using System.IO;
using System.Windows.Forms;
using DirectXchange;
using Interop.Outlook;
using Xceed.Compression;

public static class Program
{
    // The internet header that names the archive a message belongs to, read by DlgExtract.
    public const String ArchiveHeader = "x-DirectXchange-Filename";

    [STAThread]
    public static int Main(String[] args)
    {
        if (args.Length == 0 || (args[0] != "password" && args[0] != "send-options" && args[0] != "extract"))
        {
            Console.Error.WriteLine("usage: Example.exe password | send-options | extract [FILE...]");
            return 2;
        }

        if (args[0] == "password")
        {
            DlgPassword dlg = new DlgPassword();
            dlg.ShowDialog();
            Console.WriteLine("Cancelled: " + dlg.Cancelled);
            Console.WriteLine("Password: " + dlg.Password);
        }
        else if (args[0] == "send-options")
        {
            DlgSendOptions dlg = new DlgSendOptions();
            dlg.PasswordProtect = true;
            dlg.Password = "secret";
            dlg.CompressionLevel = CompressionLevel.Normal;
            dlg.CompressionMethod = CompressionMethod.Stored;
            dlg.ShowDialog();
            Console.WriteLine("Cancelled: " + dlg.Cancelled);
            Console.WriteLine("FullPaths: " + dlg.FullPaths);
            Console.WriteLine("PasswordProtect: " + dlg.PasswordProtect);
            Console.WriteLine("Password: " + dlg.Password);
            Console.WriteLine("CompressionLevel: " + dlg.CompressionLevel);
            Console.WriteLine("CompressionMethod: " + dlg.CompressionMethod);
        }
        else
        {
            String[] files = new String[args.Length - 1];
            Array.Copy(args, 1, files, 0, files.Length);
            DlgExtract dlg = new DlgExtract(FillMailClient(files));
            dlg.ViewerPath = "xdg-open";
            dlg.ShowDialog();
        }
        return 0;
    }

    /// <summary>
    /// Fills the stand-in mail client as the add-in finds it: each file in a message of its own in
    /// one folder, every message carrying the archive header with the first file's name less its
    /// extension, and the first message selected. With no file, one message without the header.
    /// It also makes the temp subfolder that DlgExtract saves the attachments into.
    /// </summary>
    public static _Application FillMailClient(String[] files)
    {
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DirectXchange"));
        MAPIFolder folder = new MAPIFolder();
        _Application app = new _Application(folder);

        if (files.Length == 0)
        {
            app.ActiveExplorer().Selection.Add(folder.Items.Add());
        }
        for (int i = 0; i < files.Length; i++)
        {
            _MailItem message = folder.Items.Add();
            message.Headers[ArchiveHeader] = Path.GetFileNameWithoutExtension(files[0]);
            message.Attachments.Add(files[i]);
            if (i == 0)
                app.ActiveExplorer().Selection.Add(message);
        }
        return app;
    }
}
