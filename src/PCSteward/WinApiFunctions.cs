using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace PCSteward
{
    static class WinApiFunctions
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;

        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle NativeCreateFile(string fileName, uint desiredAccess, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// kernel32's CreateFile, with the access given as FileAccess. FileShare and FileMode have
        /// the values that CreateFile takes, so they pass as they are.
        /// </summary>
        public static SafeFileHandle CreateFile(string fileName, FileAccess access, FileShare share, IntPtr securityAttributes, FileMode mode, uint flags, IntPtr templateFile)
        {
            uint desiredAccess = 0;
            if ((access & FileAccess.Read) != 0) desiredAccess |= GENERIC_READ;
            if ((access & FileAccess.Write) != 0) desiredAccess |= GENERIC_WRITE;
            return NativeCreateFile(fileName, desiredAccess, share, securityAttributes, mode, flags, templateFile);
        }
    }
}
