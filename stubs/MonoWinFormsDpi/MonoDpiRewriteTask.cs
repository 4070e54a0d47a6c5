// Build step (see MonoDpiRewrite.targets): retargets PrineZo's references to the Windows Forms DPI
// members that Mono lacks onto MonoWinFormsDpi.dll.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class MonoDpiRewrite : Task
{
    [Required] public string Assembly { get; set; }
    [Required] public string CecilPath { get; set; }
    [Required] public string[] References { get; set; }

    public override bool Execute()
    {
        string cecil = CecilPath;
        AppDomain.CurrentDomain.AssemblyResolve += (_, e) =>
            new AssemblyName(e.Name).Name == "Mono.Cecil" ? System.Reflection.Assembly.LoadFrom(cecil) : null;
        int changed = Rewrite();
        Log.LogMessage(MessageImportance.Normal, $"MonoDpiRewrite: {changed} references retargeted in {Assembly}");
        return true;
    }

    int Rewrite()
    {
        const string Forms = "System.Windows.Forms";
        string[] types = { Forms + ".DpiChangedEventArgs", Forms + ".DpiChangedEventHandler" };
        string[] members = { "get_DeviceDpi", "LogicalToDeviceUnits", "add_DpiChanged", "remove_DpiChanged", "OnDpiChanged" };
        string symbols = Path.ChangeExtension(Assembly, ".pdb");
        bool hasSymbols = File.Exists(symbols);
        var resolver = new Mono.Cecil.DefaultAssemblyResolver();
        foreach (string folder in References.Select(Path.GetDirectoryName).Distinct())
        {
            resolver.AddSearchDirectory(folder);
        }
        using var module = Mono.Cecil.ModuleDefinition.ReadModule(new MemoryStream(File.ReadAllBytes(Assembly)), new Mono.Cecil.ReaderParameters
        {
            AssemblyResolver = resolver,
            ReadSymbols = hasSymbols,
            SymbolStream = hasSymbols ? new MemoryStream(File.ReadAllBytes(symbols)) : null,
            SymbolReaderProvider = hasSymbols ? new Mono.Cecil.Cil.PortablePdbReaderProvider() : null,
        });
        var compat = module.AssemblyReferences.FirstOrDefault(r => r.Name == "MonoWinFormsDpi");
        if (compat == null)
        {
            compat = new Mono.Cecil.AssemblyNameReference("MonoWinFormsDpi", new Version(1, 0, 0, 0));
            module.AssemblyReferences.Add(compat);
        }
        var monoDpi = new Mono.Cecil.TypeReference(Forms, "MonoDpi", module, compat);
        int changed = 0;
        foreach (var type in module.GetTypeReferences().Where(t => types.Contains(t.FullName)))
        {
            type.Scope = compat;
            changed++;
        }
        foreach (var method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
        {
            foreach (var instruction in method.Body.Instructions)
            {
                if (instruction.Operand is not Mono.Cecil.MethodReference called || !members.Contains(called.Name)
                    || (called.DeclaringType.FullName != Forms + ".Control" && called.DeclaringType.FullName != Forms + ".Form")
                    || called.DeclaringType.Scope.Name != Forms)
                {
                    continue;
                }
                var replacement = new Mono.Cecil.MethodReference(called.Name, called.ReturnType, monoDpi);
                replacement.Parameters.Add(new Mono.Cecil.ParameterDefinition(called.DeclaringType));
                foreach (var parameter in called.Parameters)
                {
                    replacement.Parameters.Add(new Mono.Cecil.ParameterDefinition(parameter.ParameterType));
                }
                instruction.OpCode = Mono.Cecil.Cil.OpCodes.Call;
                instruction.Operand = replacement;
                changed++;
            }
        }
        if (changed == 0)
        {
            return 0;
        }
        module.Write(Assembly, new Mono.Cecil.WriterParameters
        {
            WriteSymbols = hasSymbols,
            SymbolWriterProvider = hasSymbols ? new Mono.Cecil.Cil.PortablePdbWriterProvider() : null,
        });
        return changed;
    }
}
