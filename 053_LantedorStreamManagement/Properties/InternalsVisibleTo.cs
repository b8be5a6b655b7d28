// The tests reach the playback sequence cache, which the part keeps internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
