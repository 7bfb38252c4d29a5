using Client;
using System;
using System.Security.Cryptography;

namespace IXLARIA
{
	/// <summary>
	/// Lock and update state. SCSIZE and CLFSIZE are not part of the payload.
	/// </summary>
	[Serializable]
	public class CmdState : CmdData
	{
		public bool SCRLOCK;
		public bool INETLOCK;
		public bool SDISKLOCK;
		public bool SCHOOLUPDATE;
		public bool CLFUPDATE;
		public bool SEARCHLOCK;
		public string SCSIZE = "";
		public string CLFSIZE = "";
		public string CSFHash = "";
		public string SCFHash = "";
		public string CLFHash = "";
		public string SENDSTATETABLIST;

		/// <summary>
		/// The wire order puts SEARCHLOCK before SDISKLOCK, which differs from the declaration
		/// order. Both methods must keep it.
		/// </summary>
		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			SCRLOCK = cmddata_getBool();
			INETLOCK = cmddata_getBool();
			SEARCHLOCK = cmddata_getBool();
			SDISKLOCK = cmddata_getBool();
			SCHOOLUPDATE = cmddata_getBool();
			CLFUPDATE = cmddata_getBool();
			CSFHash = cmddata_getString();
			SCFHash = cmddata_getString();
			CLFHash = cmddata_getString();
			SENDSTATETABLIST = cmddata_getString();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putBool(SCRLOCK);
			cmddata_putBool(INETLOCK);
			cmddata_putBool(SEARCHLOCK);
			cmddata_putBool(SDISKLOCK);
			cmddata_putBool(SCHOOLUPDATE);
			cmddata_putBool(CLFUPDATE);
			cmddata_putString(CSFHash);
			cmddata_putString(SCFHash);
			cmddata_putString(CLFHash);
			cmddata_putString(SENDSTATETABLIST);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}
		public CmdState() : base()
		{
			cmddata_CLSTYPE = CMDTYPE.STATE;
			Clear();
		}

		/// <summary>
		/// SCHOOLUPDATE resets to true, while CLFUPDATE and CLFSIZE are left untouched.
		/// </summary>
		public void Clear()
		{
			SCRLOCK = false;
			INETLOCK = false;
			SDISKLOCK = false;
			SCHOOLUPDATE = true;
			SCSIZE = "";
			CSFHash = "";
			SCFHash = "";
			CLFHash = "";
			SEARCHLOCK = false;
			SENDSTATETABLIST = "";
		}
	}
}
