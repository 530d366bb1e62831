using System.Runtime.CompilerServices;

// The example program and the tests reach the export, the record view models and the log.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("Scope")]
