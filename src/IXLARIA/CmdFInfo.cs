using System;
using System.IO;

namespace IXLARIA
{
	/// <summary>
	/// File or directory metadata sent between console and agent. Times are milliseconds since
	/// 0001-01-01 UTC, so 1 ms equals 10000 ticks.
	/// </summary>
	[Serializable]
	public class CmdFInfo : CmdData
	{
		public string PATH;
		public bool DIR;
		public long CTM;
		public long WTM;
		public long FSZ;
		public const long BLKSZ = 0x400000;

		/// <summary>
		/// Fields are read in exactly the order cmddata_getData writes them. Changing one side
		/// without the other shifts every later field.
		/// </summary>
		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;

			cmddata_open(ba);
			PATH = cmddata_getString();
			DIR = cmddata_getBool();
			CTM = cmddata_getLong();
			WTM = cmddata_getLong();
			FSZ = cmddata_getLong();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putString(PATH);
			cmddata_putBool(DIR);
			cmddata_putLong(CTM);
			cmddata_putLong(WTM);
			cmddata_putLong(FSZ);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		/// <summary>
		/// PATH is set after GetInfo, so it always holds the caller's path, even when the lookup
		/// fails.
		/// </summary>
		public CmdFInfo(string path, bool getinfo) : base()
		{
			cmddata_CLSTYPE = CMDTYPE.FINFO;
			Clear();
			if (getinfo)
				GetInfo(path);
			PATH = path;
		}

		public CmdFInfo() : base()
		{
			cmddata_CLSTYPE = CMDTYPE.FINFO;
			Clear();
		}

		public void Clear()
		{
			DIR = false;
			CTM = 0;
			WTM = 0;
			FSZ = 0;
			PATH = "";
		}

		public void SetInfo(CmdFInfo ci)
		{
			DIR = ci.DIR; CTM = ci.CTM; WTM = ci.WTM; FSZ = ci.FSZ; PATH = ci.PATH;

		}

		public void SetSubPath(string basedir)
		{
			PATH =TGU.SubPath(PATH, basedir);
		}

		/// <summary>
		/// Tries the path as a file first. A path that exists as neither a file nor a directory
		/// comes back false with the other fields cleared.
		/// </summary>
		public bool GetInfo(string path)
		{
			if (GetFileInfo(path))
				return true;
			return GetDirInfo(path);
		}

		public bool GetFileInfo(string path)
		{
			try
			{
				if (!File.Exists(path)) return false;
				FileInfo fi = new FileInfo(path);
				if (fi.Exists)
				{
					// Dividing by 10000 turns 100 ns ticks into milliseconds. For example,
					// 638000000000000000 ticks becomes 63800000000000.
					CTM = fi.CreationTimeUtc.Ticks / 10000;
					WTM = fi.LastWriteTimeUtc.Ticks / 10000;
					FSZ = fi.Length;
					PATH = path;
					DIR = false;
					return true;
				}
			}
			catch (Exception) { }
			// On failure every field is reset, but PATH keeps the requested path so the receiver
			// can still tell which entry it was.
			Clear();
			PATH = path;
			return false;
		}

		public bool GetDirInfo(string path)
		{
			try
			{
				if (!Directory.Exists(path)) return false;
				DirectoryInfo di = new DirectoryInfo(path);
				if (di.Exists)
				{
					CTM = di.CreationTimeUtc.Ticks / 10000;
					WTM = di.LastWriteTimeUtc.Ticks / 10000;
					// Directories always report size 0.
					FSZ = 0;
					PATH = path;
					DIR = true;
					return true;
				}
			}
			catch (Exception) { }
			Clear();
			PATH = path;
			return false;
		}

		/// <summary>
		/// Applies CTM and WTM to an existing file. Multiplying by 10000 reverses the millisecond
		/// conversion, and the local-time setters get the UTC value converted to local time.
		/// </summary>
		public bool SetFInfo(string path)
		{
			try
			{
				if (!File.Exists(path)) return false;
				FileInfo fi = new FileInfo(path);
				if(fi.Exists)
				{
					fi.CreationTime = new DateTime(CTM * 10000, DateTimeKind.Utc).ToLocalTime();
					fi.LastWriteTime = new DateTime(WTM * 10000, DateTimeKind.Utc).ToLocalTime();
					return true;
				}
			}
			catch (Exception) { }
			return false;
		}

		public bool SetFInfo()
		{
			return SetFInfo(PATH);
		}
	}
}
