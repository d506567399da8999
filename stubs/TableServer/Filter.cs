// Part of the TableServer stand-in: the $filter expressions that DataServiceContext writes
// (eq ne lt le gt ge, and or not, parentheses; string, datetime, guid, number and boolean literals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TableServer
{
    public class Filter
    {
        static readonly Regex Token = new Regex(@"\s*(?:(?<lit>(?:datetime|guid)?'(?:[^']|'')*')|(?<sym>[(),])|(?<num>-?\d+(?:\.\d+)?(?:[eE][-+]?\d+)?[LlMmDdFf]?)|(?<word>[A-Za-z_][A-Za-z0-9_]*))");
        readonly List<Match> tokens = new List<Match>();
        readonly Func<Dictionary<string, Property>, object> root;
        int position;

        public Filter(string text)
        {
            int at = 0;
            while (at < text.Length && text.Substring(at).Trim().Length > 0)
            {
                Match m = Token.Match(text, at);
                if (!m.Success || m.Index != at)
                    throw new FormatException("Bad $filter near: " + text.Substring(at));
                tokens.Add(m);
                at += m.Length;
            }
            root = Or();
            if (position != tokens.Count)
                throw new FormatException("Bad $filter: " + text);
        }

        public bool Matches(Dictionary<string, Property> entity)
        {
            return root(entity) as bool? == true;
        }

        string Peek()
        {
            return position < tokens.Count ? tokens[position].Value.Trim() : null;
        }

        Func<Dictionary<string, Property>, object> Or()
        {
            var left = And();
            while (Peek() == "or")
            {
                position++;
                var l = left;
                var r = And();
                left = e => l(e) as bool? == true || r(e) as bool? == true;
            }
            return left;
        }

        Func<Dictionary<string, Property>, object> And()
        {
            var left = Not();
            while (Peek() == "and")
            {
                position++;
                var l = left;
                var r = Not();
                left = e => l(e) as bool? == true && r(e) as bool? == true;
            }
            return left;
        }

        Func<Dictionary<string, Property>, object> Not()
        {
            if (Peek() == "not")
            {
                position++;
                var inner = Not();
                return e => !(inner(e) as bool? == true);
            }
            var left = Primary();
            string op = Peek();
            if (op == "eq" || op == "ne" || op == "lt" || op == "le" || op == "gt" || op == "ge")
            {
                position++;
                var right = Primary();
                return e => Compare(op, left(e), right(e));
            }
            return left;
        }

        Func<Dictionary<string, Property>, object> Primary()
        {
            if (position >= tokens.Count)
                throw new FormatException("Unexpected end of $filter");
            Match token = tokens[position++];
            string text = token.Value.Trim();
            if (text == "(")
            {
                var inner = Or();
                if (Peek() != ")")
                    throw new FormatException("Missing ) in $filter");
                position++;
                return inner;
            }
            if (token.Groups["lit"].Success)
            {
                int quote = text.IndexOf('\'');
                object value = Convert(text.Substring(0, quote), text.Substring(quote + 1, text.Length - quote - 2).Replace("''", "'"));
                return e => value;
            }
            if (token.Groups["num"].Success)
            {
                double number = double.Parse(text.TrimEnd('L', 'l', 'M', 'm', 'D', 'd', 'F', 'f'), CultureInfo.InvariantCulture);
                return e => number;
            }
            if (text == "true" || text == "false")
            {
                bool flag = text == "true";
                return e => flag;
            }
            if (text == "null")
                return e => null;
            return e =>
            {
                Property p;
                return TryGet(e, text, out p) ? ConvertEdm(p) : null;
            };
        }

        static bool TryGet(Dictionary<string, Property> e, string name, out Property p)
        {
            return e.TryGetValue(name, out p) && !p.IsNull;
        }

        static object Convert(string prefix, string value)
        {
            if (prefix == "datetime")
                return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return value;
        }

        static object ConvertEdm(Property p)
        {
            switch (p.Type)
            {
                case "Edm.DateTime":
                    return DateTime.Parse(p.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                case "Edm.Int32":
                case "Edm.Int64":
                case "Edm.Double":
                case "Edm.Decimal":
                case "Edm.Single":
                    return double.Parse(p.Value, CultureInfo.InvariantCulture);
                case "Edm.Boolean":
                    return p.Value == "true";
                default:
                    return p.Value;
            }
        }

        static object Compare(string op, object left, object right)
        {
            if (left == null || right == null)
                return op == "eq" ? left == right : op == "ne" ? left != right : false;
            if (left.GetType() != right.GetType())
                return false;
            int c = left is string ? string.CompareOrdinal((string)left, (string)right) : ((IComparable)left).CompareTo(right);
            switch (op)
            {
                case "eq": return c == 0;
                case "ne": return c != 0;
                case "lt": return c < 0;
                case "le": return c <= 0;
                case "gt": return c > 0;
                default: return c >= 0;
            }
        }
    }
}
