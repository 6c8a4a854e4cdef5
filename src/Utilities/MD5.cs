/*
 * Computes MD5 digests in two ways. The first is a single running digest shared by the whole
 * process: call MD5_Init, then MD5_update any number of times, then MD5_final. The second is a
 * one-shot lowercase hex digest of a string's UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace TelmeTia.Utilities
{
    /// <summary>
    /// MD5 digests: a running digest (MD5_Init, MD5_update, MD5_final) and the hex digest of a string.
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// Null until MD5_Init runs, so MD5_update or MD5_final before it throws; all callers share
        /// this one instance, so runs that interleave mix their data.
        /// </summary>
        static IncrementalHash running;

        public static void MD5_Init()
        {
            running = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
        }

        public static void MD5_update(byte[] data, int offset, int length)
        {
            running.AppendData(data, offset, length);
        }

        // 返回16字节摘要
        public static byte[] MD5_final()
        {
            // GetHashAndReset clears the state, so a new run can start with MD5_update without
            // another MD5_Init.
            return running.GetHashAndReset();
        }

        // 小写十六进制摘要
        public static string GetMd5String(string text)
        {
            byte[] digest = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            foreach (byte b in digest)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
