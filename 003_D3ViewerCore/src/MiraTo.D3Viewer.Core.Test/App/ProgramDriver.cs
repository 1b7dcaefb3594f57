using System;
using System.Reflection;
using System.Windows.Forms;
using MiraTo.D3Viewer.Wellatec;

namespace MiraTo.D3Viewer.Core.Test.App
{
    /// <summary>
    /// Starts the program's window as D3ViewerApp.Main builds it, and answers its dialogs.
    /// </summary>
    internal static class ProgramDriver
    {
        /// <summary>The application object, the file given on the command line and the MainForm, as Main sets them.</summary>
        public static MainForm Start(string initFile)
        {
            Type type = typeof(D3ViewerApp);
            // The constructor isn't public, so `true` allows a non-public one.
            D3ViewerApp app = (D3ViewerApp)Activator.CreateInstance(type, true);
            // These private field names are looked up by string. After a rename, GetField returns
            // null and this line throws.
            type.GetField("app_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, app);
            type.GetField("strInitFile_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, initFile);
            MainForm form = new MainForm();
            type.GetField("frm_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(app, form);
            // Show is used instead of Application.Run so the test keeps control. DoEvents lets the
            // window's start-up handlers, such as loading the initial file, run before returning.
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Clicks a menu item of the form, found by the texts of its path ("&amp;" left out).</summary>
        public static void Click(MainForm form, params string[] path)
        {
            Menu menu = form.Menu;
            MenuItem item = null;
            foreach (string text in path)
            {
                item = null;
                foreach (MenuItem mi in menu.MenuItems)
                {
                    // There is no break here, so with duplicate texts the last match is taken.
                    if (mi.Text.Replace("&", "") == text)
                    {
                        item = mi;
                    }
                }
                if (item == null)
                {
                    throw new ArgumentException(text);
                }
                menu = item;
            }
            // If the item opens a modal dialog, this blocks until that dialog closes.
            item.PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// This searches only the top menus and their direct items.
        /// </summary>
        public static MenuItem FindMenu(MainForm form, string menu, string text)
        {
            foreach (MenuItem mi in form.Menu.MenuItems)
            {
                foreach (MenuItem sub in mi.MenuItems)
                {
                    if (mi.Text.Replace("&", "") == menu && sub.Text.Replace("&", "") == text)
                    {
                        return sub;
                    }
                }
            }
            throw new ArgumentException(text);
        }

        /// <summary>
        /// When the next modal dialog opens, calls answer with it (which may fill it in and
        /// press its buttons); a dialog that answer leaves open is closed with result.
        /// </summary>
        public static void AnswerNextDialog(DialogResult result, Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread, including inside a modal dialog's own
            // loop. That is how it reaches a dialog while Click is blocked.
            Timer timer = new Timer();
            timer.Interval = 100;
            // After 10 s it gives up, so an unused timer can't answer a dialog opened much later.
            DateTime end = DateTime.Now.AddSeconds(10);
            timer.Tick += delegate
            {
                if (DateTime.Now > end)
                {
                    timer.Stop();
                    timer.Dispose();
                    return;
                }
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && f.Visible)
                    {
                        // The timer is stopped before answer runs. A tick during answer's own
                        // event pumping therefore can't answer the dialog twice.
                        timer.Stop();
                        timer.Dispose();
                        if (answer != null)
                        {
                            answer(f);
                        }
                        // Setting DialogResult on a modal form closes it. This happens only if
                        // answer left it open.
                        if (f.DialogResult == DialogResult.None)
                        {
                            f.DialogResult = result;
                        }
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>All the text a dialog shows: its controls' texts and, for a message box, its message.</summary>
        public static string TextOf(Control control)
        {
            string text = control.Text;
            // The message of a message box is read from the private string fields of the form's
            // own type. DeclaredOnly skips the fields of Form and its bases.
            foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(string))
                {
                    text += "\n" + field.GetValue(control);
                }
            }
            foreach (Control child in control.Controls)
            {
                text += "\n" + TextOf(child);
            }
            return text;
        }

        /// <summary>Types a file name into a file dialog and presses its open button.</summary>
        public static void ChooseFile(Form dialog, string fileName)
        {
            // The exact type and editable style pick the file name box, not other combo boxes or
            // subclasses.
            Find<ComboBox>(dialog, delegate(ComboBox c) { return c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown; }).Text = fileName;
            Find<Button>(dialog, delegate(Button b) { return b.Text.Replace("&", "") == "Open"; }).PerformClick();
            if (dialog.Visible)
            {
                dialog.DialogResult = DialogResult.OK;
            }
        }

        public static T Find<T>(Control parent, Predicate<T> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // The search is depth-first, with each child tested before its descendants. It
                // returns null when nothing matches.
                T found = (child is T && match((T)child)) ? (T)child : Find<T>(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Runs another program while this one keeps answering X events; gives its output.</summary>
        public static string Run(string program, string arguments)
        {
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
            {
                // Output is read before waiting, so a full pipe can't stall the child while this
                // loop waits.
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                while (!process.WaitForExit(20))
                {
                    Application.DoEvents();
                }
                return output.Result;
            }
        }
    }
}
