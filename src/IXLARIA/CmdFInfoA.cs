using System;
using System.Collections.Generic;
using System.Linq;

namespace IXLARIA
{
	/// <summary>
	/// A list of CmdFInfo entries packed into one payload behind an int count.
	/// </summary>
	[Serializable]
	public class CmdFInfoA : CmdData
	{
		public CmdFInfo[] FA;

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			List<CmdFInfo> fa = new List<CmdFInfo>();
			cmddata_open(ba);
			// Each element reads through this shared buffer in turn, so the elements come back in
			// the order they were written. Fixed is set only for the length of the loop.
			cmddata_buff.Fixed=true;
			int cnt = cmddata_getInt();
			for (int i = 0; i < cnt; i++)
			{
				CmdFInfo cfi = new CmdFInfo();
				cfi.cmddata_setBuff(cmddata_buff);
				cfi.cmddata_setData(ba);
				// The shared buffer is detached again so the element does not keep a reference to
				// it.
				cfi.cmddata_setBuff(null);
				fa.Add(cfi);
			}
			cmddata_buff.Fixed = false;
			cmddata_close();
			FA = fa.ToArray();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			// A null FA is written as a count of 0. It is read back as an empty array, not null.
			int cnt = (FA == null ? 0 : FA.Length);
			cmddata_open(null);
			cmddata_buff.Fixed = true;
			cmddata_putInt(cnt);
			for (int i = 0; i < cnt; i++)
			{
				CmdFInfo cfi = FA[i];
				cfi.cmddata_setBuff(cmddata_buff);
				cfi.cmddata_getData();
				cfi.cmddata_setBuff(null);
			}
			cmddata_buff.Fixed = false;
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		public CmdFInfoA() : base()
		{
			cmddata_CLSTYPE = CMDTYPE.FINFOA;
		}

		public CmdFInfoA(CmdFInfo[] fia) : base()
		{
			cmddata_CLSTYPE = CMDTYPE.FINFOA;
			FA = fia;
		}

	}
}
