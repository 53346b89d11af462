using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GALDEVIO.Tests")]
