using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MiviDex.Tests")]
