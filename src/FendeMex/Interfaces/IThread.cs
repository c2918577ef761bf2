namespace FendeMex.Interfaces
{
    /// <summary>
    /// The public face of a FendeMex thread: its lifecycle hooks and the queue that takes actions.
    /// </summary>
    public interface IThread
    {
        bool TryQueAction(string intendedAction);
        void StartThread();
        void ThreadUpdate();
        void EndThread();
    }
}
