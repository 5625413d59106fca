using System;

namespace AsBase
{
	// the bank members of a patch library (AsNative.PatchLib)
	public interface IPatchLib
	{
		int BankCount { get; }
		int BankNew(string strName, out int hr);
		string GetBankName(short iBank, out int hr);
		int GetBankProgToPatch(short iBank, short iProg, out int hr);
		int SetBankName(short iBank, string strName);
		int SetBankProgToPatch(short iBank, short iProg, short iPatch);
	}
}
