using System.Diagnostics;
using System.Threading;

#nullable enable

namespace System.Windows.Forms
{
    public static class ControlExtensions
    {
        public static object? Invoke(this Control input, Action action)
        {
            try
            {
                // From another thread, waits while the control is tearing down, so the disposed
                // check below sees the final state.
                while (input.Disposing && input.InvokeRequired)
                {
                    Debug.WriteLine("Disposing");
                    Thread.Sleep(10);
                }
                // Once disposal has finished the action is skipped and null is returned; otherwise
                // the result comes from Control.Invoke, which blocks until the action has run on
                // the control's UI thread.
                return !input.IsDisposed ? input.Invoke(action) : null;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        public static IAsyncResult? BeginInvoke(this Control input, Action action)
        {
            try
            {
                while (input.Disposing && input.InvokeRequired)
                {
                    Debug.WriteLine("Disposing");
                    Thread.Sleep(10);
                }
                // Returns null rather than a handle when the control is already disposed, so
                // callers must check before EndInvoke.
                return !input.IsDisposed ? input.BeginInvoke(action) : null;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Enable double buffering on the specified control even if its not normally available
        /// (for example, TreeViews). In case double buffering cannot be enabled (if an invalid control
        /// is specified for example or the framework changes the way double buffering works) do nothing.
        /// This Extension Method uses reflection.
        /// </summary>
        public static void SetDoubleBuffered(this Control c, bool enable = true)
        {
            // Double buffering is skipped over remote desktop.
            if (SystemInformation.TerminalServerSession) return;
            // DoubleBuffered is protected on Control, so it can only be set through reflection.
            var prop = typeof(Control).GetProperty("DoubleBuffered",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            if (prop == null) return;
            prop.SetValue(c, enable, null);
        }
    }
}
