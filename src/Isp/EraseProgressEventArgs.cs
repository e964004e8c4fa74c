/*
 * Carries erase progress for one flash area to event handlers; both values are fixed at
 * construction.
 */
using System;

namespace Isp
{
    public class EraseProgressEventArgs : EventArgs
    {
        public EraseProgressEventArgs(FlashArea _type, int _progress)
        {
            this.EventType = _type;
            this.Progress = _progress;
        }

        public FlashArea EventType { get; }
        public int Progress { get; }
    }
}
