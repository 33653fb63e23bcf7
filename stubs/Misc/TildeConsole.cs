// Stand-in for the Tilde in-game console (its runtime; the ConsoleCommand/ConsoleVariable attributes live in src/Tilde): runs a typed line against the marked static methods and fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Tilde
{
	public static class DebugConsole
	{
		private static Dictionary<string, MethodInfo> s_commands;
		private static Dictionary<string, FieldInfo> s_variables;

		public static IEnumerable<string> Names { get { Scan(); var names = new List<string>(s_commands.Keys); names.AddRange(s_variables.Keys); return names; } }

		// "name arg1 arg2": a command gets the args as string[]; a variable prints its value, or takes the first arg.
		public static string RunCommand(string line)
		{
			Scan();
			string[] parts = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return "";
			string name = parts[0];
			string[] args = new string[parts.Length - 1];
			Array.Copy(parts, 1, args, 0, args.Length);
			string result;
			MethodInfo method;
			FieldInfo field;
			if (s_commands.TryGetValue(name, out method))
			{
				object r;
				// a command that throws is reported in the console, which stays up
				try { r = method.Invoke(null, method.GetParameters().Length == 1 ? new object[] { args } : new object[0]); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return e.InnerException.Message; }
				result = r != null ? r.ToString() : "";
			}
			else if (s_variables.TryGetValue(name, out field))
			{
				if (args.Length > 0)
				{
					try { field.SetValue(null, Convert.ChangeType(args[0], field.FieldType, CultureInfo.InvariantCulture)); }
					catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { result = "Invalid value for " + name + ": " + args[0]; Debug.Log(result); return result; }
				}
				result = name + " = " + Convert.ToString(field.GetValue(null), CultureInfo.InvariantCulture);
			}
			else result = "Unknown command: " + name;
			if (result.Length > 0) Debug.Log(result);
			return result;
		}

		private static void Scan()
		{
			if (s_commands != null) return;
			s_commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
			s_variables = new Dictionary<string, FieldInfo>(StringComparer.OrdinalIgnoreCase);
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			// only the assemblies that can carry the game's attributes (the one defining them, and those that reference it)
			Type command = null, variable = null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				if (command == null) { command = asm.GetType("Tilde.ConsoleCommand", false); variable = asm.GetType("Tilde.ConsoleVariable", false); }
			if (command == null) return;
			string home = command.Assembly.GetName().Name;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm != command.Assembly && Array.TrueForAll(asm.GetReferencedAssemblies(), r => r.Name != home)) continue;
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in types)
				{
					foreach (MethodInfo m in t.GetMethods(flags))
						foreach (object a in m.GetCustomAttributes(command, false))
						{
							string named = command.GetField("commandName").GetValue(a) as string;
							s_commands[named ?? m.Name] = m;
						}
					if (variable != null)
						foreach (FieldInfo f in t.GetFields(flags))
							if (f.IsDefined(variable, false)) s_variables[f.Name] = f;
				}
			}
		}
	}
}
