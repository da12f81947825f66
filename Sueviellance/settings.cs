/*
 * Keeps the application-wide settings (login, auto-run and auto-login flags, registration and
 * trial state, codec flag and a version number) and persists them through custom ISerializable
 * logic, with matching key lists in GetObjectData and the deserialization constructor. Setting
 * AutoRun to a new value rewrites the current user's Run registry key, after first replacing that
 * user's access entries on the key. Registration builds a hardware ID from a WMI processor record,
 * and registerHardware inserts it into a SQL Server register table when no row exists for it;
 * isCurrentVersion compares the local version with one read through DBAccess.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using CaptureDevice;
using Microsoft.Win32.Security;
using System.Management;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
namespace Sueviellance
{
    /// <summary>
    /// The formatter uses GetObjectData and the two-argument constructor, so each persisted field
    /// needs an entry in both.
    /// </summary>
    [Serializable()]
    public class settings : ISerializable
    {
        string userid;
        string password;
        bool autorun;
        bool autoLogin;
        bool registered;
        string registereduser;
        bool intallMailSent;
        bool codecsinstalled;
        /// <summary>
        /// Only the deserialization constructor changes this; the Version property has no setter.
        /// </summary>
        int version = 1;
        /// <summary>
        /// A new settings object starts in trial mode.
        /// </summary>
        bool trial=true;
        
        /// <summary>
        /// Persisted under the short key "cd" rather than the field name.
        /// </summary>
        public bool CodecInstalledfor2000
        {
            get
            {
                return codecsinstalled;
            }
            set
            {
                codecsinstalled = value;
            }
        }



        public string UserID
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged, so assigning the current value
        /// never touches the registry. Turning auto-run on also forces autoLogin to true, while
        /// turning it off leaves autoLogin as it was. The deserialization constructor assigns the
        /// autorun field directly, so loading settings never writes the registry.
        /// </summary>
        public bool AutoRun
        {
            get
            {
                return autorun;
            }
            set
            {
                if (value != autorun)
                {
                    autorun = value;
                    if (autorun)
                    {
                        autoLogin = true;
                    }
                    setRegistry();
                }


            }
        }

        public bool AutoLogin
        {
            get
            {
                return autoLogin;
            }
            set
            {
                autoLogin = value;
            }
        }

        public int Version
        {
            get
            {
                return version;
            }            
        }

        public bool TrialVersion
        {
            get
            {
                return trial;
            }
            set
            {
                trial = value;
            }
        }

        public string RegisteredUser
        {
            get
            {
                return registereduser;
            }
            set
            {
                registereduser = value;
            }
        }

        public bool RegisterSoftware
        {
            get
            {
                return registered;
            }
            set
            {
                registered = value;
            }
        }
        
        // Constructor
        public settings()
        {
           
        }

        //De-Serialization Constructor
        public settings(SerializationInfo info, StreamingContext ctxt)
        {
            // GetValue throws SerializationException for a missing key, so stored data lacking any
            // of these nine keys cannot be loaded.
            userid=(string)info.GetValue("userid", typeof(string));
            password = (string)info.GetValue("password", typeof(string));
            autorun = (Boolean)info.GetValue("autorun", typeof(Boolean));
            autoLogin = (Boolean)info.GetValue("autoLogin", typeof(Boolean));
            version = (int)info.GetValue("version", typeof(int));
            trial = (Boolean)info.GetValue("trial", typeof(Boolean));
            registereduser = (string)info.GetValue("registereduser", typeof(string));
            registered = (Boolean)info.GetValue("registered", typeof(Boolean));
            // Read from "cd", the same key GetObjectData writes for codecsinstalled.
            codecsinstalled = (Boolean)info.GetValue("cd", typeof(Boolean));
        }

        //Serialization function
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("userid", this.userid);
            info.AddValue("password", this.password);
            info.AddValue("autorun", this.autorun);
            info.AddValue("autoLogin", this.autoLogin);
            info.AddValue("version", this.version);
            info.AddValue("trial", this.trial);
            info.AddValue("registereduser", this.registereduser);
            info.AddValue("registered", this.registered);
            info.AddValue("cd", this.codecsinstalled);
        }
        /// <summary>
        /// Adds or removes the "WatchnCatch" value under
        /// HKCU\Software\Microsoft\Windows\CurrentVersion\Run according to autorun. Any exception,
        /// whether from the permission calls, a failed open or the value write, is caught and
        /// discarded, so the AutoRun setter returns normally even when the registry was not
        /// changed.
        /// </summary>
        private void setRegistry()
        {
            try
            {
                RegistryKey rk;
                // The USERNAME environment variable names the account whose access entries are
                // checked and rewritten on the Run key.
                string user= System.Environment.GetEnvironmentVariable("USERNAME");
                string keyname = @"Software\Microsoft\Windows\CurrentVersion\Run";
                TestRegistryKeyPermissions(keyname, user);
                // Grants the user full access on the key before it is opened for writing; if this
                // throws, the catch below skips the registry change.
                SetRegistryKeyPermissions(keyname, user);

                rk = Registry.CurrentUser;
                // Passing true requests write access, which SetValue and DeleteValue need.
                rk = rk.OpenSubKey(keyname, true);               
                
                if (autorun)
                {
                    // The value data is the full path of the running executable.
                    rk.SetValue("WatchnCatch", Application.ExecutablePath, RegistryValueKind.String);
                
                }
                else
                {
                    // Passing false suppresses the exception when the value does not exist, so
                    // disabling auto-run when no entry is present is harmless.
                    rk.DeleteValue("WatchnCatch", false);
                    
                }                
                rk.Close();
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Returns true when the database version is not greater than the local one: with local 1,
        /// a database value of 1 gives true and 2 gives false. Exceptions from DBAccess are not
        /// caught here.
        /// </summary>
        public bool isCurrentVersion()
        {
            DBAccess objDbAccess = new DBAccess();
            int currentVersion=  objDbAccess.getCurrentVersion(Keys.SoftwareID);
            if (currentVersion <= version)
                return true;
            return false;

        }



        /// <summary>
        /// Builds the hardware ID by appending Architecture, Manufacturer, Description and
        /// ProcessorId of a Win32_Processor instance, skipping null properties. The loop stops at
        /// the first instance that yields a non-empty string, so on machines with several processor
        /// entries only one contributes. With no usable instance the result is an empty string.
        /// </summary>
        public string getSystemData()
        {
            ManagementObjectSearcher searcher = null;
            ManagementObjectCollection collection = null;
            searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            collection = searcher.Get();
            string hardwareID="";
            foreach (ManagementObject mo in collection)
            {
                PropertyDataCollection properties = mo.Properties;
                foreach (PropertyData property in properties)
                {
                    // Prints every processor property to the console as name-value pairs; this has
                    // no effect on the returned ID.
                    Console.WriteLine("{0}-{1}", property.Name, property.Value);
                }
                if (mo["Architecture"] != null)
                    hardwareID = hardwareID + mo["Architecture"].ToString();
                if (mo["Manufacturer"] != null)
                    hardwareID = hardwareID + mo["Manufacturer"].ToString();
                if (mo["Description"] != null)
                    hardwareID = hardwareID + mo["Description"].ToString();
                if (mo["ProcessorId"] != null)
                    hardwareID = hardwareID + mo["ProcessorId"].ToString();
        


                if (hardwareID != "")
                    break;
            }
            return hardwareID;

           
        }

          public bool IsWindow2000()
          {
              try
              {
                  OperatingSystem osInfo = System.Environment.OSVersion;
                  // Version 5.0 is Windows 2000; 5.1 and later, or any other major version, return
                  // false.
                  if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 0)
                      return true;
                  return false;
              }
              catch (Exception)
              {
                  return false;
              
              }          
          
          }

        /// <summary>
        /// Returns true when the hardware ID is already registered or was just inserted, and false
        /// when the insert fails or anything else throws. The lookup, the server-time query and the
        /// insert all run on one connection opened from the "Register" connection string.
        /// </summary>
        public bool registerHardware()
        {
            try
            {
                string hardwareID = getSystemData();


                // If the configuration has no "Register" entry, this throws and the outer catch
                // makes the method return false.
                string connectionstring = ConfigurationManager.ConnectionStrings["Register"].ConnectionString;
                SqlConnection objSqlConnection = new SqlConnection(connectionstring);
                objSqlConnection.Open();

                string strQuery = "SELECT hardwareid FROM [register] where hardwareid=@hardid";
                bool createNewEntry = false;
                using (SqlCommand objSqlCommand = new SqlCommand(strQuery, objSqlConnection))
                {
                    objSqlCommand.Parameters.Add(new SqlParameter("@hardid", hardwareID));
                    SqlDataReader rdr = objSqlCommand.ExecuteReader();
                    // No matching row means this machine is not yet registered, so a new entry is
                    // created below.
                    if (rdr.Read() == false)
                    {
                        createNewEntry = true;

                    }

                    rdr.Close();
                    objSqlCommand.Dispose();
                }
                if(createNewEntry)
                {       

                    // Local time is only the fallback; it is replaced by the server's getdate()
                    // when that query succeeds, so the stored date normally comes from the
                    // database server's clock.
                    DateTime doiTime = DateTime.Now;
                    try
                    {
                        string doiquery = "SELECT getdate()[Current Datetime]";
                        using (SqlCommand objSqlCommand = new SqlCommand(doiquery, objSqlConnection))
                        {
                            SqlDataReader rdr = objSqlCommand.ExecuteReader();
                            while (rdr.Read())
                            {
                                doiTime = rdr.GetDateTime(0);

                            }

                            rdr.Close();
                            objSqlCommand.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    
                    // The insert runs inside a transaction so that a failure can be rolled back
                    // before returning false.
                    SqlTransaction trans = objSqlConnection.BeginTransaction();
                    
                        SqlParameter p1 = new SqlParameter("@hardid", hardwareID);
                        // New entries are recorded with the trial flag "y".
                        SqlParameter p2 = new SqlParameter("@trial", "y");
                        SqlParameter p3 = new SqlParameter("@doi",doiTime);


                        string query = "Insert into register([hardwareid],tiral,doi)VALUES" + " (@hardid,@trial,@doi)";
                        try
                        {
                            using (SqlCommand com = new SqlCommand(query, objSqlConnection))
                            {
                                com.Transaction = trans;
                                com.Parameters.Add(p1);
                                com.Parameters.Add(p2);
                                com.Parameters.Add(p3);
                                com.ExecuteNonQuery();
                            }
                            trans.Commit();
                            objSqlConnection.Close();
                            return true;
                            
                        }
                        catch (Exception e1)
                        {
                            trans.Rollback();
                            objSqlConnection.Close();
                            return false;
                        }
                    
                    
                }                

                // Reached when the hardware ID already exists; no insert is made.
                return true;
               

            }
            catch (Exception e)
            {
                
            }
            return false;
            
        }

        /// <summary>
        /// Returns true when the HKCU key's DACL holds at least one ACE whose account name equals
        /// userName. A key that cannot be opened, or any error while reading its security, gives
        /// false. After a successful open, the finally block closes the handle on every path,
        /// including the returns inside try.
        /// </summary>
        public bool TestRegistryKeyPermissions(string keyName, string userName)
        {
            nint hKey;

            // Open the key
            int result = Win32.RegOpenKey(Win32Consts.HKEY_CURRENT_USER,
                                  keyName, out hKey);

            if (result != 0)
                return false;


            try
            {
                // Get the key's security
                using (SecurityDescriptor sd =
                    SecurityDescriptor.GetRegistryKeySecurity(hKey,
                        SECURITY_INFORMATION.DACL_SECURITY_INFORMATION
                        ))
                {
                    // Get the DACL from the security descriptor
                    Dacl dacl = sd.Dacl;

                    // Iterate over the ACEs
                    return TestAcl(dacl, userName);
                }

            }
            catch
            {
                return false;
            }
            finally
            {
                // Close the opened key
                Win32.RegCloseKey(hKey);
            }

        }

        /// <summary>
        /// A linear scan over the ACEs using an exact, case-sensitive string match on the account
        /// name, so an entry is found only when the name is spelled identically.
        /// </summary>
        public static bool TestAcl(Dacl acl, string userName)
        {
            for (int i = 0; i < acl.AceCount; i++)
            {
                Ace ace = acl.GetAce(i);
                if (ace.Sid.AccountName == userName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the user's entries on the HKCU key with one allow entry granting GENERIC_ALL
        /// and WRITE_OWNER, with the container- and object-inherit flags set. There is no catch
        /// here, so failures propagate to the caller, while the finally block still closes the
        /// handle.
        /// </summary>
        public static void SetRegistryKeyPermissions(string keyName, string userName)
        {
            nint hKey;

            // Open the key
            int result = Win32.RegOpenKey(Win32Consts.HKEY_CURRENT_USER,
                                  keyName, out hKey);

            try
            {
                // Get the key's security
                using (SecurityDescriptor sd =
                    SecurityDescriptor.GetRegistryKeySecurity(hKey,
                        SECURITY_INFORMATION.DACL_SECURITY_INFORMATION
                        ))
                {
                    // Get the DACL from the security descriptor
                    Dacl dacl = sd.Dacl;

                    // Set rights for specified user
                    Sid sid = new Sid(userName);
                    // Existing entries for the user's SID are removed before the new one is added,
                    // so repeated calls do not pile up entries for the same account.
                    dacl.RemoveAces(sid);


                    AccessType rights = AccessType.GENERIC_ALL | AccessType.WRITE_OWNER;


                    dacl.AddAce(new AceAccessAllowed(sid, rights, AceFlags.CONTAINER_INHERIT_ACE |
                        AceFlags.OBJECT_INHERIT_ACE));
                    sd.SetDacl(dacl);
                    // Only the DACL is written back, because just DACL_SECURITY_INFORMATION is
                    // passed; owner, group and SACL stay as they were.
                    sd.SetRegistryKeySecurity(hKey, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
                }

            }

            finally
            {
                // Close the opened key
                Win32.RegCloseKey(hKey);
            }
        }
    
    }
}
