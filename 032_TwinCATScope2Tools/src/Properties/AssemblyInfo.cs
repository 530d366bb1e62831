using System.Runtime.CompilerServices;

// The example program and the tests reach the unit wizard pages, the unit dictionary editors and
// the symbol rename view model, which the assembly keeps internal.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("Scope")]
