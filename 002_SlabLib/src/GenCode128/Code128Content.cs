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

		private int[] StringToCodes(string asciiData)
		{
			return default(int[]);
		}

		private CodeSet GetBestStartSet(Code128Code.CodeSetAllowed first, Code128Code.CodeSetAllowed second)
		{
			return default(CodeSet);
		}
	}
}
