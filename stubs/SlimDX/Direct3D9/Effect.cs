// Stands in for SlimDX: an effect that keeps its HLSL text and the values set on
// its parameters. It compiles nothing; it finds parameters and passes by reading the text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// An effect made from HLSL text. GetParameterBySemantic finds the parameters the text declares
    /// with that semantic; Begin counts the passes of its technique.
    /// </summary>
    public class Effect : ComObject
    {
        private readonly string code;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private Effect(string source)
        {
            code = Regex.Replace(source, @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
        }

        public static Effect FromString(Device device, string sourceData, Macro[] preprocessorDefines, Include includeFile, string skipConstants, ShaderFlags flags, EffectPool pool, out string compilationErrors)
        {
            compilationErrors = "";
            return new Effect(sourceData);
        }

        public static Effect FromFile(Device device, string fileName, Macro[] preprocessorDefines, Include includeFile, string skipConstants, ShaderFlags flags, EffectPool pool, out string compilationErrors)
        {
            return FromString(device, File.ReadAllText(fileName), preprocessorDefines, includeFile, skipConstants, flags, pool, out compilationErrors);
        }

        /// <summary>
        /// The parameter declared as "name : semantic" (case-insensitive), or null. Only top-level
        /// lookups (parameter null) are made.
        /// </summary>
        public EffectHandle GetParameterBySemantic(EffectHandle parameter, string semantic)
        {
            string pattern = @"(\w+)\s*:\s*" + Regex.Escape(semantic) + @"\s*[;=]";
            Match match = Regex.Match(code, pattern, RegexOptions.IgnoreCase);
            return match.Success ? new EffectHandle(match.Groups[1].Value) : null;
        }

        /// <summary>
        /// Starts the technique and returns its number of passes.
        /// </summary>
        public int Begin()
        {
            return Regex.Matches(code, @"\bpass\b").Count;
        }

        public Result BeginPass(int pass)
        {
            return Result.Record(0);
        }

        public Result EndPass()
        {
            return Result.Record(0);
        }

        public Result End()
        {
            return Result.Record(0);
        }

        public Result CommitChanges()
        {
            return Result.Record(0);
        }

        public Result SetValue<T>(EffectHandle parameter, T value) where T : struct
        {
            values[parameter.Name] = value;
            return Result.Record(0);
        }

        /// <summary>
        /// The value last set on the parameter; a parameter never set reads as zero.
        /// </summary>
        public T GetValue<T>(EffectHandle parameter) where T : struct
        {
            object value;
            return values.TryGetValue(parameter.Name, out value) ? (T)value : default(T);
        }
    }

    /// <summary>
    /// Names a parameter of an effect.
    /// </summary>
    public sealed class EffectHandle : IDisposable
    {
        internal EffectHandle(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Shares parameters between effects; the stand-in keeps them per effect.
    /// </summary>
    public class EffectPool : ComObject
    {
    }

    /// <summary>
    /// A preprocessor definition; the project passes none.
    /// </summary>
    public struct Macro
    {
    }

    /// <summary>
    /// Opens #include files; the project passes none.
    /// </summary>
    public interface Include
    {
    }
}
