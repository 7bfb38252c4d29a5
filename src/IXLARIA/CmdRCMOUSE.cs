using System;

namespace IXLARIA
{
	/// <summary>
	/// Remote mouse event. W and H travel with X and Y, and all six ints are sent in declaration
	/// order.
	/// </summary>
	[Serializable]
	public class CmdRCMOUSE : CmdData
	{
		public int CMD;
		public int W;
		public int H;
		public int X;
		public int Y;
		public int DELTA;


		public CmdRCMOUSE():base()
		{cmddata_CLSTYPE= CMDTYPE.RCMOUSE;}

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			CMD = cmddata_getInt();
			W = cmddata_getInt();
			H = cmddata_getInt();
			X = cmddata_getInt();
			Y = cmddata_getInt();
			DELTA = cmddata_getInt();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putInt(CMD);
			cmddata_putInt(W);
			cmddata_putInt(H);
			cmddata_putInt(X);
			cmddata_putInt(Y);
			cmddata_putInt(DELTA);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

	}
}
