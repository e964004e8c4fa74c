/*
 * Event data carrying which message box button was clicked; EventType is fixed once the
 * constructor runs.
 */
using System;

namespace Update_700P
{
    public delegate void ButtonClickedHandler(object sender, MsgClickedArgs e);

    public class MsgClickedArgs : EventArgs
    {
        public MsgClickedArgs(MsgResult _type)
        {
            this.EventType = _type;
        }

        public MsgResult EventType { get; }
    }
}
