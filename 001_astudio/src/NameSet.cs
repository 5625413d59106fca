using System;

namespace astudio
{
	/// <summary>
	/// A named node holding child nodes and a string table. Slots 0-7 hold properties addressed
	/// directly by SetProp/GetProp. User strings start at slot 8, so user index i lives in slot i +
	/// 8.
	/// </summary>
	public class NameSet
	{
		//-- public methods --

		public String Name
		{
			set
			{
				m_strNameOfSet = value;
			}
			get
			{
				return m_strNameOfSet;
			}
		}

		// NameSet::SetBaseProp
		// pre:  <nset> points to a valid NameSet object
		//
		// post: base property table pointer is set
		//
		public void
		SetBaseProp(NameSet nset)
		{
			m_nsetBase = nset;
		}

		// NameSet::GetBaseProp
		// pre:
		//
		// post: returns the base remap table pointer
		//
		public NameSet
		GetBaseProp()
		{
			return m_nsetBase;
		}

		// NameSet::CountObjs
		//
		//  returns the number of object slots
		//
		public System.Int32
		CountObjs()
		{
			System.Int32 cObj;

			cObj = m_cObj;
			return cObj;
		}

		// NameSet::AddObj
		// pre:  <obj> is a valid NameSet object
		//
		// post: <obj> is copied to the end of m_rgObj[]; the array
		//       grows by one slot; returns the index of <obj>
		//
		public int
		AddObj(NameSet obj)
		{
			System.Int32 cObj;

			// The post-increment yields the old count, which is the new object's index. Each call
			// copies the array to grow it by one slot.
			cObj = m_cObj++;
			System.Array.Resize<NameSet>(ref m_rgObj, m_cObj);
			m_rgObj[cObj] = obj;
			return cObj;
		}

		// NameSet::AddObjAt
		// pre: i >= 0
		//      obj != null
		//
		// post: if i >= cObj, then elements from cObj to i - 1 are inited to null
		//       and m_cObj will be == i + 1 at reval
		//
		//       adds <obj> to the array
		//
		//       returns true if all went well, else false
		//
		public System.Boolean
		AddObjAt(int i, NameSet obj)
		{
			// Slots between the old count and i are left null, and a negative i throws. Always
			// returns true.
			if (i >= m_cObj)
			{
				m_cObj = i + 1;
				System.Array.Resize<NameSet>(ref m_rgObj, m_cObj);
			}
			m_rgObj[i] = obj;
			return true;
		}

		// NameSet::GetObjAt
		// pre: i >= 0
		//
		// post: returns null iff i >= cObj || m_rgObj[i] == null, else returns m_rgObj[i]
		//
		public NameSet
		GetObjAt(System.Int32 i)
		{
			// Only the upper bound is checked, so a negative i throws.
			if (i < m_cObj)
			{
				return m_rgObj[i];
			}
			return null;
		}

		// NameSet::GetNextObj
		//
		//  valid args:
		//	-1 <= i < cObj - 1
		//
		//  loads i and returns the next object:
		//	i	ret
		//	-1	m_rgObj[0] or null if cObj == 0
		//	0	m_rgObj[1] or null if cObj == 1
		//	cObj - 1	null, i = -1
		//
		public NameSet
		GetNextObj(ref System.Int32 i)
		{
			// Null slots are skipped. Start with i = -1 and stop when i comes back as -1.
			i++;
			while (i < m_cObj)
			{
				if (m_rgObj[i] != null)
				{
					return m_rgObj[i];
				}
				i++;
			}
			i = -1;
			return null;
		}

		// NameSet::GetObjOfName
		// pre:  <strNameSearch> is a valid string ref
		//
		// post: returns the node with the name <strNameSearch> if found,
		//       else returns null
		//
		public NameSet
		GetObjOfName(String strNameSearch)
		{
			System.Int32 i;

			for (i = 0; i <= m_cObj - 1; i++)
			{
				// Names are compared with ordinal, case-sensitive ==. With no objects m_rgObj may
				// be null, but the loop body never runs.
				if (m_rgObj[i] != null && m_rgObj[i].m_strNameOfSet == strNameSearch)
				{
					return m_rgObj[i];
				}
			}
			return null;
		}

		// NameSet::StrUpperBound
		//
		// returns max index of m_rgStr
		//
		public System.Int32
		StrUpperBound()
		{
			return m_crgStr - 1;
		}

		// NameSet::MaxUserProp
		// pre:
		// post: if no user ports, return -1; else return index of max user port
		//
		public System.Int32
		MaxUserProp()
		{
			System.Int32 i;

			// The largest user index is m_crgStr - 1 - 8. For example, 12 slots give user index 3,
			// and fewer than 9 slots give -1.
			i = m_crgStr - 9;
			if (i < 0)
			{
				i = -1;
			}
			return i;
		}

		// NameSet::AddStrAt
		// pre: i >= 0
		//      rval points to a valid string.
		//
		// post: if i >= cP, then elements from cP to i - 1 are inited to null
		//       and m_crgStr will be == i + 1 at reval
		//
		//       adds <pval> to the array
		//
		//       returns true if all went well, else false
		//
		public System.Boolean
		AddStrAt(System.Int32 i, System.String rval)
		{
			return AddStrAtInternal(i + 8, rval);
		}

		// NameSet::GetStrAt
		// pre: i >= 0
		// post: returns "" iff i >= cP || m_rgStr[i] == null, else returns the string
		//
		public System.String
		GetStrAt(System.Int32 i)
		{
			return GetStrAtInternal(i + 8);
		}

		// NameSet::GetNextStr
		//  valid args:
		//	-1 <= i < m_crgStr - 1
		//
		//  loads i and returns the next non-empty string:
		//	i	ret
		//	-1	m_rgStr[0] or "" if m_crgStr == 0
		//	0	m_rgStr[1] or "" if m_crgStr == 1
		//	m_crgStr - 1	"", i = -1
		//
		public System.String
		GetNextStr(ref System.Int32 i)
		{
			System.String rszStr;		//rszStr
			System.Int32 u_crgStr;

			i += 1;							// ++
			while (i < (u_crgStr = m_crgStr))
			{
				// i is a user index but runs up to m_crgStr, so slot i + 8 is checked against the
				// table size. Null and empty strings are both skipped.
				if (i + 8 < u_crgStr && m_rgStr[i + 8] != null)
				{
					rszStr = m_rgStr[i + 8];
				}
				else
				{
					rszStr = "";
				}
				if (!System.String.IsNullOrEmpty(rszStr))
				{
					return rszStr;
				}
				i += 1;							// ++
			}
			i = -1;
			return "";
		}

		// NameSet::SetProp
		// pre: iProp is one of the PORT_* constants
		//      strVal is a valid string.
		//
		// post: sets the name-value pair indexed by iProp to strVal
		//       if strVal == null, then clears pair
		//
		public void
		SetProp(System.Int32 iProp, System.String strVal)
		{
			// No offset here: a property index of 8 or more writes the same slot as user string
			// iProp - 8. Passing null clears the slot, which then reads back as "".
			AddStrAtInternal(iProp, strVal);
		}

		// NameSet::GetProp
		// pre: iProp is a valid index
		//
		// post: returns the value field of the name-value pair indexed by iProp
		//
		public System.String
		GetProp(int iProp)
		{
			return GetStrAtInternal(iProp);
		}

		//  This is an added convenience routine for VB translation
		//  since VB cannot handle overloaded routines which this roughly replaces
		public System.Int32
		GetPropLong(System.Int32 iProp)
		{
			System.Int32 iRetVal = 0;

			// iRetVal stays 0 unless Conv.ToInt32 assigns it.
			AsBase.Conv.ToInt32(GetStrAtInternal(iProp), ref iRetVal);
			return iRetVal;
		}

		//-- local functions --

		// NameSet::AddStrAtInternal
		// pre: i >= 0
		//      rval points to a valid string.
		//
		// post: if i >= cP, then elements from cP to i - 1 are inited to null
		//       and m_crgStr will be == i + 1 at reval
		//
		//       adds <pval> to the array
		//
		//       returns true if all went well, else false
		//
		private System.Boolean
		AddStrAtInternal(System.Int32 i, System.String rval)
		{
			// Growing to i + 1 keeps existing strings, and new slots start null.
			if (i >= m_crgStr)
			{
				m_crgStr = i + 1;
				System.Array.Resize<string>(ref m_rgStr, m_crgStr);
			}
			m_rgStr[i] = rval;
			return true;
		}

		// NameSet::GetStrAtInternal
		// pre: i >= 0
		// post: returns "" iff i >= cP || m_rgStr[i] == null, else returns m_rgStr[i]
		//
		private System.String
		GetStrAtInternal(System.Int32 i)
		{
			// Null and out-of-range slots both read as "", so an unset string cannot be told from
			// an empty one.
			if (i < m_crgStr && m_rgStr[i] != null)
			{
				return m_rgStr[i];
			}
			return "";
		}

		//-- instance data --
		private String m_strNameOfSet;
		private String[] m_rgStr;
		private NameSet[] m_rgObj;
		private System.Int32 m_crgStr;
		private System.Int32 m_cObj;
		private NameSet m_nsetBase;
	};
}
