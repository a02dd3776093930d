/*
 * Pairs an unmanaged target handle with its owning Platform and copies build files onto that
 * target. Sync joins the target base directory with each entry's file name and creates any missing
 * parent directories, at most once per parent each pass. It then copies the file when forced or
 * when NeedsToCopyFile asks for it, logging each outcome through the build settings.
 * InitializeSyncing empties the directory cache so a new pass checks directories again. A
 * process-wide map from IPv4 addresses to names, read from the system hosts file when the first
 * target is built, lets address strings be shown as host names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Net;
using System.Net.Sockets;

namespace ConsoleInterface
{
    /// <summary>
    /// Represents a handle to an unmanaged target object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TargetHandle
    {
        /// <summary>
        /// Sequential layout with this single pointer field lets the struct be passed to native
        /// code as a bare pointer.
        /// </summary>
        public IntPtr mHandle;

        public TargetHandle(IntPtr Handle)
        {
            mHandle = Handle;
        }

        /// <summary>
        /// Cast ourselves to our unmanaged pointer
        /// </summary>
        public static unsafe implicit operator void*(TargetHandle Handle)
        {
            // Lets a handle be passed directly wherever unsafe code expects a void pointer.
            return Handle.mHandle.ToPointer();
        }
    }

    public partial class PlatformTarget
    {
        private Platform mOwner;
        private TTYOutputDelegate mTTYCallback;
        private CrashCallbackDelegate mCrashCallback;
        /// <summary>
        /// Key and value are the same path. It serves as a set of parent directories already
        /// created in the current pass.
        /// </summary>
        private Dictionary<string, string> ExistingDirectories;
        private TargetHandle mHandle;
        internal TargetHandle Handle
        {
            get
            {
                return mHandle;
            }
        }

        public Platform ParentPlatform
        {
            get
            {
                return mOwner;
            }
        }

        public PlatformTarget(TargetHandle Handle, Platform Owner)
        {
            if(Owner == null)
            {
                throw new ArgumentNullException("Owner");
            }            
            mOwner = Owner;
            mHandle = Handle;
            ExistingDirectories = new Dictionary<string, string>();
            // The flag is static and set at the start of parsing, so only the first target
            // constructed reads the hosts file.
            if(!mHasParsedHosts)
            {
                ParseHostsFile();
            }
        }

        public bool MakeDirectoryHierarchy(string DirectoryHierarchy)
        {
            //  Make the parent if it doesn't exist
            int LastSlash = DirectoryHierarchy.LastIndexOf("\\");
            // Builds parents first, so for "a\b\c" it makes "a", then "a\b", then "a\b\c". A slash
            // at index 0 or no slash ends the recursion.
            if(LastSlash > 0)
            {
                bool NoError = MakeDirectoryHierarchy(DirectoryHierarchy.Substring(0, LastSlash));
                if(!NoError)
                {
                    // The first failure ends the chain, so no deeper directory is attempted.
                    return NoError;
                }
            }

            // A trailing backslash is dropped, so "a\b\" is made as "a\b".
            if(DirectoryHierarchy.LastIndexOf("\\") == DirectoryHierarchy.Length - 1)
            {
                DirectoryHierarchy = DirectoryHierarchy.Substring(0, DirectoryHierarchy.Length - 1);
            }
            //  Now make this 
            return MakeDirectory(DirectoryHierarchy);
        }

        public void Sync(TOCSettings BuildSettings, TOCInfo Entry)
        {
            string RemotePath = Path.Combine(BuildSettings.TargetBaseDirectory, Entry.FileName);
            string RemoteParent = Path.GetDirectoryName(RemotePath);
            // A failed creation is not cached, so later entries under the same parent try again
            // and log again.
            if(!ExistingDirectories.ContainsKey(RemoteParent))
            {
                if(!MakeDirectoryHierarchy(RemoteParent))
                {
                    BuildSettings.WriteLine(Color.Orange, "Failed to create directory '{0}'", RemoteParent);
                }
                else
                {
                    ExistingDirectories[RemoteParent] = RemoteParent;
                }
            }

            // Force skips the NeedsToCopyFile check. NoSync turns the copy into a "Would copy"
            // line without touching the target.
            if(BuildSettings.Force || NeedsToCopyFile(Entry.FileName, RemotePath, false))
            {
                if(!BuildSettings.NoSync)
                {
                    BuildSettings.WriteLine(Color.Black, "Copying {0} to {1}: {2}", Entry.FileName, Name, RemotePath);
                    bool Success = false;
                    // Any exception from the copy is treated like a false result. It is logged as
                    // a failed copy and does not stop the rest of the sync.
                    try
                    {
                        Success = CopyFileToTarget(Entry.FileName, RemotePath);
                    }
                    catch(Exception)
                    {
                        Success = false;
                    }
                    if(!Success)
                    {
                        BuildSettings.WriteLine(Color.Red, "Failed copy: {0}: {1}", Name, RemotePath);
                    }
                }
                else
                {
                    BuildSettings.WriteLine(Color.Blue, "Would copy {0} to {1}: {2}", Entry.FileName, Name, RemotePath);
                }
            }
        }

        public void InitializeSyncing()
        {
            ExistingDirectories.Clear();
        }

        public override string ToString()
        {
            return Name;
        }


        #region IpAddr host file parsing/manipulation
        static bool mHasParsedHosts = false;
        static Dictionary<uint, string> mHosts = new Dictionary<uint, string>();
        /// <summary>
        /// Read the system hosts file and map each IPV4 addr (as uint32) to its host name
        /// </summary>
        private static void ParseHostsFile()
        {
            string[] Columns = null;
            IPAddress Addr = null;

            // Set before reading so that a missing or unreadable hosts file is not retried. The
            // error only reaches debug output.
            mHasParsedHosts = true;
            try
            {
                foreach (string Line in File.ReadAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers\\etc\\hosts")))
                {
                    // Only lines that begin with '#' count as comments. An indented comment line
                    // still splits into columns, but its first column "#" fails to parse as an
                    // address and is skipped.
                    if(Line.StartsWith("#") || Line.Length == 0)
                    {
                        continue;
                    }

                    Columns = Line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (Columns.Length >= 2)
                    {                        
                        // Only the first name after the address is kept, and later aliases are
                        // ignored. A repeated address overwrites the earlier line, so the last
                        // entry wins.
                        if (IPAddress.TryParse(Columns[0], out Addr) && Addr.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // The key is the four IPv4 address bytes read as a uint in machine
                            // byte order. ResolveIPFromHostFile builds its key the same way, so
                            // the two must stay in step. IPv6 entries are left out.
                            mHosts[BitConverter.ToUInt32(Addr.GetAddressBytes(), 0)] = Columns[1];
                        }
                    }
                }
            }
            catch (Exception E)
            {
                Debug.WriteLine(E.ToString());
            }
        }

        public static string ResolveIPFromHostFile(string IpAddr)
        {
            string HostName = null;
            IPAddress Addr = null;
            // Input that does not parse as IPv4, or has no hosts entry, is returned unchanged.
            if (IPAddress.TryParse(IpAddr, out Addr) && Addr.AddressFamily == AddressFamily.InterNetwork)
            {
                // The map stays empty until a PlatformTarget has been constructed, so before then
                // every input is returned unchanged.
                if (mHosts.TryGetValue(BitConverter.ToUInt32(Addr.GetAddressBytes(), 0), out HostName))
                {
                    IpAddr = HostName;
                }
            }
            return IpAddr;
        }
        #endregion
    }
}
