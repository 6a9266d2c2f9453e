using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using DrasaLio.DataDictionary;

namespace DrasaLio.Web
{
    public static class FieldExtensions
    {
        private static readonly Regex _getParameterCall = new Regex(@"GetParameter\s*\(", RegexOptions.IgnoreCase);

        /// <summary>
        /// The report parameter that a formula asks for with GetParameter(name, caption, type, default);
        /// null for a field whose expression calls no GetParameter
        /// </summary>
        public static Parameter ToReportParameter(this Field field)
        {
            if (field is not CalculatedField formula || string.IsNullOrEmpty(formula.Expression))
            {
                return null;
            }
            Match match = _getParameterCall.Match(formula.Expression);
            if (!match.Success)
            {
                return null;
            }
            List<string> arguments = SplitArguments(formula.Expression, match.Index + match.Length);
            if (arguments.Count == 0 || Unquote(arguments[0]).Length == 0)
            {
                return null;
            }

            var parameter = new Parameter
            {
                ID = Guid.NewGuid(),
                Name = Unquote(arguments[0]),
                Type = arguments.Count > 2 ? ToParameterType(Unquote(arguments[2])) : typeof(string)
            };
            parameter.Caption = arguments.Count > 1 ? Unquote(arguments[1]) : parameter.Name;
            if (arguments.Count > 3)
            {
                parameter.Value = ToParameterValue(Unquote(arguments[3]), parameter.Type);
            }
            return parameter;
        }

        /// <summary>
        /// The arguments of a call whose opening parenthesis ends just before start, split at the commas outside quotes and inner parentheses
        /// </summary>
        private static List<string> SplitArguments(string expression, int start)
        {
            var arguments = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (int i = start; i < expression.Length; i++)
            {
                char c = expression[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    quote = c == '[' ? ']' : c;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')' && depth == 0)
                {
                    arguments.Add(current.ToString().Trim());
                    return arguments;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    arguments.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            return new List<string>();
        }

        private static string Unquote(string argument)
        {
            if (argument.Length >= 2 && (argument[0] == '\'' || argument[0] == '"' || argument[0] == '[') && argument[^1] == (argument[0] == '[' ? ']' : argument[0]))
            {
                return argument.Substring(1, argument.Length - 2);
            }
            return argument;
        }

        private static Type ToParameterType(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "bool":
                    return typeof(bool);
                case "short":
                    return typeof(short);
                case "int":
                    return typeof(int);
                case "long":
                    return typeof(long);
                case "float":
                    return typeof(float);
            }
            return Type.GetType(name, false, true) ?? Type.GetType("System." + name, false, true) ?? typeof(string);
        }

        /// <summary>
        /// The default value in the parameter's type; null when the text does not read as that type
        /// </summary>
        private static object ToParameterValue(string text, Type type)
        {
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, text);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException || ex.InnerException is OverflowException)
            {
                return null;
            }
        }
    }
}
