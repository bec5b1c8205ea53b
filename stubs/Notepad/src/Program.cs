// Stands in for Windows Notepad (notepad.exe), which rbClient's log menus and Zalrovel's View Logs start with the file
// to show (Process.Start("notepad.exe", file)): a window that shows that text file, titled "<name> - Notepad".
// Mono's Process.Start finds a program named without a folder in the working folder of the program that starts it:
// run.sh starts every program in out/, where this one is built.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Notepad
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // as Notepad, the whole command line is the file name (a path with spaces comes unquoted, in several arguments)
            string file = string.Join(" ", args);
            TextBox text = new TextBox { Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10) };
            Form form = new Form { Text = (file == "" ? "Untitled" : Path.GetFileName(file)) + " - Notepad", ClientSize = new Size(800, 600) };
            form.Controls.Add(text);
            // the text goes in once the window shows: Mono's TextBox fills a shown box several times faster (a session log of 300 KB)
            form.Shown += (s, e) =>
            {
                try
                {
                    if (file != "") text.Text = File.ReadAllText(file);
                }
                catch (Exception ex)
                {
                    text.Text = ex.Message;
                }
                text.Select(0, 0);
            };
            Application.Run(form);
        }
    }
}
