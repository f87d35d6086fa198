using System.Runtime.CompilerServices;

// The tests reach the internal backend classes (firmware, licence, backup log, front-end file server).
[assembly: InternalsVisibleTo("Standalone.Tests")]
