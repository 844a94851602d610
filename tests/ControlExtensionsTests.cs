/*
 * Tests for the control extensions. StartForm pumps a form on its own thread so the test thread
 * acts as the worker. The tests check that Invoke and BeginInvoke run their actions on that UI
 * thread and do not block while the form is being disposed. They also check that SetDoubleBuffered
 * toggles the protected property and that a disposed control skips the action and returns null.
 */
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ControlExtensionsTests
{
    // A Form pumped by Application.Run on its own UI thread; the test thread is the worker.
    static Form StartForm()
    {
        Form form = null;
        var shown = new ManualResetEventSlim();
        new Thread(() =>
        {
            form = new Form();
            form.Shown += (s, e) => shown.Set();
            Application.Run(form);
        }) { IsBackground = true }.Start();
        // Waiting for Shown ensures the handle exists and the message loop is running before any
        // Invoke.
        shown.Wait();
        return form;
    }

    [Fact]
    public void InvokeRunsOnTheUiThreadBeforeReturning()
    {
        var form = StartForm();
        var ranOnUiThread = false;
        form.Invoke(() => ranOnUiThread = !form.InvokeRequired);
        Assert.True(ranOnUiThread);
        // Neither waits on the UI thread mid-dispose.
        var returned = new ManualResetEventSlim();
        // The handler runs on the UI thread during teardown, so the nested calls must return
        // without blocking; otherwise the five-second wait fails.
        form.HandleDestroyed += (s, e) => { form.Invoke(() => form.BeginInvoke(() => { })); returned.Set(); };
        form.BeginInvoke(form.Close);
        Assert.True(returned.Wait(5000));
    }

    [Fact]
    public void BeginInvokeReturnsTheHandleForEndInvoke()
    {
        var form = StartForm();
        var ranOnUiThread = false;
        form.EndInvoke(form.BeginInvoke(() => ranOnUiThread = !form.InvokeRequired));
        Assert.True(ranOnUiThread);
        // Closing on the UI thread ends Application.Run so the background thread can exit.
        form.Invoke(form.Close);
    }

    [Fact]
    public void SetDoubleBufferedTurnsTheProtectedPropertyOnAndOff()
    {
        var tree = new TreeView();
        // DoubleBuffered is protected on Control, so it is read through reflection with NonPublic.
        var doubleBuffered = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
        tree.SetDoubleBuffered();
        Assert.True((bool)doubleBuffered.GetValue(tree));
        tree.SetDoubleBuffered(false);
        Assert.False((bool)doubleBuffered.GetValue(tree));
    }

    [Fact]
    public void DisposedControlSkipsTheActionAndReturnsNull()
    {
        var form = new Form();
        form.Dispose();
        var ran = false;
        Assert.Null(form.Invoke(() => ran = true));
        // BeginInvoke also yields null rather than a handle.
        Assert.Null(form.BeginInvoke(() => ran = true));
        Assert.False(ran);
    }
}
