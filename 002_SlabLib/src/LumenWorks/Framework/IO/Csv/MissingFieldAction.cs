using System;

namespace LumenWorks.Framework.IO.Csv
{
        /// <summary>
        /// Action to be taken when a field is missing
        /// </summary>
    public enum MissingFieldAction
    {
        /// <summary>
        /// Throws a MissingFieldCsvException  
        /// </summary>
        ParseError,

        /// <summary>
        /// Replace missing field by an empty value
        /// </summary>
        ReplaceByEmpty,

        /// <summary>
        /// Replace missing field by a null value
        /// </summary>
        ReplaceByNull
    }
}
