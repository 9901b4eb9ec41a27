/*
 * Puts the given statement text into a static method. That method starts with resultValue as an
 * empty string and returns it at the end. The method is compiled in memory with the C# CodeDOM
 * provider and then invoked. Every call compiles and loads a new assembly.
 */
using System;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

/// <summary>
/// Compiles and runs the if / else text of a column statement; the text assigns resultValue
/// </summary>
public class runtimeCompailer
{
    public object script(ref string evalString)
    {
        string source = "public static class RuntimeScript" + Environment.NewLine + "{" + Environment.NewLine +
                        "public static object Run()" + Environment.NewLine + "{" + Environment.NewLine +
                        "object resultValue = \"\";" + Environment.NewLine + evalString + Environment.NewLine +
                        "return resultValue;" + Environment.NewLine + "}" + Environment.NewLine + "}";
        using (CSharpCodeProvider provider = new CSharpCodeProvider())
        {
            CompilerParameters parameters = new CompilerParameters();
            parameters.GenerateInMemory = true;
            parameters.GenerateExecutable = false;
            CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
            // Only the first compiler error's text is thrown. An exception raised inside the
            // script reaches the caller wrapped in TargetInvocationException.
            if (results.Errors.HasErrors)
                throw new Exception(results.Errors[0].ErrorText);
            return results.CompiledAssembly.GetType("RuntimeScript").GetMethod("Run").Invoke(null, null);
        }
    }
}
