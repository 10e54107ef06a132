using System;

namespace LumenWorks.Framework.IO.Csv
{
        /// <summary>
        /// Action to execute
        /// </summary>
    public enum ParseErrorAction
    {
        /// <summary>
        /// Raise parsing error event
        /// </summary>
        RaiseEvent,

        /// <summary>
        /// Try to recover and advance to next line
        /// </summary>
        AdvanceToNextLine,

        /// <summary>
        /// Throw an exception
        /// </summary>
        ThrowException
    }
}
