// Part of the TableServer stand-in: the $filter expressions that this program's queries produce
// (eq, ge, lt joined by and, parentheses; string and datetime literals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TableServer
{
    public class Filter
    {
        /// <summary>
        /// No numeric or boolean literal is read here, unlike the Table service: a digit fails to
        /// tokenize and throws FormatException, and true or false is looked up as a property,
        /// giving no match.
        /// </summary>
        static readonly Regex Token = new Regex(@"\s*(?:(?<lit>(?:datetime)?'(?:[^']|'')*')|(?<sym>[()])|(?<word>[A-Za-z_][A-Za-z0-9_]*))");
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
            root = And();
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

        Func<Dictionary<string, Property>, object> And()
        {
            var left = Comparison();
            while (Peek() == "and")
            {
                position++;
                var l = left;
                var r = Comparison();
                left = e => l(e) as bool? == true && r(e) as bool? == true;
            }
            return left;
        }

        Func<Dictionary<string, Property>, object> Comparison()
        {
            var left = Primary();
            string op = Peek();
            // Only eq, lt and ge are read here; the Table service also takes ne, gt, le, or and
            // not, and any of these leaves tokens unread, so the constructor throws
            // FormatException.
            if (op == "eq" || op == "lt" || op == "ge")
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
                var inner = And();
                if (Peek() != ")")
                    throw new FormatException("Missing ) in $filter");
                position++;
                return inner;
            }
            if (token.Groups["lit"].Success)
            {
                int quote = text.IndexOf('\'');
                string value = text.Substring(quote + 1, text.Length - quote - 2).Replace("''", "'");
                object literal = quote > 0 ? (object)ParseDate(value) : value;
                return e => literal;
            }
            return e =>
            {
                Property p;
                if (!e.TryGetValue(text, out p) || p.IsNull)
                    return null;
                return p.Type == "Edm.DateTime" ? (object)ParseDate(p.Value) : p.Value;
            };
        }

        static DateTime ParseDate(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        static object Compare(string op, object left, object right)
        {
            if (left == null || right == null || left.GetType() != right.GetType())
                return false;
            int c = left is string ? string.CompareOrdinal((string)left, (string)right) : ((IComparable)left).CompareTo(right);
            return op == "eq" ? c == 0 : op == "lt" ? c < 0 : c >= 0;
        }
    }
}
