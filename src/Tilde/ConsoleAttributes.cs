/*
 * Attributes that mark methods as console commands and fields as console variables, each with
 * optional documentation text; ConsoleCommand also takes an optional name, left null when omitted.
 */
using System;

namespace Tilde
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleCommand : Attribute
    {
        public string commandName;
        public string docstring;

        public ConsoleCommand(string name = null, string docs = null)
        {
            commandName = name;
            docstring = docs;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ConsoleVariable : Attribute
    {
        public string docString;

        public ConsoleVariable(string docs = null)
        {
            docString = docs;
        }
    }
}
