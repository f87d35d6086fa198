using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("DatabaseBackupRestoreService")]
[assembly: AssemblyProduct("DorriNo")]
[assembly: InternalsVisibleTo("DatabaseBackupRestoreService.Test.Unit")]
[assembly: InternalsVisibleTo("DatabaseBackupRestoreService.Test.Integration")]

[assembly: ComVisible(false)]
[assembly: Guid("4bf9aa98-318d-432f-a84c-cbd7df111e18")]
