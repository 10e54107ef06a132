using System;

namespace SlabLib
{
    /// <summary>
    /// A task as the host hands it to a custom-task add-in: which task it is, and whether the
    /// add-in has completed it.
    /// </summary>
    public class TaskInfo
    {
        public TaskInfo(Guid id)
        {
            ID = id;
        }

        public Guid ID { get; }

        public bool IsComplete { get; set; }
    }
}
