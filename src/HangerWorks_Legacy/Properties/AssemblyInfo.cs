using System.Runtime.CompilerServices;

// The tests reach the add-in's internal members (commands, ribbon, sign-in checks).
[assembly: InternalsVisibleTo("HangerWorks_Legacy.Tests")]
