using System;

namespace GenCode128
{
	/// <summary>
	/// The Code128 code values: which code sets can carry a character, its value in a set, and
	/// the start, switch, shift and stop values.
	/// </summary>
	public static class Code128Code
	{
		/// <summary>
		/// The code sets that can carry a character: control characters only A, lower case and
		/// the characters after it only B, the rest (space to underscore) either.
		/// </summary>
		public enum CodeSetAllowed
		{
			CodeA,
			CodeB,
			CodeAorB
		}

		public const int StartCodeA = 103;
		public const int StartCodeB = 104;
		public const int Shift = 98;
		/// <summary>Switches to set B from set A.</summary>
		public const int CodeB = 100;
		/// <summary>Switches to set A from set B.</summary>
		public const int CodeA = 101;
		public const int Stop = 106;

		public static CodeSetAllowed CodesForChar(char c)
		{
			if (c > 127)
				throw new ArgumentException("Code128 sets A and B carry only ASCII: " + c);
			if (c < ' ')
				return CodeSetAllowed.CodeA;
			return c < '`' ? CodeSetAllowed.CodeAorB : CodeSetAllowed.CodeB;
		}

		public static bool CharCompatibleWithCodeset(char c, CodeSet set)
		{
			CodeSetAllowed allowed = CodesForChar(c);
			return allowed == CodeSetAllowed.CodeAorB || (allowed == CodeSetAllowed.CodeA) == (set == CodeSet.CodeA);
		}

		/// <summary>
		/// The value of a character in a set that carries it: ASCII less 32, but control
		/// characters in set A follow the underscore (64 and on).
		/// </summary>
		public static int CodeValueForChar(char c)
		{
			return c >= ' ' ? c - ' ' : c + 64;
		}

		public static int StartCodeForCodeSet(CodeSet set)
		{
			return set == CodeSet.CodeA ? StartCodeA : StartCodeB;
		}

		/// <summary>
		/// The check value: the start value plus each following value times its position, modulo 103.
		/// </summary>
		public static int CheckDigit(System.Collections.Generic.IList<int> codes)
		{
			int sum = codes[0];
			for (int i = 1; i < codes.Count; i++)
				sum += codes[i] * i;
			return sum % 103;
		}
	}
}
