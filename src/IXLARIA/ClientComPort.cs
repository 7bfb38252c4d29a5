/*
 * Links serial (COM) ports to seats of a multiseat setup by comparing the USB hub position of each
 * port's device with the ComPorHub and MotherHubPort values kept under
 * HKLM\SOFTWARE\IBIK\MultiSeat. Each public method first sets ShowSecondsInSystemClock for the
 * current user. SComPort lists COM ports through WMI, derives each device's hub position from its
 * USB Enum key, and stores the port name as STComport on every matching seat. CComPort copies the
 * stored STComport of the current user's seat into HKCU, so it finds a value only after SComPort
 * has run. ComPort does the matching live for that seat and writes HKCU\Software\CloudSchool\Port
 * and comport.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;

namespace IXLARIA
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state; comport is the only value
    /// shared between calls.
    /// </summary>
    public class ClientComPort
    {
        /// <summary>
        /// Port name picked by the last ComPort run, such as "COM5". ComPort resets it to "" for
        /// every port that does not match or whose lookup fails, so after a run it holds the
        /// matched name or "". SComPort and CComPort never read or write it.
        /// </summary>
        public static string comport = "";

        /* ID를 통하여 설정된 Port 확인 */
        public static void SComPort()
        {
            string[] UserName = new string[11];        // 계정이름이 지정된 각 자리수에 저장 UserName[1] ~ UserName[10]

            string accountName = Environment.UserName.ToLower();

            // CreateSubKey opens Explorer\Advanced for writing and creates any missing level, so
            // reg is not null here. Only SetValue sits inside the try, and a failure there is
            // swallowed.
            RegistryKey reg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer").CreateSubKey("Advanced");

            try
            {                
                reg.SetValue("ShowSecondsInSystemClock", 1, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch { }

            reg.Close();

            // comport 저장
            ManagementObjectSearcher ComportfindValue = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE NOT name LIKE '%(COM1)' AND name LIKE '%(COM%'");
            if (ComportfindValue != null)
            {
                // Get() runs the WQL query. It returns only entities whose Name contains "(COM"
                // and drops names ending in "(COM1)". The exclusion is a suffix match, so "USB
                // Serial Device (COM1)" is skipped while "(COM10)" to "(COM19)" still pass.
                foreach (ManagementObject comportVal in ComportfindValue.Get().Cast<ManagementObject>())
                {
                    object Propertyname = comportVal.GetPropertyValue("Name");
                    // The port name is the text between the last '(' and the last ')' of Name.
                    // "USB Serial Port (COM5)" gives "COM5", which is the value later stored as
                    // STComport.
                    string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                    _comport = _comport.Substring(0, _comport.LastIndexOf(')'));

                    // DeviceID selects one of the branches below. Each branch turns it into an
                    // Enum registry path, reads LocationInformation there and keeps only the text
                    // after its last '.'. That text is the hub position compared with each seat's
                    // values.
                    object PropertyValue = comportVal.GetPropertyValue("DeviceID");

                    // FTD-prefixed IDs separate VID, PID and serial with '+', so '+' becomes '&'
                    // below to give them the USB shape. Left clamps its length, so an ID shorter
                    // than 3 characters is compared whole instead of throwing.
                    if (Left(PropertyValue.ToString(), 3) == "FTD")
                    {
                        string deviceID = PropertyValue.ToString().Replace("+", "&");
                        deviceID = deviceID.Substring(deviceID.IndexOf('\\') + 1);
                        // With DeviceID "FTDIBUS\VID_0403+PID_6001+ABCD1234A\0000", deviceID is
                        // now "VID_0403&PID_6001&ABCD1234A\0000". IDw, everything before the last
                        // '&', is "VID_0403&PID_6001".
                        string IDw = deviceID.Substring(0, deviceID.LastIndexOf('&'));

                        string IDwa;
                        if (IDw == "VID_0403&PID_6001")
                        {
                            // As in ComPort(): the serial key is the first 8 characters after the
                            // last '&', once the trailing backslash segment is cut off.
                            deviceID = deviceID.Substring(0, deviceID.LastIndexOf('\\'));
                            // In the example, "VID_0403&PID_6001&ABCD1234A" leaves "ABCD1234A"
                            // after its last '&', which Left trims to "ABCD1234".
                            IDwa = Left(deviceID.Substring(deviceID.LastIndexOf('&') + 1), 8);
                        }
                        else
                        {
                            // For any other FTD device the ID is cut just after its last 'I', and
                            // the last 8 characters name the key.
                            // "VID_0403&PID_6015&ABCDEFGI\0000" is cut to
                            // "VID_0403&PID_6015&ABCDEFGI", so IDwa is "ABCDEFGI". Right clamps if
                            // fewer than 8 characters remain.
                            deviceID = deviceID.Substring(0, deviceID.LastIndexOf('I') + 1);
                            IDwa = Right(deviceID, 8);
                        }
                        // Opens HKLM\SYSTEM\CurrentControlSet\Enum\USB\<IDw>\<IDwa>. SComPort has
                        // no try around this, so if either key is absent the null result makes the
                        // next call throw. The exception then leaves SComPort, and the remaining
                        // ports are not processed.
                        reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + IDw).OpenSubKey(IDwa);
                        string LocationInformation = Convert.ToString(reg.GetValue("LocationInformation"));
                        // The hub position is the text after the last '.' of LocationInformation,
                        // so "P1.H7" gives "H7". A value without '.' is taken whole, because
                        // LastIndexOf returns -1 and Substring(0) copies everything. A missing
                        // value becomes "" through Convert.ToString.
                        string MotherHubInformaion = LocationInformation.Substring(LocationInformation.LastIndexOf('.') + 1);
                        reg.Close();

                        // Every subkey of MultiSeat counts as a seat, whatever its name. The loop
                        // below therefore covers all seats, not only the current user's. A missing
                        // MultiSeat key makes GetSubKeyNames throw out of SComPort.
                        List<string> subKeys =  RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames().ToList();

                        // There is no break after a match. Every seat whose ComPorHub or
                        // MotherHubPort equals the position receives this port. A later port that
                        // matches the same seat overwrites its STComport.
                        foreach(var key in subKeys)
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            // The seat key is opened once per value. A missing ComPorHub or
                            // MotherHubPort reads as "", so it can match only a position that is
                            // also "".
                            string ComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();

                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string MotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();

                            if (ComPorHub == MotherHubInformaion || MotherHubPort == MotherHubInformaion)
                            {
                                // The key is reopened with write access because the reads above
                                // used read-only handles. A failing SetValue is swallowed, and the
                                // seat keeps its previous STComport.
                                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key, true);
                                try { reg.SetValue("STComport", _comport); } catch { }
                                reg.Close();
                            }
                        }
                    }

                    else if (Left(PropertyValue.ToString(), 12) == @"USB\VID_2A03")
                    {
                        // Stays "" unless an instance with the matching ParentidPrefix is found.
                        // The seat check below refuses to write while it is "".
                        string ChildMotherHubInformation = "";
                        string PIDw = PropertyValue.ToString();
                        // Example DeviceID "USB\VID_2A03&PID_0043&MI_00\6&1A2B3C&0&0000". Cutting
                        // at the last '&' gives "USB\VID_2A03&PID_0043&MI_00\6&1A2B3C&0", and
                        // PIDa, the part after its last '\', is "6&1A2B3C&0".
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));
                        string PIDa = PIDw.Substring(PIDw.LastIndexOf('\\') + 1);
                        // Removing the instance part and then the last '&' segment leaves PIDw as
                        // "USB\VID_2A03&PID_0043". That is the composite device key without its
                        // MI_00 interface suffix.
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));

                        // Each instance under the composite device key is examined. The one whose
                        // ParentidPrefix equals PIDa is the parent of this interface, and its
                        // LocationInformation holds the hub position. A missing device key leaves
                        // regv null, and GetSubKeyNames then throws.
                        using (RegistryKey regv = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw, false))
                        foreach (string subKeyNames in regv.GetSubKeyNames())
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyNames);
                            string ParentidPrefix = Convert.ToString(reg.GetValue("ParentidPrefix"));
                            reg.Close();

                            // PIDa is lowercased but ParentidPrefix is compared as stored, so only
                            // a lowercase stored prefix can match. The first matching instance
                            // wins, and break stops the search.
                            if (PIDa.ToLower() == ParentidPrefix)
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyNames);
                                string LocationInformation = Convert.ToString(reg.GetValue("LocationInformation"));
                                ChildMotherHubInformation = LocationInformation.Substring(LocationInformation.LastIndexOf('.') + 1);
                                reg.Close();
                                break;
                            }
                        }

                        List<string> subKeys = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames().ToList();

                        foreach (var key in subKeys)
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string ComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();

                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string MotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();

                            // This is the same seat scan as in the FTD branch, plus the "" guard.
                            // A port whose parent instance was not found is never written to any
                            // seat.
                            if (ChildMotherHubInformation != "" && (ComPorHub == ChildMotherHubInformation || MotherHubPort == ChildMotherHubInformation))
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key, true);
                                try { reg.SetValue("STComport", _comport); } catch { }
                                reg.Close();
                            }
                        }
                    }

                    else if (Left(PropertyValue.ToString(), 12) == @"USB\VID_2341")
                    {
                        string ChildMotherHubInformation = "";
                        // ComPort has no branch for this vendor ID, so in ComPort such a device
                        // goes through the final generic branch instead of this parent lookup.
                        string PIDw = PropertyValue.ToString();
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));
                        string PIDa = PIDw.Substring(PIDw.LastIndexOf('\\') + 1);
                        // PIDw is cut again from the full DeviceID, not from the shortened one.
                        // For "USB\VID_2341&PID_0043&MI_00\6&1A2B3C&0&0000" the result is still
                        // "USB\VID_2341&PID_0043", and PIDa is "6&1A2B3C&0".
                        PIDw = PropertyValue.ToString().Substring(0, PropertyValue.ToString().LastIndexOf('\\'));
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));

                        using (RegistryKey regv = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw, false))
                        foreach (string subKeyName in regv.GetSubKeyNames())
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                            string ParentidPrefix = Convert.ToString(reg.GetValue("ParentidPrefix"));
                            reg.Close();

                            // As above, the comparison uses the lowercased PIDa, and the first
                            // instance with a matching ParentidPrefix supplies the hub position.
                            if (PIDa.ToLower() == ParentidPrefix)
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                                string LocationInformation = Convert.ToString(reg.GetValue("LocationInformation"));
                                ChildMotherHubInformation = LocationInformation.Substring(LocationInformation.LastIndexOf('.') + 1);
                                reg.Close();
                                break;
                            }
                        }

                        List<string> subKeys = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames().ToList();

                        foreach (var key in subKeys)
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string ComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();

                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string MotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();

                            // A port with no matching parent instance leaves
                            // ChildMotherHubInformation as "", and no seat is written.
                            if (ChildMotherHubInformation != "" && (ComPorHub == ChildMotherHubInformation || MotherHubPort == ChildMotherHubInformation))
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key, true);
                                try { reg.SetValue("STComport", _comport); } catch { }
                                reg.Close();
                            }
                        }
                    }
                    else  if (Left(PropertyValue.ToString(), 12) == @"USB\VID_0D28")
                    {
                        // This branch reads the interface instance's own key rather than a parent
                        // found through ParentidPrefix.
                        string MotherHubInformaion = "";

                        // For "USB\VID_0D28&PID_0204&MI_01\6&1A2B3C&0&0001", the text after the
                        // first '\' is cut at its last '\' and then at its last '&'. That leaves
                        // PIDw as "VID_0D28&PID_0204", with MI_01 removed.
                        string PIDw = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));

                        // PIDa is everything after the second '\', here "6&1A2B3C&0&0001". The key
                        // opened is therefore Enum\USB\VID_0D28&PID_0204\6&1A2B3C&0&0001.
                        string PIDa = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                        PIDa = PIDa.Substring(PIDa.IndexOf('\\') + 1);
                        reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + PIDw).OpenSubKey(PIDa);
                        string LocationInformation = Convert.ToString(reg.GetValue("LocationInformation"));
                        MotherHubInformaion = LocationInformation.Substring(LocationInformation.LastIndexOf('.') + 1);
                        
                        reg.Close();

                        List<string> subKeys = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames().ToList();

                        foreach (var key in subKeys)
                        {
                            
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string ComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();

                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string MotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();

                            // As in the FTD branch, every seat with an equal ComPorHub or
                            // MotherHubPort gets STComport, with no break.
                            if (ComPorHub == MotherHubInformaion || MotherHubPort == MotherHubInformaion)
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key, true);
                                try { reg.SetValue("STComport", _comport); } catch { }
                                reg.Close();
                            }
                        }
                    }
                    else
                    {
                        // Fallback for every other DeviceID. The middle segment is the device ID
                        // and the last segment is the instance, so "USB\VID_1234&PID_5678\SER0001"
                        // opens Enum\USB\VID_1234&PID_5678\SER0001. The USB prefix is fixed, so an
                        // ID from another enumerator, such as "ACPI\PNP0501\1", is looked up as
                        // Enum\USB\PNP0501\1.
                        string PIDw = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                        PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));

                        string PIDa = PropertyValue.ToString().Substring(PropertyValue.ToString().LastIndexOf('\\') + 1);
                        // Without a try, a missing key here throws out of SComPort and stops the
                        // scan of all later ports.
                        reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + PIDw).OpenSubKey(PIDa);
                        string LocationInformation = Convert.ToString(reg.GetValue("LocationInformation"));
                        string MotherHubInformaion = LocationInformation.Substring(LocationInformation.LastIndexOf('.') + 1);
                        reg.Close();

                        List<string> subKeys = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64)
                            .OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames().ToList();

                        foreach (var key in subKeys)
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string ComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();

                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key);
                            string MotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();

                            // Every matching seat is written, and a later matching port overwrites
                            // an earlier one.
                            if (ComPorHub == MotherHubInformaion || MotherHubPort == MotherHubInformaion)
                            {
                                reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\" + key, true);
                                try { reg.SetValue("STComport", _comport); } catch { }
                                reg.Close();
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
        }

        /* 계정명을 통하여 Port를 설정. */
        public static void CComPort()
        {
            // Slots 1 to 10 hold seat values; index 0 is never filled.
            string[] UserName = new string[11];
            string[] StComport = new string[11];
            // The comparison below is case-sensitive against DefaultUserName as stored, so only a
            // lowercase stored name can match this lowercased account name.
            string accountName = Environment.UserName.ToLower();

            // Unlike SComPort, this opens the existing keys with write access instead of creating
            // them. Only SetValue is inside the try, so a missing Explorer or Advanced key makes
            // the chained OpenSubKey throw out of CComPort.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer", true).OpenSubKey("Advanced", true);
            try
            {
                reg.SetValue("ShowSecondsInSystemClock", 1, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch { }
            reg.Close();

            // Seat keys have two-character names: idx 1 to 9 open "01" to "09", and idx 10 opens
            // "10". These reads are unguarded, so a missing seat key makes GetValue throw and ends
            // the method.
            for (int idx = 1; idx <= 10; idx++)
            {
                if (idx == 10)
                {
                    reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(idx.ToString());
                    // A missing DefaultUserName or STComport reads as "" through Convert.ToString.
                    UserName[idx] = Convert.ToString(reg.GetValue("DefaultUserName"));
                    reg.Close();

                    reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(idx.ToString());
                    StComport[idx] = Convert.ToString(reg.GetValue("STComport"));
                    reg.Close();

                    
                    // A CmdLogin is constructed with 1 on this pass, before the user check, and
                    // the instance is not kept.
                    CmdLogin CMD = new CmdLogin(1);
                }
                else
                {
                    
                    reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey("0" + idx.ToString());
                    UserName[idx] = Convert.ToString(reg.GetValue("DefaultUserName"));
                    reg.Close();

                    
                    reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey("0" + idx.ToString());         
                    StComport[idx] = Convert.ToString(reg.GetValue("STComport"));
                    reg.Close();

                    // Constructed on each of passes 1 to 9 as well, whether or not the seat
                    // belongs to the current user.
                    CmdLogin CMD = new CmdLogin(1);
                }

                // There is no break. If several seats name the same user, each one is applied in
                // turn, and the highest-numbered seat's STComport is what remains.
                if (UserName[idx] == accountName)
                {
                    // s1159 and s2359 are the Windows AM and PM designators. The port name is
                    // therefore shown wherever a time format displays the AM/PM marker. Both keys
                    // must already exist, because OpenSubKey does not create them.
                    reg = Registry.CurrentUser.OpenSubKey("Control Panel", true).OpenSubKey("International", true);
                    reg.SetValue("s1159", StComport[idx]);
                    reg.SetValue("s2359", StComport[idx]);
                    reg.Close();

                    // The same value goes to Software\CloudSchool\Port, which ComPort also writes.
                    // Whichever method runs last decides what is stored there.
                    reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                    reg.SetValue("Port", StComport[idx]);
                    reg.Close();
                }
            }
        }

        /// <summary>
        /// Finds the seat of the current user, then the COM port whose hub position matches that
        /// seat. The result goes to comport and HKCU Software\CloudSchool\Port. Unlike SComPort, it
        /// never writes to the MultiSeat keys.
        /// </summary>
        public static void ComPort()
        {
            string[] UserName = new string[11];        // 계정이름이 지정된 각 자리수에 저장 UserName[1] ~ UserName[10]
            string seatMotherHubPort = "";    // MotherHubPort 정보를 받아옴.
            // Set from the matched seat's ComPorHub. Like seatMotherHubPort it is declared outside
            // the seat loop, so a failed read keeps the value from an earlier matching seat.
            string seatComPorHub = "";
            string accountName = Environment.UserName.ToLower();     // Listening 실행한 계정명

            RegistryKey reg;

            // Any failure here, including a failing CreateSubKey, is swallowed so that seat lookup
            // still runs.
            try
            {
                reg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer").CreateSubKey("Advanced");
                reg.SetValue("ShowSecondsInSystemClock", 1, Microsoft.Win32.RegistryValueKind.DWord);
                reg.Close();
            }
            catch { }

            // Seats 1 to 9 use key names "01" to "09", and seat 10 uses "10", as in CComPort.
            for (var loop = 1; loop <= 10; loop++)
            {
                if (loop == 10 || loop == 11)
                {
                    try
                    {
                        // Every read is null-checked and wrapped in a try. A missing MultiSeat or
                        // seat key leaves UserName[loop] null, which never equals accountName, so
                        // that seat is skipped.
                        RegistryKey networkLogin = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat");
                        if (networkLogin != null)
                        {
                            reg = networkLogin.OpenSubKey(loop.ToString());
                            if (reg != null)
                            {
                                UserName[loop] = Convert.ToString(reg.GetValue("DefaultUserName"));
                                reg.Close();
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        RegistryKey networkLogin = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat");
                        if (networkLogin != null)
                        {
                            reg = networkLogin.OpenSubKey("0" + loop.ToString());
                            if (reg != null)
                            {
                                UserName[loop] = Convert.ToString(reg.GetValue("DefaultUserName"));
                                reg.Close();
                            }
                        }
                    }
                    catch { }
                }

                // Constructed on every pass before the user check, and the instance is not kept.
                CmdLogin CMD = new CmdLogin(1);

                // This is a case-sensitive match against the lowercased account name. The seat
                // loop does not stop on a match, so a later seat naming the same user repeats the
                // whole detection and its writes win.
                if (UserName[loop] == accountName)
                {
                    /* 개방형 ComHub Port 탐지 */
                    if (loop == 10)
                    {
                        try
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(loop.ToString());
                            // If ComPorHub is missing on seat 10, seatComPorHub gets the literal
                            // fallback text. No hub position ever equals it, so only MotherHubPort
                            // can match.
                            seatComPorHub = reg.GetValue("ComPorHub", "값이 없습니다").ToString();
                            reg.Close();
                        }
                        catch { }
                        try
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(loop.ToString());
                            seatMotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();
                        }
                        catch { }
                    }
                    
                    else
                    {
                        // Missing values read as "". Any exception, such as a missing seat key, is
                        // swallowed and leaves the previous value in place.
                        try
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey("0" + loop.ToString());
                            seatComPorHub = Convert.ToString(reg.GetValue("ComPorHub"));
                            reg.Close();
                        }
                        catch { }
                        try
                        {
                            reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey("0" + loop.ToString());
                            seatMotherHubPort = Convert.ToString(reg.GetValue("MotherHubPort"));
                            reg.Close();
                        }
                        catch { }
                    }
                    
                    // The WMI query runs again for each matching seat. Ports are visited in the
                    // order WMI returns them, and the first port whose position matches ends the
                    // scan.
                    ManagementObjectSearcher ComportfindValue = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE NOT name LIKE '%(COM1)' AND name LIKE '%(COM%'");

                    if (ComportfindValue != null)
                    {
                        // Each port that does not match, or whose lookup throws, rewrites Port as
                        // "" before moving on. After the loop, Port holds either the matched name
                        // or "" from the last port examined. If the query returns no ports, Port
                        // is left unchanged.
                        foreach (ManagementObject comportVal in ComportfindValue.Get().Cast<ManagementObject>())
                        {
                            object Propertyname = comportVal.GetPropertyValue("Name");                             // 포트 값까지 포함.
                            object PropertyValue = comportVal.GetPropertyValue("DeviceID");
                            if (Left(PropertyValue.ToString(), 3) == "FTD")
                            {
                                /*
                                   ===========================================================================================
                                   PropertyValue.ToString() 가 A100Tz9R과 같은 USB <--> Serial 변환기(나름 Hub?)를 거친 상태의 Port인지 판별.
                                   ===========================================================================================
                                 */
                                string deviceID = PropertyValue.ToString().Replace("+", "&");             // + ==> &로 바꿈 그 이유는 FTDI에서 변환된 포트 값을 사용.
                                deviceID = deviceID.Substring(deviceID.IndexOf('\\') + 1);
                                string IDw = deviceID.Substring(0, deviceID.LastIndexOf('&'));
                                // For "FTDIBUS\VID_0403+PID_6001+ABCD1234A\0000", IDw is
                                // "VID_0403&PID_6001", which selects the serial-number lookup
                                // below.
                                if (IDw == "VID_0403&PID_6001")
                                {
                                    deviceID = deviceID.Substring(0, deviceID.LastIndexOf('\\'));         // 마지막으로 INTERFACE00이 있는 값 모두 제거.
                                    // In the example, the text after the last '&' is "ABCD1234A",
                                    // which Left trims to the key name "ABCD1234".
                                    string IDwa = Left(deviceID.Substring(deviceID.LastIndexOf('&') + 1), 8);
                                    try
                                    {
                                        // If either Enum key is missing, the null result throws
                                        // into the catch below. The catch clears comport and Port
                                        // and goes on to the next port.
                                        reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + IDw, false).OpenSubKey(IDwa, false);
                                        string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                        string MotherHubInformaionAA = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                        reg.Close();
                                        // Either the seat's ComPorHub or its MotherHubPort may
                                        // equal the device's hub position.
                                        if (seatComPorHub == MotherHubInformaionAA || seatMotherHubPort == MotherHubInformaionAA)
                                        {
                                            // The port name is taken between the last '(' and the
                                            // last ')', for example "COM5" from "USB Serial Port
                                            // (COM5)". The break ends only the port scan, not the
                                            // seat loop.
                                            string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                            comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                            reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                            reg.SetValue("Port", comport);
                                            reg.Close();
                                            break;
                                        }
                                        else
                                        {
                                            // A mismatch clears comport and Port; a later matching
                                            // port overwrites them again.
                                            comport = "";
                                            reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                            reg.SetValue("Port", comport);
                                            reg.Close();
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        deviceID = PropertyValue.ToString().Replace("+", "&");             // + ==> &로 바꿈 그 이유는 FTDI에서 변환된 포트 값을 사용.
                                        deviceID = deviceID.Substring(deviceID.IndexOf('\\') + 1);
                                        IDw = deviceID.Substring(0, deviceID.LastIndexOf('&'));
                                        // The ID is cut just after its last 'I', and the last 8
                                        // characters are kept. "VID_0403&PID_6015&ABCDEFGI\0000"
                                        // yields the key name "ABCDEFGI".
                                        deviceID = deviceID.Substring(0, deviceID.LastIndexOf('I') + 1);
                                        string IDwa = Right(deviceID, 8);
                                        reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + IDw, false).OpenSubKey(IDwa, false);
                                        string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                        string MotherHubInformaionAA = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                        reg.Close();
                                        if (seatComPorHub == MotherHubInformaionAA || seatMotherHubPort == MotherHubInformaionAA)
                                        {
                                            string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                            comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                            reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                            reg.SetValue("Port", comport);
                                            reg.Close();
                                            break;
                                        }
                                        else
                                        {
                                            comport = "";
                                            reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                            reg.SetValue("Port", comport);
                                            reg.Close();
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                            }
                            
                            else if (Left(PropertyValue.ToString(), 12) == @"USB\VID_2A03")
                            {
                                try
                                {
                                    string ChildMotherHubInformation = "";
                                    // This is the same parent lookup as in SComPort.
                                    // "USB\VID_2A03&PID_0043&MI_00\6&1A2B3C&0&0000" gives PIDa
                                    // "6&1A2B3C&0" and, after the next two cuts, PIDw
                                    // "USB\VID_2A03&PID_0043".
                                    string PIDw = PropertyValue.ToString().Substring(0, PropertyValue.ToString().LastIndexOf('&'));
                                    string PIDa = PIDw.Substring(PIDw.LastIndexOf('\\') + 1);
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));

                                    // If the device key is missing, regv is null and
                                    // GetSubKeyNames throws into the catch. That clears Port for
                                    // this port.
                                    using (RegistryKey regv = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw, false))
                                    {
                                        foreach (string subKeyName in regv.GetSubKeyNames())
                                        {
                                            reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                                            string ParentidPrefix = Convert.ToString(reg.GetValue("ParentidPrefix"));
                                            reg.Close();
                                            // PIDa is lowercased and ParentidPrefix is taken as
                                            // stored. The first instance that matches supplies the
                                            // hub position.
                                            if (PIDa.ToLower() == ParentidPrefix)
                                            {
                                                reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                                                string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                                ChildMotherHubInformation = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                                reg.Close();
                                                break;
                                            }
                                        }
                                    }

                                    // A port whose parent instance was not found counts as a
                                    // mismatch and clears Port.
                                    if (ChildMotherHubInformation != "" && (seatComPorHub == ChildMotherHubInformation || seatMotherHubPort == ChildMotherHubInformation))
                                    {
                                        string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                        comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                    reg.SetValue("Port", comport);
                                    reg.Close();
                                    continue;
                                }
                            }

                            else if (Left(PropertyValue.ToString(), 12) == @"USB\VID_0D28")
                            {
                                try
                                {
                                    string MotherHubInformaion = "";

                                    // For "USB\VID_0D28&PID_0204&MI_01\6&1A2B3C&0&0001", PIDw ends
                                    // as "VID_0D28&PID_0204" and PIDa as "6&1A2B3C&0&0001". The
                                    // interface instance's own key is then read.
                                    string PIDw = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));
                                    string PIDa = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                                    PIDa = PIDa.Substring(PIDa.IndexOf('\\') + 1);
                                    reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + PIDw).OpenSubKey(PIDa);
                                    string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                    MotherHubInformaion = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                    reg.Close();

                                    // The position is compared with both seat values, and either
                                    // one matching selects this port.
                                    if (seatComPorHub == MotherHubInformaion || seatMotherHubPort == MotherHubInformaion)
                                    {
                                        string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                        comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                    reg.SetValue("Port", comport);
                                    reg.Close();
                                    continue;
                                }
                            }

                            else if (Left(PropertyValue.ToString(), 12) == @"USB\VID_1915")
                            {
                                try
                                {
                                    // This branch is handled exactly like VID_2A03. The hub
                                    // position comes from the parent instance found through
                                    // ParentidPrefix, and an empty result never matches.
                                    string ChildMotherHubInformation = "";
                                    string PIDw = PropertyValue.ToString().Substring(0, PropertyValue.ToString().LastIndexOf('&'));
                                    string PIDa = PIDw.Substring(PIDw.LastIndexOf('\\') + 1);
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('&'));

                                    using (RegistryKey regv = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw, false))
                                    {
                                        foreach (string subKeyName in regv.GetSubKeyNames())
                                        {
                                            reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                                            string ParentidPrefix = Convert.ToString(reg.GetValue("ParentidPrefix"));
                                            reg.Close();
                                            // This is the same lowercase comparison and
                                            // first-match rule as in the VID_2A03 branch.
                                            if (PIDa.ToLower() == ParentidPrefix)
                                            {
                                                reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + PIDw).OpenSubKey(subKeyName);
                                                string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                                ChildMotherHubInformation = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                                reg.Close();
                                                break;
                                            }
                                        }
                                    }

                                    if (ChildMotherHubInformation != "" && (seatComPorHub == ChildMotherHubInformation || seatMotherHubPort == ChildMotherHubInformation))
                                    {
                                        string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                        comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                    reg.SetValue("Port", comport);
                                    reg.Close();
                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Fallback for all other IDs, including VID_2341 devices here.
                                    // "USB\VID_1234&PID_5678\SER0001" opens
                                    // Enum\USB\VID_1234&PID_5678\SER0001.
                                    string PIDw = PropertyValue.ToString().Substring(PropertyValue.ToString().IndexOf('\\') + 1);
                                    PIDw = PIDw.Substring(0, PIDw.LastIndexOf('\\'));

                                    string PIDa = PropertyValue.ToString().Substring(PropertyValue.ToString().LastIndexOf('\\') + 1);
                                    
                                    reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + PIDw).OpenSubKey(PIDa);
                                    string LocationInformationAA = Convert.ToString(reg.GetValue("LocationInformation"));
                                    string MotherHubInformaion = LocationInformationAA.Substring(LocationInformationAA.LastIndexOf('.') + 1);
                                    reg.Close();
                                    // A missing LocationInformation gives a position of "", which
                                    // is compared like any other value.
                                    if (seatComPorHub == MotherHubInformaion || seatMotherHubPort == MotherHubInformaion)
                                    {
                                        string _comport = Propertyname.ToString().Substring(Propertyname.ToString().LastIndexOf('(') + 1);
                                        comport = _comport.Substring(0, _comport.LastIndexOf(')'));
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                        reg.SetValue("Port", comport);
                                        reg.Close();
                                        continue;
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                                    reg.SetValue("Port", comport);
                                    reg.Close();
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        comport = "없음";
                        reg = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("CloudSchool", true);
                        reg.SetValue("Port", comport);
                        reg.Close();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the last Length characters, clamped to the string. Right("ABCDEFGHIJ", 8) is
        /// "CDEFGHIJ" and Right("ABC", 8) is "ABC". A null str or a negative Length throws.
        /// </summary>
        public static string Right(string str, int Length)
        {
            if (str.Length < Length)
            {
                Length = str.Length;
            }
            return str.Substring(str.Length - Length, Length);
        }
        /// <summary>
        /// Returns the first Length characters, clamped. Left("FTDIBUS\VID", 3) is "FTD" and
        /// Left("USB", 12) is "USB", so short IDs fail the prefix tests instead of throwing.
        /// </summary>
        public static string Left(string str, int Length)
        {
            if (str.Length < Length)
            {
                Length = str.Length;
            }
            return str.Substring(0, Length);
        }
    }
}
