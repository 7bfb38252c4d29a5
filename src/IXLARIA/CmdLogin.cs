using Client;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace IXLARIA
{
	/// <summary>
	/// Login message with the student identity, lock states and folder paths.
	/// </summary>
	[Serializable]
	public class CmdLogin : CmdData
	{
		/// <summary>
		/// The TYPE values tell apart which connection is logging in.
		/// </summary>
		public const byte TYPE_CONNECTION = 1;
		public const byte TYPE_FILEMANAGER = 2;
		public const byte TYPE_REMOTECONTROL = 3;
		public static string CLASSIMSINAME = "";
		public static int CONNVERSION = 3;
		public byte TYPE = TYPE_CONNECTION;
		public bool SYS;
		public string USER = "";
		public string MACHINE = "";
		public string CSFSize = "";
		public string SCFSize = "";
		public string CLFSize = "";
		public ulong MAC;
		public bool SCRLOCK;
		public bool INETLOCK;
		public bool SDISKLOCK;
		public string CSFHash = "";
		public string SCFHash = "";
		public string CLFHash = "";
		public string MYDOC = "";
		public string DSKTOP = "";
		public bool SEARCHLOCK;

		/// <summary>
		/// The read order must match cmddata_getData byte for byte. CSFSize, SCFSize and CLFSize
		/// are never serialized.
		/// </summary>
		public override bool cmddata_setData(byte[] ba)
		{
			if (ba == null) return false;
			cmddata_open(ba);
			TYPE = cmddata_getByte();
			SYS = cmddata_getBool();
			USER = cmddata_getString();
			MACHINE = cmddata_getString();
			MAC = cmddata_getULong();
			SCRLOCK = cmddata_getBool();
			INETLOCK = cmddata_getBool();
			MYDOC = cmddata_getString();
			DSKTOP = cmddata_getString();
			SDISKLOCK = cmddata_getBool();
			CSFHash = cmddata_getString();
			SCFHash = cmddata_getString();
			CLFHash = cmddata_getString();
			SEARCHLOCK = cmddata_getBool();
			// CONNVERSION is static, so decoding any login overwrites the value that every
			// instance sends afterward.
			CONNVERSION = cmddata_getInt();
			cmddata_close();
			return true;
		}

		public override byte[] cmddata_getData()
		{
			cmddata_open(null);
			cmddata_putByte(TYPE);
			cmddata_putBool(SYS);
			cmddata_putString(USER);
			cmddata_putString(MACHINE);
			cmddata_putULong(MAC);
			cmddata_putBool(SCRLOCK);
			cmddata_putBool(INETLOCK);
			cmddata_putString(MYDOC);
			cmddata_putString(DSKTOP);
			cmddata_putBool(SDISKLOCK);
			cmddata_putString(CSFHash);
			cmddata_putString(SCFHash);
			cmddata_putString(CLFHash);
			cmddata_putBool(SEARCHLOCK);
			cmddata_putInt(CONNVERSION);
			byte[] ba = cmddata_getClassData();
			cmddata_close();
			return ba;
		}

		public CmdLogin() : base()
		{ cmddata_CLSTYPE = CMDTYPE.LOGIN; }

		/// <summary>
		/// TYPE is assigned after GetInfo so that nothing GetInfo does can replace the requested
		/// type.
		/// </summary>
		public CmdLogin(byte type) : base()
		{
			cmddata_CLSTYPE = CMDTYPE.LOGIN;
			Clear();
			GetInfo();
			TYPE = type;
		}

		public void Clear()
		{
			MACHINE = "";
			USER = "";
			CSFSize = "";
			CLFSize = "";
			SCRLOCK = false;
			INETLOCK = false;
			SDISKLOCK = false;
			CSFHash = "";
			SCFHash = "";
			CLFHash = "";
			SEARCHLOCK = false;
			MAC = 0;
		}

		public void GetInfo()
		{
			if (Program.clientTypeIsPC)
			{
				// Set when the third line of the server address file exists and is not one of "1"
				// to "6".
				Boolean _isClassroomName = false;
				try
				{
					if (File.Exists(Program.serveraddrPath))
					{
						string[] client_commsave = File.ReadAllLines(Program.serveraddrPath);

						if (client_commsave.Length >= 3)
						{
							String _gradeValue = client_commsave[2];
							String[] _grades = new String[] { "1", "2", "3", "4", "5", "6" };
							if (!_grades.Contains(_gradeValue))
							{
								_isClassroomName = true;
							}
						}
					}
				}
				catch { }


				string _grade = "";
				string _class = "";
				string _number = "";
				string _name = "";

				if (File.Exists(Program.serveraddrPath))
				{

					try
					{
						// Uses the non-short-circuit &, so both conditions are always evaluated.
						// With no PTime.bin present, USER is only the student number and no name
						// line is read.
						if (!File.Exists(Path.Combine(Path.GetDirectoryName(Program.serveraddrPath), "PTime.bin")) & _isClassroomName == true)
						{
							String get_file_text = TGU.ReadFile(Program.serveraddrPath);
							string[] client_commsave_file_text = get_file_text.Split('\n');
							// Lines 2 to 4 of the file hold the grade, class and number. A short
							// file throws here and opens the login form.
							_grade = client_commsave_file_text[2].Trim();
							_class = client_commsave_file_text[3].Trim();
							_number = client_commsave_file_text[4].Trim();


							USER = _number;
							if (CLASSIMSINAME == "")
							{
								MACHINE = _grade + _class;

								User.ClientMainForm.GetFState();
								CSFSize = User.ClientMainForm.FSize;
							}
							else
							{
								MACHINE = CLASSIMSINAME;
								User.ClientMainForm.GetFState();
								CSFSize = User.ClientMainForm.FSize;
							}
						}
						else if(File.Exists(Path.Combine(Path.GetDirectoryName(Program.serveraddrPath), "PTime.bin")) & _isClassroomName == true)
						{ 
							String get_file_text = TGU.ReadFile(Program.serveraddrPath);
							string[] client_commsave_file_text = get_file_text.Split('\n');
							_grade = client_commsave_file_text[2].Trim();
							_class = client_commsave_file_text[3].Trim();
							_number = client_commsave_file_text[4].Trim();
							_name = client_commsave_file_text[5].Trim();


							// Sends number + "번" + "-" + name. For example, number 7 and name Kim
							// give "7번-Kim".
							USER = _number + "번" +"-"+ _name;
							if (CLASSIMSINAME == "")
							{
								MACHINE = _grade + _class;

								User.ClientMainForm.GetFState();
								CSFSize = User.ClientMainForm.FSize;
							}
							else
							{
								MACHINE = CLASSIMSINAME;
								User.ClientMainForm.GetFState();
								CSFSize = User.ClientMainForm.FSize;
							}
						}
						else
						{
							String get_file_text = TGU.ReadFile(Program.serveraddrPath);
							string[] client_commsave_file_text = get_file_text.Split('\n');

							_grade = client_commsave_file_text[2].Trim();

							_class = client_commsave_file_text[3].Trim();

							_number = client_commsave_file_text[4].Trim();

							_name = client_commsave_file_text[5].Trim();


							USER = _number + "번" + "-" + _name;
							if (CLASSIMSINAME == "")
							{
								// Builds "<grade>학년<class>반". For example, 3 and 2 give "3학년2반". A
								// non-empty CLASSIMSINAME replaces this.
								MACHINE = _grade + "학년" + _class + "반";
							}
							else
							{
								MACHINE = CLASSIMSINAME;
							}

						}
					}
					catch
					{
                        // Any read or parse failure falls back to asking the user to log in.
                        Client.ApplicationSettings.OpenUserLoginForm();
                    }
				}
				else
				{
					Client.ApplicationSettings.OpenUserLoginForm();
				}

				DSKTOP= TGU.SpecialFolder(Environment.SpecialFolder.Desktop);
				MYDOC= TGU.SpecialFolder(Environment.SpecialFolder.MyDocuments);
				
			}
			else
			{
				try
				{
					USER = Environment.UserName.ToLower();
					MACHINE = Environment.MachineName.ToLower();
					// Under the system account, the desktop and documents paths point to a temp
					// folder under the student program path. SYS is set true only here.
					if (USER == "system")
					{
						User.ClientMainForm.GetFState();
						TGU.DiskState();
						CSFSize = User.ClientMainForm.FSize;
					}
					if (USER == "system")
					{
						SYS = true;
						DSKTOP = Path.Combine(Program.programPathStudent, "temp");
						MYDOC = Path.Combine(Program.programPathStudent, "temp");
					}
					else
					{
						DSKTOP = TGU.SpecialFolder(Environment.SpecialFolder.Desktop);
						MYDOC = TGU.SpecialFolder(Environment.SpecialFolder.MyDocuments);
					}
				}
				catch { }
			}

			// The final USER and MACHINE are copied as the FTP ID and password, whichever branch
			// filled them.
			User.ClientMainForm.ftpServerID = USER;
			User.ClientMainForm.ftpServerPASS = MACHINE;

		}


	}
}
