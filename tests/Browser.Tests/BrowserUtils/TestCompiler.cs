using System;
using System.CodeDom.Compiler;
using System.Linq;
using Microsoft.CSharp;

namespace Browser.Tests.BrowserUtils
{
    /// <summary>
    /// Compiles a small C# source into an assembly at run time (Mono's mcs / .NET's csc), for tests
    /// that need a program or a plug-in file on disk.
    /// </summary>
    internal static class TestCompiler
    {
        public static void Compile(string source, string outputPath, bool exe, params string[] references)
        {
            using (var provider = new CSharpCodeProvider())
            {
                var options = new CompilerParameters(new[] { "System.dll" }.Concat(references).ToArray(), outputPath)
                {
                    GenerateExecutable = exe,
                };
                var result = provider.CompileAssemblyFromSource(options, source);
                if (result.Errors.HasErrors)
                {
                    throw new InvalidOperationException(string.Join(Environment.NewLine, result.Errors.Cast<CompilerError>()));
                }
            }
        }
    }

    /// <summary>
    /// Tests that change the process-wide current directory or log path run alone.
    /// </summary>
    [Xunit.CollectionDefinition("ProcessWideState", DisableParallelization = true)]
    public class ProcessWideStateCollection
    {
    }
}
