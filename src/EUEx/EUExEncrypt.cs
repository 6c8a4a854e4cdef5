/*
 * Decodes a file into text. fileDecode reads the whole file and derives a payload length and the
 * file's name without extension. startDecode turns those into two digests through the MD5 helper,
 * builds a key from the second one and runs the UtilDecode RC4 routine over the payload. The
 * result is the decoded bytes read as UTF-8, or null when the file cannot be opened.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TelmeTia.Utilities;
using TelmeTia.Platform;
using System.IO;

//namespace name == plugin namespace
namespace TelmeTia.EUEx
{
    public class EUExEncrypt : EUExBase
    {
        /// <summary>
        /// Size in bytes of each digest.
        /// </summary>
        static int OS_MD5_KEY_LEN_MAX = 16;
        static string OS_MD5_STR = "Sample Safe Guard";

        public EUExEncrypt()
        {
         
        }

        public async static Task<string> fileDecode(string filePath)
        {
            string actualPath = FileSystem.GetActualPath(filePath);

            Stream _stream = null;
            try
            {
                _stream = await FileSystem.FileOpen(actualPath, Windows.Storage.FileAccessMode.Read);
            }
            catch (Exception ex)
            {
                return null;
            }

            // Disposed on every way out, a failed read or decode too.
            using Stream openStream = _stream;
            long length = _stream.Length;
            int _length = Convert.ToInt32(length);
            // The payload length leaves out the length of OS_MD5_STR plus 256 bytes: a 1,000-byte
            // file gives 1,000 - 17 - 256 = 727. Files under 273 bytes give a negative length, and
            // allocating pData with it throws.
            int _fileLength = _length - OS_MD5_STR.Length - 256;

            // The payload length as decimal text, such as "727", is hashed as UTF-8 bytes.
            string llenstr = Convert.ToString(_fileLength);

            byte[] byteLlenstr = System.Text.Encoding.UTF8.GetBytes(llenstr);

            string fileName = System.IO.Path.GetFileNameWithoutExtension(actualPath);

            byte[] byteFileName = System.Text.Encoding.UTF8.GetBytes(fileName);

            byte[] _byte = new byte[_length];
            _stream.ReadExactly(_byte, 0, _length);

            string reString = startDecode(_byte, byteLlenstr, byteFileName, _fileLength);

            _stream.Dispose();

            return reString;
        }

        private static string startDecode(byte[] fileContent, byte[] byteLlenstr, byte[] byteFileName, int fileLength)
        {

            // The first digest covers the length text and then the file name; its second byte is
            // also passed to RC4.
            MD5.MD5_Init();

            MD5.MD5_update(byteLlenstr, 0, byteLlenstr.Length);

            MD5.MD5_update(byteFileName, 0, byteFileName.Length);

            byte[] bmd1 = new byte[OS_MD5_KEY_LEN_MAX];
            bmd1 = MD5.MD5_final();


            // The second digest chains the first digest, the UtilDecode key and the file name, in
            // that order.
            MD5.MD5_Init();

            MD5.MD5_update(bmd1, 0, OS_MD5_KEY_LEN_MAX);


            String key = UtilDecode.KEY;
            byte[] keyStringByte = Encoding.UTF8.GetBytes(key);


            MD5.MD5_update(keyStringByte, 0, key.Length);
            MD5.MD5_update(byteFileName, 0, byteFileName.Length);


            byte[] bmd = new byte[OS_MD5_KEY_LEN_MAX];
            bmd = MD5.MD5_final();


            String s = "";
            // Each byte becomes lowercase hex without padding, so 0x0A gives "a" and 0xAB gives
            // "ab"; the key text is 16 to 32 characters long.
            for (int i = 0; i < bmd.Length; i++)
            {
                s += bmd[i].ToString("x");
            }

            byte[] @sbyte = Encoding.UTF8.GetBytes(s);


            byte[] m_sbox = new byte[256];

            byte[] pData = new byte[fileLength];

            UtilDecode.RC4_Init(@sbyte, ref m_sbox);
            UtilDecode.RC4(fileContent, bmd1[1], fileLength, ref pData, m_sbox);

            // Only the first fileLength bytes come out of RC4, and they are read as UTF-8.
            string asciiString = System.Text.Encoding.UTF8.GetString(pData, 0, pData.Length);
            return asciiString;
        }
    }
}
