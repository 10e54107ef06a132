/*
 * A custom task whose Execute calls SetTaskComplete, then returns true without other work.
 */
using SlabsmithAPI;

namespace CustomTask
{
    public class CustomTask : AbstractCustomTask
    {
        public override bool Execute()
        {
            SetTaskComplete();
            return true;
        }
    }
}
