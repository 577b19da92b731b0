using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorneVex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorneVex.Tests
{
    /// <summary>
    /// Starts the program's form as Program.Main does, and reaches its parts as the program joins them.
    /// </summary>
    public abstract unsafe class FormTest : IDisposable
    {
        protected readonly frmMain form;

        protected FormTest()
        {
            form = new frmMain();
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        protected T Get<T>(string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        protected object Call(string name, params object[] args)
        {
            return typeof(frmMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Raises a handler of the form the way its control would.
        /// </summary>
        protected void Raise(string handler, EventArgs e = null)
        {
            Call(handler, null, e ?? EventArgs.Empty);
        }

        protected static byte* Menu
        {
            get { return (byte*)Menus.JC6Menus_getProductsMenu(); }
        }

        protected static byte* Groups
        {
            get { return (byte*)Menus.JC6Menus_getProductGroups(); }
        }

        protected static byte* Product(int n)
        {
            return Menu + 352 + n * 694;
        }

        /// <summary>
        /// Answers the next modal dialogs in turn, one result each; returns their messages (Mono's
        /// message box keeps its text in msgbox_text) or titles.
        /// </summary>
        protected List<string> Answer(params DialogResult[] results)
        {
            List<string> shown = new List<string>();
            List<Form> answered = new List<Form>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
                if (dialog != null)
                {
                    answered.Add(dialog);
                    FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    shown.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
                    if (results[shown.Count - 1] == DialogResult.OK && dialog.AcceptButton != null)
                    {
                        // A file dialog only takes its file name through its own button.
                        ((Button)dialog.AcceptButton).PerformClick();
                    }
                    else
                    {
                        dialog.DialogResult = results[shown.Count - 1];
                        dialog.Close();
                    }
                    if (shown.Count == results.Length)
                    {
                        timer.Stop();
                    }
                }
            };
            timer.Start();
            return shown;
        }

        protected void EditNumber(string click, decimal value, string editor = "nudDecimalInput")
        {
            Raise(click);
            Get<NumericUpDown>(editor).Value = value;
            Raise(editor + "_Leave");
        }

        protected void EditTime(string click, int seconds, string editor = "dtpTimeInput")
        {
            Raise(click);
            Get<DateTimePicker>(editor).Value = DateTime.Today.AddSeconds(seconds);
            Raise(editor + "_Leave");
        }

        protected static void SetName(int product, int language, string name)
        {
            byte[] text = Encoding.UTF8.GetBytes(name + "\0");
            Marshal.Copy(text, 0, (IntPtr)(Product(product) + 3 + language * 58), text.Length);
        }

        protected static string Name(int product, int language)
        {
            return new string((sbyte*)(Product(product) + 3 + language * 58), 0, 57, Encoding.UTF8).Split('\0')[0];
        }

        protected static ushort Word(int product, int offset)
        {
            return *(ushort*)(Product(product) + offset);
        }
    }
}
