using System;

namespace IXLARIA
{
	/// <summary>
	/// Single string payload.
	/// </summary>
	[Serializable]
	class CmdString : CmdData
	{
		public string S = "";

		public CmdString()
		{ cmddata_CLSTYPE = CMDTYPE.STRING; }
		public CmdString(string s)
		{ cmddata_CLSTYPE = CMDTYPE.STRING; S = s; }

		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			S = cmddata_getString();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putString(S);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}


	}
}
