using System;
using System.Diagnostics;

namespace System.Diagnostics.Contracts
{
    /// <summary>
    /// Conditional on CONTRACTS_FULL, so the attribute is only kept on methods when that symbol is
    /// defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    [Conditional("CONTRACTS_FULL")]
    public sealed class ContractArgumentValidatorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    [Conditional("CONTRACTS_FULL")]
    public sealed class ContractAbbreviatorAttribute : Attribute
    {
    }
}
