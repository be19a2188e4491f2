using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DirectXchange.Tests
{
    /// <summary>
    /// Drives modal dialogs from inside their message loop, as a user would: a timer waits until
    /// a condition holds, then acts.
    /// </summary>
    static class Ui
    {
        private static Exception _thrown;
        private static Form _dialog;
        private static List<Timer> _waiting = new List<Timer>();

        static Ui()
        {
            // An exception in an event handler ends the dialogs and fails the test, instead of
            // opening Mono's exception dialog.
            Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
            {
                _thrown = _thrown ?? e.Exception;
                HideAll();
            };
        }

        /// <summary>
        /// Acts once ready holds. A wait that the dialog's end finds still waiting is dropped.
        /// </summary>
        public static void When(Func<bool> ready, Action act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                if (!ready())
                    return;
                timer.Dispose();
                _waiting.Remove(timer);
                act();
            };
            _waiting.Add(timer);
            timer.Start();
        }

        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            When(() => Shown<T>() != null, () => act(Shown<T>()));
        }

        private static T Shown<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
        }

        /// <summary>
        /// Shows the dialog modally and fails when it is still open after 30 seconds, or when an
        /// event handler threw.
        /// </summary>
        public static void ShowDialog(Form dialog)
        {
            _thrown = null;
            _dialog = dialog;
            bool timedOut = false;
            Timer watchdog = new Timer { Interval = 30000 };
            watchdog.Tick += delegate
            {
                timedOut = true;
                HideAll();
            };
            watchdog.Start();
            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                watchdog.Dispose();
                _waiting.ForEach(timer => timer.Dispose());
                _waiting.Clear();
            }
            if (_thrown != null)
                throw new Exception("An event handler threw", _thrown);
            Assert.False(timedOut, dialog.Name + " was still open after 30 seconds");
        }

        // A form that is closing has left OpenForms already, so the dialog itself is hidden too.
        private static void HideAll()
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().Concat(new[] { _dialog }).ToList())
                open.Visible = false;
        }

        public static T Find<T>(Control parent, String name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Closes the next message box that opens and hands its text to seen.
        /// </summary>
        public static void CloseMessageBox(List<String> seen)
        {
            When(() => MessageBox() != null, delegate
            {
                Form box = MessageBox();
                seen.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            });
        }

        // Mono shows a message box as a form of its own type.
        private static Form MessageBox()
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
        }
    }
}
