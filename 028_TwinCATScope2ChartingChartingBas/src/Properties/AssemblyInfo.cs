using System.Runtime.CompilerServices;

// The time and date conversions are internal; the tests and the example host call them directly.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("Scope")]
