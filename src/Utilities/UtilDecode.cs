using System;

namespace TelmeTia.Utilities
{
    /// <summary>
    /// The obfuscated-page decoder that EUExEncrypt.fileDecode calls. Its key and cipher are not part of this
    /// source: every member refuses, so obfuscated pages stay unreadable.
    /// </summary>
    public static class UtilDecode
    {
        public static string KEY
        {
            get { throw new NotSupportedException("The obfuscated-page decoder is not available."); }
        }

        public static void RC4_Init(byte[] key, ref byte[] sbox)
        {
            throw new NotSupportedException("The obfuscated-page decoder is not available.");
        }

        public static void RC4(byte[] data, int offset, int length, ref byte[] output, byte[] sbox)
        {
            throw new NotSupportedException("The obfuscated-page decoder is not available.");
        }
    }
}
