/*
 * Event data that holds one boolean flag for BooleanEventHandler handlers.
 */
using System;

namespace DalleRex.GapFill
{
    public class BooleanEventArgs : EventArgs
    {
        public bool Set;

        public BooleanEventArgs(bool a_Boolean)
        {
            Set = a_Boolean;
        }
    }
}
