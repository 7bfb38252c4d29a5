using System;
using System.IO;
using System.Text;

namespace IXLARIA
{
	/// <summary>
	/// Base of every wire message. A payload is the class type byte followed by the fields in
	/// the order each class writes them: integers little-endian, a string or byte array as an
	/// int length (-1 for null) and its bytes, a string in UTF-8.
	/// </summary>
	[Serializable]
	public abstract class CmdData
	{
		public enum CMDTYPE : byte { STRING = 1, SCRIMG, STATE, RCKEY, RCMOUSE, RCRBM, RCCAP, FINFO, FINFOA, LOGIN }

		public CMDTYPE cmddata_CLSTYPE;

		/// <summary>
		/// The buffer a payload is read from or written to. While Fixed is set, open and close
		/// keep it, so several objects can share it in turn.
		/// </summary>
		public class Buff
		{
			public bool Fixed;
			public MemoryStream MS;
			public BinaryReader R;
			public BinaryWriter W;
		}

		[NonSerialized]
		public Buff cmddata_buff;

		public abstract bool cmddata_setData(byte[] ba);
		public abstract byte[] cmddata_getData();

		public void cmddata_setBuff(Buff b)
		{
			cmddata_buff = b;
		}

		protected void cmddata_open(byte[] ba)
		{
			if (cmddata_buff != null && cmddata_buff.Fixed) return;
			cmddata_buff = new Buff();
			if (ba == null)
			{
				cmddata_buff.MS = new MemoryStream();
				cmddata_buff.W = new BinaryWriter(cmddata_buff.MS, Encoding.UTF8);
				cmddata_buff.W.Write((byte)cmddata_CLSTYPE);
			}
			else
			{
				cmddata_buff.MS = new MemoryStream(ba);
				cmddata_buff.R = new BinaryReader(cmddata_buff.MS, Encoding.UTF8);
				cmddata_buff.R.ReadByte();
			}
		}

		protected void cmddata_close()
		{
			if (cmddata_buff != null && !cmddata_buff.Fixed) cmddata_buff = null;
		}

		protected byte[] cmddata_getClassData()
		{
			if (cmddata_buff.Fixed) return null;
			cmddata_buff.W.Flush();
			return cmddata_buff.MS.ToArray();
		}

		protected void cmddata_putString(string s) { cmddata_putBA(s == null ? null : Encoding.UTF8.GetBytes(s)); }
		protected void cmddata_putShort(short v) { cmddata_buff.W.Write(v); }
		protected void cmddata_putByte(byte v) { cmddata_buff.W.Write(v); }
		protected void cmddata_putBool(bool v) { cmddata_buff.W.Write(v); }
		protected void cmddata_putInt(int v) { cmddata_buff.W.Write(v); }
		protected void cmddata_putLong(long v) { cmddata_buff.W.Write(v); }
		protected void cmddata_putULong(ulong v) { cmddata_buff.W.Write(v); }

		protected void cmddata_putBA(byte[] ba)
		{
			cmddata_buff.W.Write(ba == null ? -1 : ba.Length);
			if (ba != null) cmddata_buff.W.Write(ba);
		}

		protected string cmddata_getString()
		{
			byte[] ba = cmddata_getBA();
			return ba == null ? null : Encoding.UTF8.GetString(ba);
		}

		protected short cmddata_getShort() { return cmddata_buff.R.ReadInt16(); }
		protected byte cmddata_getByte() { return cmddata_buff.R.ReadByte(); }
		protected bool cmddata_getBool() { return cmddata_buff.R.ReadBoolean(); }
		protected int cmddata_getInt() { return cmddata_buff.R.ReadInt32(); }
		protected long cmddata_getLong() { return cmddata_buff.R.ReadInt64(); }
		protected ulong cmddata_getULong() { return cmddata_buff.R.ReadUInt64(); }

		protected byte[] cmddata_getBA()
		{
			int n = cmddata_buff.R.ReadInt32();
			if (n < 0) return null;
			byte[] ba = cmddata_buff.R.ReadBytes(n);
			if (ba.Length != n) throw new EndOfStreamException();
			return ba;
		}

		public static uint cmddata_getUInt(byte[] ba, int offset)
		{
			return BitConverter.ToUInt32(ba, offset);
		}

		public static void cmddata_putUInt(byte[] ba, int offset, uint v)
		{
			Array.Copy(BitConverter.GetBytes(v), 0, ba, offset, 4);
		}

		/// <summary>
		/// Rebuilds the message whose type the first byte names; null for an unknown type or a
		/// payload that does not read back.
		/// </summary>
		public static CmdData cmddata_toCmdData(byte[] ba)
		{
			if (ba == null || ba.Length == 0) return null;
			CmdData cd;
			switch ((CMDTYPE)ba[0])
			{
				case CMDTYPE.STRING: cd = new CmdString(); break;
				case CMDTYPE.SCRIMG: cd = new CmdScrImg(); break;
				case CMDTYPE.STATE: cd = new CmdState(); break;
				case CMDTYPE.RCKEY: cd = new CmdRCKEY(); break;
				case CMDTYPE.RCMOUSE: cd = new CmdRCMOUSE(); break;
				case CMDTYPE.RCRBM: cd = new CmdRCRBM(); break;
				case CMDTYPE.RCCAP: cd = new CmdRCCAP(); break;
				case CMDTYPE.FINFO: cd = new CmdFInfo(); break;
				case CMDTYPE.FINFOA: cd = new CmdFInfoA(); break;
				case CMDTYPE.LOGIN: cd = new CmdLogin(); break;
				default: return null;
			}
			try
			{
				return cd.cmddata_setData(ba) ? cd : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
