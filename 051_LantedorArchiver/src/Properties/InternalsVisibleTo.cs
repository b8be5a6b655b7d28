// The test project reads the agent's internal rules (query criteria, the SQL manager).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
