using System.Runtime.CompilerServices;

// The example program and the tests play the host, which reaches the catalogue's internal look-ups.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("DriveManager")]
