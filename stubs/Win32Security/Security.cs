// Replaces the outside library Microsoft.Win32.Security (Win32 registry key security), which no
// registry serves and whose Windows calls Mono lacks. Only the members settings.cs calls: keys are
// opened through Microsoft.Win32.Registry, and each key's access-control entries are kept here.
using System;
using System.Collections;
using Microsoft.Win32;

namespace Microsoft.Win32.Security
{
    public enum SECURITY_INFORMATION { DACL_SECURITY_INFORMATION = 4 }

    [Flags]
    public enum AccessType { WRITE_OWNER = 0x80000, GENERIC_ALL = 0x10000000 }

    [Flags]
    public enum AceFlags { OBJECT_INHERIT_ACE = 1, CONTAINER_INHERIT_ACE = 2 }

    public class Win32Consts
    {
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
    }

    public class Win32
    {
        private static Hashtable openKeys = new Hashtable();
        private static int lastHandle = 0;

        /// <summary>
        /// Opens a key below HKEY_CURRENT_USER; answers 0, or 2 when the key doesn't exist.
        /// </summary>
        public static int RegOpenKey(IntPtr hKey, string subKey, out IntPtr result)
        {
            result = IntPtr.Zero;
            // Any root but HKEY_CURRENT_USER gives 6 in this stub, while Win32 RegOpenKey also
            // opens keys under the other predefined roots.
            if (hKey != Win32Consts.HKEY_CURRENT_USER)
                return 6;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey, true);
            if (key == null)
                return 2;
            lock (openKeys)
            {
                lastHandle++;
                result = new IntPtr(lastHandle);
                openKeys[result] = key;
            }
            return 0;
        }

        public static int RegCloseKey(IntPtr hKey)
        {
            RegistryKey key = getKey(hKey);
            if (key == null)
                return 6;
            lock (openKeys)
            {
                openKeys.Remove(hKey);
            }
            key.Close();
            return 0;
        }

        internal static RegistryKey getKey(IntPtr hKey)
        {
            lock (openKeys)
            {
                return (RegistryKey)openKeys[hKey];
            }
        }
    }

    public class Sid
    {
        private string accountName;

        public Sid(string name)
        {
            accountName = name;
        }

        public string AccountName
        {
            get { return accountName; }
        }
    }

    public class Ace
    {
        private Sid sid;
        private AccessType accessType;
        private AceFlags flags;

        public Ace(Sid sid, AccessType accessType, AceFlags flags)
        {
            this.sid = sid;
            this.accessType = accessType;
            this.flags = flags;
        }

        public Sid Sid
        {
            get { return sid; }
        }
    }

    public class AceAccessAllowed : Ace
    {
        public AceAccessAllowed(Sid sid, AccessType accessType, AceFlags flags)
            : base(sid, accessType, flags)
        {
        }
    }

    public class Dacl
    {
        private ArrayList aces;

        public Dacl(ArrayList aces)
        {
            this.aces = aces;
        }

        public int AceCount
        {
            get { return aces.Count; }
        }

        public Ace GetAce(int index)
        {
            return (Ace)aces[index];
        }

        public void AddAce(Ace ace)
        {
            aces.Add(ace);
        }

        public void RemoveAces(Sid sid)
        {
            for (int i = aces.Count - 1; i >= 0; i--)
            {
                if (((Ace)aces[i]).Sid.AccountName == sid.AccountName)
                    aces.RemoveAt(i);
            }
        }
    }

    public class SecurityDescriptor : IDisposable
    {
        // key name -> its access-control entries, for as long as the process runs
        private static Hashtable keyAces = new Hashtable();
        private Dacl dacl;

        private SecurityDescriptor(Dacl dacl)
        {
            this.dacl = dacl;
        }

        public static SecurityDescriptor GetRegistryKeySecurity(IntPtr hKey, SECURITY_INFORMATION info)
        {
            RegistryKey key = Win32.getKey(hKey);
            if (key == null)
                throw new ArgumentException("The key is not open.");
            lock (keyAces)
            {
                ArrayList aces = (ArrayList)keyAces[key.Name];
                return new SecurityDescriptor(new Dacl(aces == null ? new ArrayList() : (ArrayList)aces.Clone()));
            }
        }

        public Dacl Dacl
        {
            get { return dacl; }
        }

        public void SetDacl(Dacl dacl)
        {
            this.dacl = dacl;
        }

        public void SetRegistryKeySecurity(IntPtr hKey, SECURITY_INFORMATION info)
        {
            RegistryKey key = Win32.getKey(hKey);
            if (key == null)
                throw new ArgumentException("The key is not open.");
            ArrayList aces = new ArrayList();
            for (int i = 0; i < dacl.AceCount; i++)
                aces.Add(dacl.GetAce(i));
            lock (keyAces)
            {
                // Kept only in this process's memory, unlike Win32, which writes the key's
                // security into the registry so that it outlasts the process.
                keyAces[key.Name] = aces;
            }
        }

        public void Dispose()
        {
        }
    }
}
