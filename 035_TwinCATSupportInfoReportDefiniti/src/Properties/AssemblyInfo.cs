using System.Runtime.CompilerServices;

// The example program and the tests play the report's host, which reaches the internal members.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("SupportInfo")]
