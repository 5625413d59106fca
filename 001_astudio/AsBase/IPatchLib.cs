using System;

namespace AsBase
{
	// the bank members of a patch library (AsNative.PatchLib)
	public interface IPatchLib
	{
		int BankCount { get; }
		int BankNew(string p0, out int p1);
		string GetBankName(short p0, out int p1);
		int GetBankProgToPatch(short p0, short p1, out int p2);
		int SetBankName(short p0, string p1);
		int SetBankProgToPatch(short p0, short p1, short p2);
	}
}
