using System.Runtime.CompilerServices;

// The tests follow the module's internal rules (IntrusionValidation, AddUnitExtensions, the staging converter).
[assembly: InternalsVisibleTo("Tests")]
