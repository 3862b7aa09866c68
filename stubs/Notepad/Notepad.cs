/*
 * Stand-in for Windows' Notepad (started through notepad.exe in this folder): shows a text file,
 * read-only, in a window titled with its name. A Windows path's backslashes are this machine's
 * slashes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

static class Notepad
{
    [STAThread]
    static void Main(string[] args)
    {
        string file = string.Join(" ", args).Trim().Trim('"').Replace('\\', '/');
        TextBox text = new TextBox();
        text.Multiline = true;
        text.ReadOnly = true;
        text.ScrollBars = ScrollBars.Both;
        text.WordWrap = false;
        text.Dock = DockStyle.Fill;
        text.Font = new Font(FontFamily.GenericMonospace, 9);
        text.Text = File.Exists(file) ? File.ReadAllText(file).Replace("\r\n", "\n").Replace("\n", "\r\n") : "";

        Form window = new Form();
        window.Text = Path.GetFileName(file) + " - Notepad";
        window.ClientSize = new Size(640, 480);
        window.Controls.Add(text);
        window.Shown += delegate { text.Select(0, 0); };
        Application.Run(window);
    }
}
