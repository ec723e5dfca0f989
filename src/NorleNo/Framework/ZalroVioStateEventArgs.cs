/*
 * Event arguments that carry one ZalroVioState value, fixed when they are created.
 */
using System;

namespace NorleNo.Framework
{
    public class ZalroVioStateEventArgs : EventArgs
    {
        public readonly ZalroVioState State;

        public ZalroVioStateEventArgs ( ZalroVioState s )
        {
            State = s;
        }
    }
}
