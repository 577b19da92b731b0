using System;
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
            get { return (byte*)Module1.JC6Menus_getProductsMenu(); }
        }

        protected static byte* Groups
        {
            get { return (byte*)Module1.JC6Menus_getProductGroups(); }
        }

        protected static byte* Product(int n)
        {
            return Menu + 352 + n * 694;
        }

        /// <summary>
        /// Answers the next modal dialog with result, after prepare has seen it; returns what it showed.
        /// </summary>
        protected Func<string> Answer(DialogResult result, Action<Form> prepare = null)
        {
            string shown = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.Modal);
                if (dialog != null)
                {
                    timer.Stop();
                    shown = string.Join(" ", dialog.Controls.Cast<Control>().Select(c => c.Text)) + " " + dialog.Text;
                    prepare?.Invoke(dialog);
                    dialog.DialogResult = result;
                    dialog.Close();
                }
            };
            timer.Start();
            return () => shown;
        }
    }
}
