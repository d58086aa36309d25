// Stand-in for the Opencoding console (Opencoding.CommandHandlerSystem): registers the static [CommandHandler]
// methods of a type, runs a typed command line with its arguments converted, lists commands with their presets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Name;
        public string Description;
    }

    // The preset method is static, takes nothing and returns string[] or IEnumerable<string>.
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public Type Type;
        public string MethodName;

        public AutocompleteAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public IEnumerable<string> GetPresets()
        {
            return (IEnumerable<string>)Type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
    }

    public static class CommandHandlers
    {
        class Command
        {
            public string Name;
            public string Description;
            public MethodInfo Method;
        }

        static readonly List<Command> commands = new List<Command>();

        public static void RegisterCommandHandlers(Type type)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                CommandHandlerAttribute a = m.GetCustomAttribute<CommandHandlerAttribute>();
                if (a == null)
                    continue;
                string name = a.Name ?? m.Name;
                commands.RemoveAll(c => c.Name == name);
                commands.Add(new Command { Name = name, Description = a.Description, Method = m });
            }
        }

        public static void UnregisterCommandHandlers(Type type)
        {
            commands.RemoveAll(c => c.Method.DeclaringType == type);
        }

        // Stand-in only: runs "name arg…"; returns "Done: <line>" or "Error: …".
        public static string Execute(string line)
        {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Command cmd = parts.Length == 0 ? null : commands.Find(c => c.Name == parts[0]);
            if (cmd == null)
                return "Error: unknown command '" + line.Trim() + "'";
            ParameterInfo[] ps = cmd.Method.GetParameters();
            if (parts.Length - 1 != ps.Length)
                return "Error: " + cmd.Name + " takes " + ps.Length + " argument(s)";
            object[] args = new object[ps.Length];
            try {
                for (int i = 0; i < ps.Length; i++)
                    args[i] = ConvertArgument(parts[i + 1], ps[i].ParameterType);
                cmd.Method.Invoke(null, args);
            } catch (TargetInvocationException e) {
                return "Error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
            } catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) {
                return "Error: " + e.Message;
            }
            return "Done: " + string.Join(" ", parts);
        }

        // Stand-in only: one line per command: "name | description | preset, preset…".
        public static string[] List()
        {
            return commands.Select(c => c.Name + " | " + c.Description + " | " + string.Join(", ",
                c.Method.GetParameters().Select(p => p.GetCustomAttribute<AutocompleteAttribute>())
                    .Where(a => a != null).SelectMany(a => a.GetPresets()))).ToArray();
        }

        static object ConvertArgument(string text, Type type)
        {
            if (type == typeof(bool)) {
                if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
                    return false;
                throw new FormatException("'" + text + "' is not true|false|1|0");
            }
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace Opencoding.CommandHandlers
{
    // The game imports this namespace without using anything from it.
    internal class Placeholder
    {
    }
}
