// The tests reach the role's agent bookkeeping and the timeline poller, which the part keeps internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
