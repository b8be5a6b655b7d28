using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>Values grouped into one key, equal when all their values are.</summary>
    public class Group<T1, T2>
    {
    }
}
