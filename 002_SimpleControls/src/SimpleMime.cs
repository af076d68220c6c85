/*
 * Guesses a MIME type in two independent ways. GetMimeFromFile sniffs the first 256 bytes through
 * the Windows urlmon FindMimeFromData call. FindMimeFromExt looks an extension up under the
 * Content Type keys of the registry. Both fall back to application/octet-stream when the lookup
 * throws.
 */
using System;
using System.Runtime.InteropServices;

namespace SimpleControls
{
    public class SimpleMime
    {
        private const string MimeOctetStream = "application/octet-stream";

        /// <summary>
        /// ppwzMimeOut is marshaled as an IntPtr so the caller can copy the string and then free
        /// the native buffer itself.
        /// </summary>
        [DllImport("urlmon.dll", CharSet = CharSet.Auto)]
        private static extern UInt32 FindMimeFromData(
            IntPtr pBC,
            [MarshalAs(UnmanagedType.LPStr)] string pwzUrl,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer,
            UInt32 cbSize,
            [MarshalAs(UnmanagedType.LPStr)] string pwzMimeProposed,
            UInt32 dwMimeFlags,
            out IntPtr ppwzMimeOut,
            UInt32 dwReserverd
        );

        public static string GetMimeFromFile(string fileName)
        {
            // ファイルチェック
            if (!System.IO.File.Exists(fileName))
            {
                // A missing file throws here, outside the try, so it is not turned into the
                // octet-stream fallback.
                throw new System.IO.FileNotFoundException(fileName + " not found");
            }

            // The buffer always holds 256 bytes. A 100-byte file fills bytes 0 to 99, leaves 100
            // to 255 as zero, and all 256 bytes are still passed as cbSize.
            byte[] buffer = new byte[256];
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                if (fs.Length >= 256)
                {
                    fs.Read(buffer, 0, 256);
                }
                else
                {
                    fs.Read(buffer, 0, (int)fs.Length);
                }
            }
            try
            {
                IntPtr mimetype;
                FindMimeFromData(IntPtr.Zero, null, buffer, 256, null, 0, out mimetype, 0);
                string mime = Marshal.PtrToStringUni(mimetype);
                // The string is copied into managed memory first; only then is the native memory
                // released with FreeCoTaskMem.
                Marshal.FreeCoTaskMem(mimetype);

                return mime;
            }
            catch
            {
                // Any exception from the native call or from marshaling yields the generic type.
                return MimeOctetStream;
            }
        }

        public static string FindMimeFromExt(string ext)
        {
            string retContentType = MimeOctetStream;
            try
            {
                // Lowercased because string.Equals against each Extension value is ordinal and
                // case-sensitive. A missing or non-string value never matches.
                string extension = ext.ToLower();

                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type"))
                {
                    foreach (string name in rk.GetSubKeyNames())
                    {
                        using (Microsoft.Win32.RegistryKey key = rk.OpenSubKey(name))
                        {
                            if (extension.Equals(key.GetValue("Extension")))
                            {
                                // The subkey name is itself the content type, and the first match
                                // wins.
                                retContentType = name;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Still octet-stream if the registry key is missing, ext is null, or no subkey
            // matches.
            return retContentType;
        }
    }
}
