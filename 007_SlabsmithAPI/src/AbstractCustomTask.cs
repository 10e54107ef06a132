using SlabLib;

namespace SlabsmithAPI
{
    /// <summary>
    /// Base class of custom-task add-ins: the host assigns Task, then calls Execute.
    /// </summary>
    public abstract class AbstractCustomTask : ICustomTask
    {
        public TaskInfo Task { get; set; }

        public abstract bool Execute();

        /// <summary>
        /// Marks the task the host handed in as complete.
        /// </summary>
        protected void SetTaskComplete()
        {
            Task.IsComplete = true;
        }
    }
}
