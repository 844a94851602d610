/*
 * Builds a form with a double-buffered tree view, then from a worker thread adds nodes through
 * Invoke and through BeginInvoke paired with EndInvoke, prints them and closes the form, and
 * finally calls Invoke again after the form is gone.
 */
using System;
using System.Threading;
using System.Windows.Forms;

static class Program
{
    static void Main()
    {
        var form = new Form();
        var tree = new TreeView { Dock = DockStyle.Fill };
        tree.SetDoubleBuffered();
        form.Controls.Add(tree);
        form.Shown += (s, e) => new Thread(() =>
        {
            tree.Invoke(() => tree.Nodes.Add("added through Invoke"));
            // EndInvoke blocks the worker until the posted add has run, so the enumeration below
            // sees both nodes.
            tree.EndInvoke(tree.BeginInvoke(() => tree.Nodes.Add("added through BeginInvoke")));
            tree.Invoke(() =>
            {
                foreach (TreeNode node in tree.Nodes) Console.WriteLine(node.Text);
                form.Close();
            });
        }).Start();
        Application.Run(form);
        // Run returns after the form closes and is disposed; the tests expect Invoke to skip the
        // action and return null there.
        var result = form.Invoke(() => Console.WriteLine("ran on the disposed form"));
        Console.WriteLine("Invoke on the disposed form: " + (result ?? "skipped, returned null"));
    }
}
