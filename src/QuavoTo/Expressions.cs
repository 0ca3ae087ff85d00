/*
 * The story's variables: set_expression(...) assigns them, if(...)/else if(...) tests them.
 *
 * set_expression:  name = value [+ value | - value ...]     name += value     name -= value
 * if / else if:    value                  (true: a number other than 0, or a non-empty string)
 *                  value OP value         OP: == != < <= > >=
 *                  terms joined by && and || (&& first; no parentheses)
 * value:           a number (3, -1.5), a string in '...' or "...", or a variable name.
 *                  A missing variable reads as 0 (or "" beside a string).
 * Two numbers compare and add as numbers; otherwise strings compare ordinally and + joins them
 * (- reads a non-number as 0). A bare else arrives as "1" (true); a null or empty condition is false.
 * Examples: set_expression(trust = trust + 2)   if(trust >= 3)   else if(route == 'cafe' && trust > 0)
 * Saved as a JSON object of strings: {"trust":"3"}.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace QuavoTo
{
	public class Expressions
	{
		public IDictionary<string, string> Variables { get; } = new Dictionary<string, string>();

		public void Assign(string expr)
		{
			var t = Tokenize(expr);
			if (t.Count < 3 || !IsName(t[0]))
			{
				return;
			}

			string value;
			if (t[1] == "+=" || t[1] == "-=")
			{
				value = Calc(Value(t[0]), t[1][0], Value(t[2]));
			}
			else if (t[1] == "=")
			{
				value = Value(t[2]);
				for (var i = 3; i + 1 < t.Count; i += 2)
				{
					value = Calc(value, t[i][0], Value(t[i + 1]));
				}
			}
			else
			{
				return;
			}
			Variables[t[0]] = value ?? "0";
		}

		public bool Compare(string expr)
		{
			var t = Tokenize(expr);
			if (t.Count == 0)
			{
				return false;
			}

			// || で区切った中で、&& の項がすべて真のものが一つでもあれば真
			bool any = false, all = true;
			int start = 0;
			for (var i = 0; i <= t.Count; i++)
			{
				if (i < t.Count && t[i] != "&&" && t[i] != "||")
				{
					continue;
				}
				all &= Term(t, start, i);
				if (i == t.Count || t[i] == "||")
				{
					any |= all;
					all = true;
				}
				start = i + 1;
			}
			return any;
		}

		public string ToJson()
		{
			return JsonSerializer.Serialize(Variables);
		}

		public void FromJson(string json)
		{
			Variables.Clear();
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			using (var doc = JsonDocument.Parse(json))
			{
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					Variables[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
			}
		}

		bool Term(List<string> t, int from, int to)
		{
			if (to - from == 1)
			{
				var v = Value(t[from]);
				return Number(v, out var n) ? n != 0 : v.Length > 0;
			}
			if (to - from != 3)
			{
				return false;
			}

			string a = Value(t[from]), b = Value(t[from + 2]);
			int c = Number(a, out var x) && Number(b, out var y) ? x.CompareTo(y) : string.CompareOrdinal(a ?? "", b ?? "");
			switch (t[from + 1])
			{
				case "==": return c == 0;
				case "!=": return c != 0;
				case "<": return c < 0;
				case "<=": return c <= 0;
				case ">": return c > 0;
				case ">=": return c >= 0;
				default: return false;
			}
		}

		static string Calc(string a, char op, string b)
		{
			bool na = Number(a, out var x), nb = Number(b, out var y);
			if (op == '-')
			{
				return ((na ? x : 0) - (nb ? y : 0)).ToString(CultureInfo.InvariantCulture);
			}
			return na && nb ? (x + y).ToString(CultureInfo.InvariantCulture) : (a ?? "") + (b ?? "");
		}

		// 変数が無ければ null (数値としては 0)
		static bool Number(string s, out double n)
		{
			n = 0;
			return s == null || double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n);
		}

		// 文字列リテラルは中身、数値はそのまま、名前は変数の値 (無ければ null)
		string Value(string token)
		{
			if (token[0] == '\'' || token[0] == '"')
			{
				return token.Substring(1);
			}
			if (!IsName(token))
			{
				return token;
			}
			return Variables.TryGetValue(token, out var v) ? v : null;
		}

		static bool IsName(string token)
		{
			return char.IsLetter(token[0]) || token[0] == '_';
		}

		static bool IsOperator(string token)
		{
			return "=!<>+-&|".IndexOf(token[0]) >= 0 && !(token.Length > 1 && char.IsDigit(token[1]));
		}

		// 文字列リテラルは先頭の引用符付きで返す (閉じ引用符が無ければ行末まで)
		static List<string> Tokenize(string expr)
		{
			var tokens = new List<string>();
			var s = expr ?? "";
			var i = 0;
			while (i < s.Length)
			{
				var c = s[i];
				var start = i;
				if (char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}
				if (c == '\'' || c == '"')
				{
					var end = s.IndexOf(c, i + 1);
					if (end < 0)
					{
						end = s.Length;
					}
					tokens.Add(c + s.Substring(i + 1, end - i - 1));
					i = end + 1;
					continue;
				}
				var afterValue = tokens.Count > 0 && !IsOperator(tokens[tokens.Count - 1]);
				if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-' && !afterValue && i + 1 < s.Length && char.IsDigit(s[i + 1]))
				{
					i++;
					while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.'))
					{
						i++;
					}
				}
				else
				{
					i += IsOperator(c.ToString()) && i + 1 < s.Length && "=&|".IndexOf(s[i + 1]) >= 0 ? 2 : 1;
				}
				tokens.Add(s.Substring(start, i - start));
			}
			return tokens;
		}
	}
}
