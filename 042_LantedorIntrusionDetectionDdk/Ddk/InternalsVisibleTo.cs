using System.Runtime.CompilerServices;

// The Intrusion Detection role that loads the panel plug-ins (not in the checkout) reads the kit's internal
// events and members: examples/IntrusionPanelDdk plays that role here, and the tests take the same path.
[assembly: InternalsVisibleTo("IntrusionPanelDdk")]
[assembly: InternalsVisibleTo("Tests")]
