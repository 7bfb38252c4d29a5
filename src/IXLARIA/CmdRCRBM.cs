using System;
using System.Drawing;

namespace IXLARIA
{
	/// <summary>
	/// Screen image block. FW, FH, X and Y are narrowed to short on the wire, and BM is a
	/// length-carrying byte array.
	/// </summary>
	[Serializable]
	public class CmdRCRBM : CmdData
	{
		public byte[] BM;
		public int FW;
		public int FH;
		public int X;
		public int Y;

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			FW = cmddata_getShort();
			FH = cmddata_getShort();
			X = cmddata_getShort();
			Y = cmddata_getShort();
			BM = cmddata_getBA();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putShort((short)FW);
			cmddata_putShort((short)FH);
			cmddata_putShort((short)X);
			cmddata_putShort((short)Y);
			cmddata_putBA(BM);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		public CmdRCRBM() : base()
		{ cmddata_CLSTYPE = CMDTYPE.RCRBM; }

		public void Clear()
		{
			FW = 0;
			FH = 0;
			X = 0;
			Y = 0;
			BM = null;
		}

		/// <summary>
		/// Returns null when no image data is held, and decodes nothing.
		/// </summary>
		public Bitmap GetBM()
		{
			if (BM == null) return null;
			return TGRCTB.GetBitmap(BM);
		}
	}
}
