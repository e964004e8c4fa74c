/*
 * Message box button choices reported through MsgClickedArgs.EventType when clicked.
 */
namespace Update_700P
{
    public enum MsgResult
    {
        mbOK,
        mbCancel,
        mbYes,
        mbNo
    };
}
