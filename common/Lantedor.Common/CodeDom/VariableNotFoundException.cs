// Written from its callers in 039 (the I/O zone page tells which name of a formula is no input).
using System;

namespace Lantedor.CodeDom
{
    /// <summary>A name in an expression that has no value.</summary>
    public class VariableNotFoundException : Exception
    {
        public VariableNotFoundException(string variable)
            : base("The expression names " + variable + ", which has no value.")
        {
            Variable = variable;
        }

        public string Variable { get; private set; }
    }
}
