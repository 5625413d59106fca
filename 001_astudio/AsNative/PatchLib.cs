/*
 * Holds a synth's banks and patches in lists indexed from 0, each bank mapping its 128 programs to
 * patch indices, and passes their byte blocks in and out through native handles. Each indexed
 * getter and setter checks its index and returns E_INVALIDARG when it is out of range. Every
 * change sets Modified to 1, and Load and Save clear it only when they succeed. Save writes the
 * header and then every field in a fixed order, and Load reads them back in that same order, so
 * the two must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace AsNative
{
	// A synth's patch library: banks (name, data, program -> patch map) and patches (name,
	// description, family, data), with the synth's global state, kept in a file.
	// The file starts with the header that the Synthesizers page reads (Ports.cs): the 12-byte tag
	// "MIDILIB 1.04", 2 bytes, the synth's name in 15, 6 bytes, the 40-byte accessory id.
	// Handles given to the Set...Data members are read with the size their block has.
	public class PatchLib : AsBase.IPatchLib
	{
		const int E_FAIL = unchecked((int)0x80004005), E_INVALIDARG = unchecked((int)0x80070057);
		const string TAG = "MIDILIB 1.04";

		/// <summary>
		/// rgPatch maps program numbers 0..127 to patch indices, with -1 meaning none; BankNew
		/// fills every entry with -1.
		/// </summary>
		class Bank { public string strName; public byte[] rgb; public short[] rgPatch = new short[128]; }
		class Patch { public string strName, strDesc = ""; public int family; public byte[] rgb; }

		List<Bank> m_rgBank = new List<Bank>();
		List<Patch> m_rgPatch = new List<Patch>();
		byte[] m_rgbGlobal = new byte[0];
		/// <summary>
		/// Sizes of new bank and patch blocks: set by the second constructor or read by Load, and 0
		/// otherwise.
		/// </summary>
		int m_cbBank, m_cbPatch;
		string m_strId;		// the accessory id: the synth class's ProgID that the library is for

		public PatchLib(string strId) { m_strId = strId; }
		/// <summary>
		/// BankActive starts at -1 here; the id constructor leaves it at 0 until Load reads it.
		/// </summary>
		public PatchLib(int cbBank, int cbPatch) { m_cbBank = cbBank; m_cbPatch = cbPatch; BankActive = -1; }

		public int BankActive { get; set; }
		public int BankCount { get { return m_rgBank.Count; } }
		public int Modified { get; set; }
		public int MsecLatency { get; set; }
		public int PatchCount { get { return m_rgPatch.Count; } }
		public short Transpose { get; set; }

		bool FBank(int i) { return i >= 0 && i < m_rgBank.Count; }
		bool FPatch(int i) { return i >= 0 && i < m_rgPatch.Count; }

		/// <summary>
		/// A null block is handed out as an empty one with cb 0; hr is 0 here, and callers
		/// overwrite it when the index is bad.
		/// </summary>
		static IntPtr Handle(byte[] rgb, out int cb, out int hr)
		{
			cb = rgb == null ? 0 : rgb.Length;
			hr = 0;
			return AsBase.InteropUtil.HandleOfRgb(rgb ?? new byte[0]);
		}

		static byte[] Bytes(int h, int cb)
		{
			return AsBase.InteropUtil.RgbOfHandle(new IntPtr(h), cb);
		}

		/// <summary>
		/// The new bank holds m_cbBank zero bytes and maps no program; its index is the old count,
		/// so the first bank is 0.
		/// </summary>
		public short BankNew(string strName, out int hr)
		{
			Bank bank = new Bank { strName = strName, rgb = new byte[m_cbBank] };
			for (int i = 0; i < 128; i++)
				bank.rgPatch[i] = -1;
			m_rgBank.Add(bank);
			Modified = 1;
			hr = 0;
			return (short)(m_rgBank.Count - 1);
		}

		public int PatchNew(string strName, int iFamily, out int hr)
		{
			m_rgPatch.Add(new Patch { strName = strName, family = iFamily, rgb = new byte[m_cbPatch] });
			Modified = 1;
			hr = 0;
			return m_rgPatch.Count - 1;
		}

		int AsBase.IPatchLib.BankNew(string strName, out int hr) { return BankNew(strName, out hr); }
		int AsBase.IPatchLib.SetBankProgToPatch(short iBank, short iProg, short iPatch) { return SetBankProgToPatch(iBank, iProg, iPatch); }

		int AsBase.IPatchLib.SetBankName(short iBank, string strName)
		{
			if (!FBank(iBank)) return E_INVALIDARG;
			m_rgBank[iBank].strName = strName ?? "";
			Modified = 1;
			return 0;
		}

		public System.IntPtr GetBankData(short iBank, out int cb, out int hr)
		{
			// On a bad index a handle is still made, of an empty block with cb 0, and it comes
			// back together with E_INVALIDARG.
			IntPtr h = Handle(FBank(iBank) ? m_rgBank[iBank].rgb : null, out cb, out hr);
			if (!FBank(iBank)) hr = E_INVALIDARG;
			return h;
		}

		public string GetBankName(short iBank, out int hr)
		{
			hr = FBank(iBank) ? 0 : E_INVALIDARG;
			return FBank(iBank) ? m_rgBank[iBank].strName : "";
		}

		// the patch of program iProg in bank iBank, -1 when none
		public int GetBankProgToPatch(short iBank, short iProg, out int hr)
		{
			// hr is decided first so the array is indexed only for a known bank and a program in
			// 0..127; for example, iProg 128 gives E_INVALIDARG and -1.
			hr = FBank(iBank) && iProg >= 0 && iProg < 128 ? 0 : E_INVALIDARG;
			return hr == 0 ? m_rgBank[iBank].rgPatch[iProg] : -1;
		}

		public System.IntPtr GetPatchData(short iPatch, out int cb, out int hr)
		{
			IntPtr h = Handle(FPatch(iPatch) ? m_rgPatch[iPatch].rgb : null, out cb, out hr);
			if (!FPatch(iPatch)) hr = E_INVALIDARG;
			return h;
		}

		public string GetPatchDescription(short iPatch, out int hr)
		{
			hr = FPatch(iPatch) ? 0 : E_INVALIDARG;
			return FPatch(iPatch) ? m_rgPatch[iPatch].strDesc : "";
		}

		public int GetPatchFamily(short iPatch, out int hr)
		{
			hr = FPatch(iPatch) ? 0 : E_INVALIDARG;
			return FPatch(iPatch) ? m_rgPatch[iPatch].family : -1;
		}

		public string GetPatchName(short iPatch, out int hr)
		{
			hr = FPatch(iPatch) ? 0 : E_INVALIDARG;
			return FPatch(iPatch) ? m_rgPatch[iPatch].strName : "";
		}

		public System.IntPtr GetSynthGlobalState(out int cb, out int hr)
		{
			return Handle(m_rgbGlobal, out cb, out hr);
		}

		public int SetBankData(short iBank, int hgBank)
		{
			if (!FBank(iBank)) return E_INVALIDARG;
			m_rgBank[iBank].rgb = Bytes(hgBank, -1);
			Modified = 1;
			return 0;
		}

		public int SetBankProgToPatch(int iBank, int iProg, short iPatch)
		{
			if (!FBank(iBank) || iProg < 0 || iProg >= 128) return E_INVALIDARG;
			m_rgBank[iBank].rgPatch[iProg] = iPatch;
			Modified = 1;
			return 0;
		}

		public int SetPatchData(short iPatch, int hgPatch)
		{
			if (!FPatch(iPatch)) return E_INVALIDARG;
			m_rgPatch[iPatch].rgb = Bytes(hgPatch, -1);
			Modified = 1;
			return 0;
		}

		public int SetPatchDescription(short iPatch, string strDesc)
		{
			if (!FPatch(iPatch)) return E_INVALIDARG;
			m_rgPatch[iPatch].strDesc = strDesc ?? "";
			Modified = 1;
			return 0;
		}

		public int SetPatchFamily(short iPatch, short iFamily)
		{
			if (!FPatch(iPatch)) return E_INVALIDARG;
			m_rgPatch[iPatch].family = iFamily;
			Modified = 1;
			return 0;
		}

		public int SetPatchName(short iPatch, string strName)
		{
			if (!FPatch(iPatch)) return E_INVALIDARG;
			m_rgPatch[iPatch].strName = strName ?? "";
			Modified = 1;
			return 0;
		}

		public int SetSynthGlobalState(int hGlob)
		{
			m_rgbGlobal = Bytes(hGlob, -1);
			Modified = 1;
			return 0;
		}

		/*---- file ----*/
		// strSynthName: the synth's name, kept in the file
		public int Load(string strPath, string strSynthName)
		{
			try
			{
				// Fields are read in exactly the order Save writes them, so a change on one side
				// breaks files written or read by the other.
				using (BinaryReader r = new BinaryReader(File.OpenRead(strPath)))
				{
					if (AsBase.StrUtl.StrOfRgb(r.ReadBytes(12)) != TAG)
						return -2147217388;	// CS_E_INVALID_FORMAT
					// Skips the rest of the header, 2 + 15 + 6 + 40 = 63 bytes; the stored name
					// and id are not read back into the object.
					r.ReadBytes(2 + 15 + 6 + 40);
					m_cbBank = r.ReadInt32(); m_cbPatch = r.ReadInt32();
					MsecLatency = r.ReadInt32(); Transpose = r.ReadInt16(); BankActive = r.ReadInt32();
					m_rgbGlobal = r.ReadBytes(r.ReadInt32());
					m_rgBank.Clear();
					// The lists are cleared before reading, so a load replaces the current banks
					// and patches rather than adding to them.
					for (int c = r.ReadInt32(); c > 0; c--)
					{
						Bank bank = new Bank { strName = r.ReadString(), rgb = r.ReadBytes(r.ReadInt32()) };
						for (int i = 0; i < 128; i++)
							bank.rgPatch[i] = r.ReadInt16();
						m_rgBank.Add(bank);
					}
					m_rgPatch.Clear();
					for (int c = r.ReadInt32(); c > 0; c--)
						m_rgPatch.Add(new Patch { strName = r.ReadString(), strDesc = r.ReadString(), family = r.ReadInt32(), rgb = r.ReadBytes(r.ReadInt32()) });
				}
			}
			catch (EndOfStreamException)
			{
				// A file shorter than its counts and lengths promise ends the read early, and it
				// is reported with the same format code as a wrong tag.
				return -2147217388;
			}
			catch (IOException ex)
			{
				// Other I/O failures, such as a missing file, return the exception's own HRESULT.
				return ex.HResult;
			}
			// Reached only after a full read; a failed load returns before this point, so Modified
			// is left as it was.
			Modified = 0;
			return 0;
		}

		public int Save(string strPath, string strSynthName)
		{
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(strPath)))
				{
					// The zero Int16 fills the 2-byte gap that Load skips after the tag.
					w.Write(AsBase.StrUtl.RgbOfStr(TAG)); w.Write((short)0);
					// PadRight and then Substring give exactly 15 characters: "Bass" gains 11
					// spaces, a 20-character name loses its last 5, and null becomes 15 spaces.
					w.Write(AsBase.StrUtl.RgbOfStr((strSynthName ?? "").PadRight(15).Substring(0, 15))); w.Write(new byte[6]);
					w.Write(AsBase.StrUtl.RgbOfStr((m_strId ?? "").PadRight(40).Substring(0, 40)));
					w.Write(m_cbBank); w.Write(m_cbPatch);
					// Transpose is a short, so it takes 2 bytes, which matches Load's ReadInt16.
					w.Write(MsecLatency); w.Write(Transpose); w.Write(BankActive);
					w.Write(m_rgbGlobal.Length); w.Write(m_rgbGlobal);
					w.Write(m_rgBank.Count);
					foreach (Bank bank in m_rgBank)
					{
						// BinaryWriter.Write(string) throws on null, so a null name is written as
						// empty; the string carries its own length prefix, which ReadString
						// expects.
						w.Write(bank.strName ?? ""); w.Write(bank.rgb.Length); w.Write(bank.rgb);
						foreach (short iPatch in bank.rgPatch)
							w.Write(iPatch);
					}
					w.Write(m_rgPatch.Count);
					foreach (Patch patch in m_rgPatch)
					{
						// strDesc needs no null check: it starts as "", its setter turns null into
						// "", and Load fills it with ReadString.
						w.Write(patch.strName ?? ""); w.Write(patch.strDesc); w.Write(patch.family);
						w.Write(patch.rgb.Length); w.Write(patch.rgb);
					}
				}
			}
			catch (IOException ex)
			{
				return ex.HResult;
			}
			catch (UnauthorizedAccessException)
			{
				// An access-denied failure, such as writing over a read-only file, is returned as
				// the standard access-denied HRESULT.
				return unchecked((int)0x80070005);
			}
			Modified = 0;
			return 0;
		}
	}
}
