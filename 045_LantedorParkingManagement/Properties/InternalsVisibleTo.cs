// The tests reach the session factory, the configuration manager and the proxy, which the part keeps internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
