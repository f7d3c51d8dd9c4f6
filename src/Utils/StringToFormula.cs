/*
 * A recursive-descent parser that computes the value as it reads. Eval calls Sum, Sum joins
 * Products with + and -, Product joins Unary terms with * and /, and Unary handles signs and ^
 * over a Primary (a number, a variable or a bracketed Sum). All levels share one cursor, pos,
 * passed by ref, so each call resumes where the last one stopped. Accept skips whitespace before
 * it tests a character, so spaces may sit between any two tokens.
 */
using System;
using System.Globalization;

namespace Utils
{
	/// <summary>
	/// Evaluates the formulas that title data hold: numbers ('.' decimals), + - * / ^ (power, right
	/// to left), unary minus, parentheses and two variables, deltaTime (seconds of this frame) and
	/// elapsedSuspendTime (seconds the game was away), e.g. "-0.02 * deltaTime". An empty formula
	/// is 0.
	/// </summary>
	public static class StringToFormula
	{
		public static double Eval(string expression)
		{
			// Whitespace-only text counts as empty too, so it also gives 0 and is never parsed.
			if (string.IsNullOrWhiteSpace(expression))
			{
				return 0;
			}
			int pos = 0;
			double value = Sum(expression, ref pos);
			// Trailing spaces are not leftover input, but anything else is: "2 3" stops after 2
			// and throws Unexpected '3' at 2.
			SkipSpaces(expression, ref pos);
			if (pos < expression.Length)
			{
				throw new FormatException(string.Format("Unexpected '{0}' at {1} in formula \"{2}\"", expression[pos], pos, expression));
			}
			return value;
		}

		private static double Sum(string s, ref int pos)
		{
			double value = Product(s, ref pos);
			// Looping rather than recursing keeps + and - left to right: "8 - 3 - 2" gives (8 - 3)
			// - 2 = 3.
			while (true)
			{
				if (Accept(s, ref pos, '+'))
				{
					value += Product(s, ref pos);
				}
				else if (Accept(s, ref pos, '-'))
				{
					value -= Product(s, ref pos);
				}
				else
				{
					return value;
				}
			}
		}

		private static double Product(string s, ref int pos)
		{
			double value = Unary(s, ref pos);
			while (true)
			{
				if (Accept(s, ref pos, '*'))
				{
					value *= Unary(s, ref pos);
				}
				else if (Accept(s, ref pos, '/'))
				{
					value /= Unary(s, ref pos);
				}
				else
				{
					return value;
				}
			}
		}

		private static double Unary(string s, ref int pos)
		{
			// A sign wraps a whole power, so "-2^2" gives -(2^2) = -4, and signs may repeat ("--2"
			// is 2).
			if (Accept(s, ref pos, '-'))
			{
				return -Unary(s, ref pos);
			}
			if (Accept(s, ref pos, '+'))
			{
				return Unary(s, ref pos);
			}
			double value = Primary(s, ref pos);
			// The exponent is another Unary, which makes ^ right to left and lets it carry a sign:
			// "2^3^2" is 2^9 = 512 and "2^-1" is 0.5.
			return Accept(s, ref pos, '^') ? Math.Pow(value, Unary(s, ref pos)) : value;
		}

		private static double Primary(string s, ref int pos)
		{
			if (Accept(s, ref pos, '('))
			{
				double value = Sum(s, ref pos);
				if (!Accept(s, ref pos, ')'))
				{
					throw new FormatException(string.Format("Missing ')' in formula \"{0}\"", s));
				}
				return value;
			}
			int start = pos;
			if (pos < s.Length && char.IsLetter(s[pos]))
			{
				while (pos < s.Length && char.IsLetterOrDigit(s[pos]))
				{
					pos++;
				}
				return Variable(s.Substring(start, pos - start));
			}
			// Only digits and '.' are read, with no sign or exponent; a run such as "1.2.3", or an
			// empty one (a stray ')' or the end of input), fails the parse below.
			while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
			{
				pos++;
			}
			double number;
			if (!double.TryParse(s.Substring(start, pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
			{
				throw new FormatException(string.Format("Expected a number at {0} in formula \"{1}\"", start, s));
			}
			return number;
		}

		private static double Variable(string name)
		{
			// Names match without regard to case, and their values are read from Timers each time
			// a formula is evaluated.
			if (name.Equals("deltaTime", StringComparison.OrdinalIgnoreCase))
			{
				return Timers.DeltaTime;
			}
			if (name.Equals("elapsedSuspendTime", StringComparison.OrdinalIgnoreCase))
			{
				return Timers.ElapsedSuspendTime;
			}
			throw new FormatException(string.Format("Unknown variable '{0}' in a formula", name));
		}

		private static bool Accept(string s, ref int pos, char c)
		{
			SkipSpaces(s, ref pos);
			if (pos < s.Length && s[pos] == c)
			{
				pos++;
				return true;
			}
			return false;
		}

		private static void SkipSpaces(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			{
				pos++;
			}
		}
	}
}
