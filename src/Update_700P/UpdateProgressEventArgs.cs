/*
 * Carries the update's progress to Form1; both values are fixed at construction.
 */
using System;

namespace Update_700P
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(UpdateEvent _type, int _progress)
        {
            this.EventType = _type;
            this.Progress = _progress;
        }

        public UpdateEvent EventType { get; }
        public int Progress { get; }
    }
}
