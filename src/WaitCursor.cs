using System;
using System.Windows.Forms;

namespace Calendar
{
    /// <summary>
    /// Shows the wait cursor while it lives, when asked to; Dispose puts the earlier cursor back.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor MCursorOld;

        public WaitCursor(bool BShow)
        {
            MCursorOld = Cursor.Current;
            if (BShow) Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = MCursorOld;
        }
    }
}
