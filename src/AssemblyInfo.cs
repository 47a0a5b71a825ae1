using System.Reflection;

[assembly: AssemblyTitle("Smart Mahjongg")]
[assembly: AssemblyVersion("1.0.0")]
