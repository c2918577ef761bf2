/*
 * Base for the thread types. Constructing one immediately runs the subclass's StartThread
 * override, before the subclass constructor body runs. TryQueAction checks the queue size before
 * handing a string request to the subclass's QueAction.
 */
using System;
using System.Collections.Generic;
using FendeMex.Interfaces;

namespace FendeMex.CoreProtected
{
    public abstract class JalverixThread: IThread
    {
        protected List<Action> QueuedActions = new List<Action>();

        public JalverixThread()
        {
            this.StartThread();
        }

        public bool TryQueAction(string intendedAction)
        {
            // Requests are refused once more than 10000 actions are queued, that is, at 10001 or
            // more.
            if(QueuedActions.Count > 10000) {
                return false;
            }

            if(this.QueAction(intendedAction)) {
                return true;
            }

            return false;
        }

        public abstract void StartThread();
        public abstract void ThreadUpdate();
        public abstract void EndThread();
        protected abstract bool QueAction(string intendedAction);
    }
}
