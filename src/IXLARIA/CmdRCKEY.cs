using System;

namespace IXLARIA
{
	/// <summary>
	/// Remote keyboard event. All five fields are 32-bit ints sent in declaration order, and both
	/// methods must keep that order.
	/// </summary>
	[Serializable]
	public class CmdRCKEY : CmdData
	{
		public int CMD;
		public int CHAR;
		public int KEYSTATE;
		public int REPCNT;
		public int FLAGS;

		public CmdRCKEY() : base()
		{ cmddata_CLSTYPE = CMDTYPE.RCKEY; }

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			CMD = cmddata_getInt();
			CHAR = cmddata_getInt();
			KEYSTATE = cmddata_getInt();
			REPCNT = cmddata_getInt();
			FLAGS = cmddata_getInt();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putInt(CMD);
			cmddata_putInt(CHAR);
			cmddata_putInt(KEYSTATE);
			cmddata_putInt(REPCNT);
			cmddata_putInt(FLAGS);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}
	}
}
