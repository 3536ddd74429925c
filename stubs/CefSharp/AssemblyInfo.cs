// A plain stand-in for CefSharp (the Chromium renderer): the version the ceflib package reports.
// DependHelper.CheckChromeEnv compares its major number with the ceflib version the browser expects (84 or 107).
using System.Reflection;

[assembly: AssemblyTitle("CefSharp.Core (stand-in)")]
[assembly: AssemblyProduct("CefSharp (stand-in)")]
[assembly: AssemblyVersion("84.0.0.0")]
[assembly: AssemblyFileVersion("84.0.0.0")]
[assembly: AssemblyInformationalVersion("84.0.0")]
