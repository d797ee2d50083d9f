/*
 * Extension methods that convert between plain strings and SecureString in both directions.
 */
using System;
using System.Security;

namespace ObteTia.Helpers
{
    public static class SecureStringExtension
    {
        public static SecureString ConvertToSecureString(this string input)
        {
            SecureString secureString = new SecureString();
            // A null input throws here, and an empty one yields an empty SecureString.
            if (input.Length > 0)
            {
                foreach (var letter in input.ToCharArray())
                {
                    secureString.AppendChar(letter);
                }
            }
            return secureString;
        }

        public static string ConvertToString(this SecureString secureString)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Zeroes the unmanaged copy before freeing it, even if building the managed string
                // fails. The returned string itself stays in managed memory.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
    }
}
