/*
 * Declares a task type holding a settable TaskInfo, run through a bool-returning Execute.
 */
using SlabLib;

namespace SlabsmithAPI
{
    public interface ICustomTask
    {
        bool Execute();
        TaskInfo Task { get; set; }
    }
}
