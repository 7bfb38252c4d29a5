using System;

namespace IXLARIA
{
	/// <summary>
	/// Screen image request. W and H are sent as shorts and Q as a byte.
	/// </summary>
	[Serializable]
	public class CmdScrImg : CmdData
	{
		public int W;
		public int H;
		public byte Q;

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			W = cmddata_getShort();
			H = cmddata_getShort();
			Q = cmddata_getByte();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putShort((short)W);
			cmddata_putShort((short)H);
			cmddata_putByte(Q);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		/// <summary>
		/// Q defaults to 95 until it is set or decoded.
		/// </summary>
		public CmdScrImg() : base()
		{ cmddata_CLSTYPE = CMDTYPE.SCRIMG; Q = 95; }
	}
}
