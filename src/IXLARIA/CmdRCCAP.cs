using System;

namespace IXLARIA
{
	/// <summary>
	/// Screen-capture settings. W, H and B travel as 16-bit values, so anything above 32767 is
	/// truncated.
	/// </summary>
	[Serializable]
	public class CmdRCCAP : CmdData
	{
		public int W;
		public int H;
		public int B;
		public byte Q;
		public byte C;

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			W = cmddata_getShort();
			H = cmddata_getShort();
			B = cmddata_getShort();
			Q = cmddata_getByte();
			C = cmddata_getByte();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putShort((short)W);
			cmddata_putShort((short)H);
			cmddata_putShort((short)B);
			cmddata_putByte(Q);
			cmddata_putByte(C);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		public CmdRCCAP() : base()
		{ cmddata_CLSTYPE = CMDTYPE.RCCAP; }

		/// <summary>
		/// q and c are cast to byte, so 300 becomes 44.
		/// </summary>
		public CmdRCCAP(int w, int h, int blksz, int q, int c) : base()
		{
			cmddata_CLSTYPE = CMDTYPE.RCCAP;
			W = w;
			H = h;
			B = blksz;
			Q = (byte)q;
			C = (byte)c;
		}
	}
}
