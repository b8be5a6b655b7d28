namespace Lantedor
{
    /// <summary>A handler that takes and returns nothing.</summary>
    public delegate void VoidDelegate();

    /// <summary>A handler of two values that returns nothing (051's transfer state query updates: the result and whether it is the last).</summary>
    public delegate void VoidDelegate<T1, T2>(T1 arg1, T2 arg2);

    public delegate void VoidDelegate<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

    /// <summary>A handler of four values (040's activity trail query completion: cookie, success, rows, error).</summary>
    public delegate void VoidDelegate<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
}
