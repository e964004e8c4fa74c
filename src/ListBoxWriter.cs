/*
 * Sends text written through a TextWriter into a ListBox, one item per line. Characters collect in
 * a buffer, and each newline adds the buffered line, newline included, as a new item. When the
 * writer is called off the UI thread, the item is added through Invoke.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;

internal class ListBoxWriter : TextWriter
{
    private ListBox _list;
    StringBuilder _content = new StringBuilder();

    public override Encoding Encoding
    {
        get
        {
            return Encoding.UTF8;
        }
    }

    public ListBoxWriter(ListBox list)
    {
        _list = list;
    }

    public override void Write(char value)
    {
        base.Write(value);
        _content.Append(value);

        if (value == '\n')
        {
            if (_list.InvokeRequired)
            {
                // If the list is already disposed, the pending line is dropped and the exception
                // is swallowed.
                try
                {
                    _list.Invoke(new MethodInvoker(delegate {
                        _list.Items.Add(_content.ToString());
                    }));
                    _list.Invoke(new MethodInvoker(delegate {
                       _list.SelectedIndex = _list.Items.Count - 1;
                    }));
                    _list.Invoke(new MethodInvoker(delegate {
                       _list.SelectedIndex = -1;
                    }));
                }
                catch(System.ObjectDisposedException)
                { }
            }
            else
            {
                _list.Items.Add(_content.ToString());
                // Selecting the last item brings it into view, and clearing the selection
                // afterwards leaves nothing highlighted.
                _list.SelectedIndex = _list.Items.Count - 1;
                _list.SelectedIndex = -1;
            }
            // A fresh buffer starts the next line, so text with no trailing newline stays buffered
            // until one arrives.
            _content = new StringBuilder();
        }
    }
}
