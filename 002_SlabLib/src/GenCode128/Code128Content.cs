using System.Collections.Generic;

namespace GenCode128
{
	public class Code128Content
	{
		private int[] codes;

		public int[] Codes
		{
			get
			{
				return this.codes;
			}
		}

		/// <summary>
		/// The codes are computed once here. Codes hands back this same array, so a caller that
		/// changes it changes this object.
		/// </summary>
		public Code128Content(string AsciiData)
		{
			this.codes = this.StringToCodes(AsciiData);
		}

		/// <summary>
		/// The start value, the data values, the check value and the stop value. A character the
		/// current set lacks is shifted when the next one can stay in the current set, else the
		/// set is switched.
		/// </summary>
		private int[] StringToCodes(string asciiData)
		{
			List<int> codes = new List<int>(asciiData.Length + 4);
			Code128Code.CodeSetAllowed first = asciiData.Length > 0 ? Code128Code.CodesForChar(asciiData[0]) : Code128Code.CodeSetAllowed.CodeAorB;
			Code128Code.CodeSetAllowed second = asciiData.Length > 1 ? Code128Code.CodesForChar(asciiData[1]) : Code128Code.CodeSetAllowed.CodeAorB;
			CodeSet current = GetBestStartSet(first, second);
			codes.Add(Code128Code.StartCodeForCodeSet(current));
			for (int i = 0; i < asciiData.Length; i++)
			{
				char c = asciiData[i];
				if (!Code128Code.CharCompatibleWithCodeset(c, current))
				{
					CodeSet other = current == CodeSet.CodeA ? CodeSet.CodeB : CodeSet.CodeA;
					if (i + 1 < asciiData.Length && Code128Code.CharCompatibleWithCodeset(asciiData[i + 1], current))
						codes.Add(Code128Code.Shift);
					else
					{
						codes.Add(other == CodeSet.CodeA ? Code128Code.CodeA : Code128Code.CodeB);
						current = other;
					}
				}
				codes.Add(Code128Code.CodeValueForChar(c));
			}
			codes.Add(Code128Code.CheckDigit(codes));
			codes.Add(Code128Code.Stop);
			return codes.ToArray();
		}

		/// <summary>
		/// The set the first character needs, else the one the second needs, else B.
		/// </summary>
		private CodeSet GetBestStartSet(Code128Code.CodeSetAllowed first, Code128Code.CodeSetAllowed second)
		{
			if (first == Code128Code.CodeSetAllowed.CodeA || (first == Code128Code.CodeSetAllowed.CodeAorB && second == Code128Code.CodeSetAllowed.CodeA))
				return CodeSet.CodeA;
			return CodeSet.CodeB;
		}
	}
}
