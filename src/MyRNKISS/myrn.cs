namespace MyRNKISS
{
	// KISS 乱数発生器の状態 (合同法 x, xorshift y, 桁上げ付き乗算 z, c)
	public struct myrn
	{
		/// <summary>
		/// Value type: a copy carries the whole state and continues the same sequence.
		/// </summary>
		public uint x, y, z, c;
	}
}
