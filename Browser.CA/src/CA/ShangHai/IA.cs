/*
 * Drives a device through the native Cryp_api.dll functions: it opens the device, logs in with a
 * password, makes PKCS7 SHA1-RSA signatures, reads certificates and decrypts enveloped data, and
 * decodes certificate fields through decodecert.dll. One static handle and a login flag are shared
 * by every method, so signing, reading and decrypting use whatever handle Open, IsReady or
 * ValidatePassword last set. Public methods copy managed bytes into unmanaged buffers and call the
 * native function with an in/out length. They then copy the result back and free the buffers.
 * Nonzero native return codes become CAException, with a message looked up in an embedded XML
 * resource.
 */
using System;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Browser.CA.ShangHai
{
    public class IA
    {
        /// <summary>
        /// Capacity in bytes (4096) of each unmanaged buffer for signature and Base64 output;
        /// native calls receive it as the starting length and overwrite that length with the bytes
        /// actually written.
        /// </summary>
        const int maxBufferLen = 2048 * 2;

        //ALGORITHMS
        const uint CRYPT_ALGID_SHA1_RSA_PKCS = 0x000006;

        const uint SIGN_INCLUDE_CERT = 0x000002; // 基于PKCS7格式的签名，且该签名包含签名证书。

        #region DLLImports
        #region Crypt_OpenDevice
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_OpenDevice(out IntPtr phProv, StringBuilder pszContainer, StringBuilder pszProvider, uint dwProvType, uint dwFlags);
        #endregion Crypt_OpenDevice

        #region Crypt_CloseDevice
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_CloseDevice(IntPtr handle);
        #endregion Crypt_CloseDevice

        #region Crypt_Login
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_Login(IntPtr handle, StringBuilder password);
        #endregion Crypt_Login

        #region Crypt_Logout
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_Logout(IntPtr handle);
        #endregion Crypt_Logout

        #region Crypt_SignData
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_SignData(IntPtr handle,
            /* IN */ IntPtr pbData, uint cbData,
            uint dwSignAlgId, IntPtr signTime, uint dwFlags,
            /* OUT */IntPtr pbSignedData, ref uint pcbSignedData);
        #endregion Crypt_SignData

        #region Crypt_BinaryToBase64String
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_BinaryToBase64String(
            /* IN */ IntPtr pbBinary, uint cbBinary, uint dwFlags,
            /* OUT */ IntPtr pszString, ref uint pcchString);
        #endregion Crypt_BinaryToBase64String

        #region Crypt_ReadCert
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_ReadCert(IntPtr hProv, uint dwCertNum,
            //OUT
            IntPtr pbCert, ref uint pcbCert);
        #endregion Crypt_ReadCert

        #region Decode Cert
        /// <summary>
        /// The private GetCertInfo wrapper below discards this import's out pointer; callers supply
        /// their own info buffer and length instead.
        /// </summary>
        [DllImport("decodecert.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int GetCertInfo(uint certLen, IntPtr cert, int index, out IntPtr IntOutData, ref int infoLen, IntPtr info);
        #endregion Decode Cert

        #region Decrypt
        [DllImport("Cryp_api.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int Crypt_VerifyEnvelopedData(IntPtr hProv, IntPtr pbEnvelopedData, uint cbEnvelopedData, IntPtr pbEncedData, uint cbEncedData, IntPtr pbCert, uint cbCert, IntPtr pbData, ref uint pcbData);
        #endregion Decrypt

        #region FromBase64
        [DllImport("Cryp_api.dll", EntryPoint = "t12", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        static extern int FromBase64(IntPtr source, uint len, IntPtr dest, ref uint destLen);
        #endregion FromBase64
        #endregion DLLImports

        /// <summary>
        /// Single process-wide device handle shared by every method; IntPtr.Zero means no device is
        /// open.
        /// </summary>
        static IntPtr iaHandle = IntPtr.Zero;
        /// <summary>
        /// Set only after a successful Crypt_Login; Close and ValidatePassword read it to decide
        /// whether to log out first.
        /// </summary>
        static bool logined = false;
        static bool deviceOpened
        {
            get
            {
                return iaHandle != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Opens with empty container and provider names, provider type 1 and no flags; returns the
        /// native code, where 0 means success.
        /// </summary>
        static int OpenDevice(out IntPtr handle)
        {
            StringBuilder sb0 = new StringBuilder(string.Empty);
            return Crypt_OpenDevice(out handle, sb0, new StringBuilder(string.Empty), 1, 0);
        }
        static int Login(string password)
        {
            return Crypt_Login(iaHandle, new StringBuilder(password));
        }
        /// <summary>
        /// Probes for the device by closing any current session and opening again; on success the
        /// new handle stays open in iaHandle, so later sign or read calls use it.
        /// </summary>
        public static bool IsReady()
        {
            Close();
            return OpenDevice(out iaHandle) == 0;
        }
        /// <summary>
        /// Closing first releases any earlier handle before it is overwritten; a failed open raises
        /// CAException instead of returning a code.
        /// </summary>
        public static void Open()
        {
            Close();
            int retVal = OpenDevice(out iaHandle);
            if (retVal != 0)
            {
                ThrowException(retVal);
            }
        }
        /// <summary>
        /// Logout comes before closing because both use the same handle; zeroing iaHandle
        /// afterwards makes deviceOpened false, so a second Close skips Crypt_CloseDevice.
        /// </summary>
        public static void Close()
        {
            if (logined)
                Crypt_Logout(iaHandle);
            if (deviceOpened)
            {
                Crypt_CloseDevice(iaHandle);
                iaHandle = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Reuses an already open handle rather than reopening, ends any earlier login, then logs
        /// in; logined becomes true only when Crypt_Login returns 0, otherwise the code is thrown
        /// as CAException.
        /// </summary>
        public static void ValidatePassword(string password)
        {
            if (!deviceOpened)
            {
                int retVal = OpenDevice(out iaHandle);
                if (retVal != 0)
                {
                    ThrowException(retVal);
                }
            }
            if (logined)
                Crypt_Logout(iaHandle);
            int ret = Login(password);
            if (ret == 0)
            {
                logined = true;
            }
            else
            {
                ThrowException(ret);
            }
        }

        /// <summary>
        /// Every native failure in this class passes through here, tagging the exception with the
        /// raw code and CALoadType.IA.
        /// </summary>
        static void ThrowException(int errorCode)
        {
            throw new CAException(GetErrorMessage(errorCode), errorCode, CALoadType.IA);
        }

        static XmlDocument errorsXmlDocument = null;

        /// <summary>
        /// The XML resource is loaded on the first call and cached; the lookup selects the first
        /// Row whose code child equals the decimal code, e.g. Row[code='5'] for 5, and returns its
        /// message text, or an empty string when no row matches.
        /// </summary>
        public static string GetErrorMessage(int errorCode)
        {
            if (errorsXmlDocument == null)
            {
                errorsXmlDocument = new XmlDocument();
                errorsXmlDocument.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"RPAPCDeclaration.CA.IAErrors.xml"));
            }
            XmlNode xmlNode = errorsXmlDocument.DocumentElement.SelectSingleNode("Row[code='" + errorCode.ToString() + "']");
            if (xmlNode != null)
                return xmlNode["message"].InnerText;
            return string.Empty;
        }

        /// <summary>
        /// Signs the UTF-8 bytes of source and returns Base64 text; the unmanaged copy is handed to
        /// Sign, which frees it. lenSigned receives the binary signature length, not the Base64
        /// length.
        /// </summary>
        public static string SignString(string source, ref uint lenSigned)
        {
            byte[] bytes = UTF8.GetBytes(source);
            IntPtr pSource = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, pSource, bytes.Length);
            return Sign(pSource, bytes.Length, ref lenSigned);
        }
        /// <summary>
        /// string的签名，不返回字符串，返回字节流
        /// </summary>
        public static byte[] SignString2Bytes(string source, ref uint lenSigned)
        {
            // Unlike SignString, this method frees the source buffer itself because Sign2Bytes
            // leaves it alone, and it throws only after that free.
            byte[] bytes = UTF8.GetBytes(source);
            IntPtr pSource = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, pSource, bytes.Length);
            byte[] result;
            int ret = Sign2Bytes(pSource, bytes.Length, out result, ref lenSigned);
            Marshal.FreeHGlobal(pSource);
            if (ret != 0)
            {
                ThrowException(ret);
            }
            return result;
        }

        /// <summary>
        /// Produces a PKCS7 signature that embeds the signing certificate and passes no explicit
        /// signing time; signedLen is capacity in and signature length out.
        /// </summary>
        static int PKCS7(
          /* IN */ IntPtr source, uint len,
          /* OUT */ IntPtr signedData, ref uint signedLen)
        {
            return Crypt_SignData(iaHandle,
                /* IN */ source, len,
                CRYPT_ALGID_SHA1_RSA_PKCS, IntPtr.Zero, SIGN_INCLUDE_CERT,
                /* OUT */ signedData, ref signedLen);
        }

        /// <summary>
        /// Converts binary data to Base64 text; destLen works the same in/out way, capacity in and
        /// character count out.
        /// </summary>
        static int ToBase64(
            /* IN */ IntPtr source, uint len,
            /* OUT */ IntPtr dest, ref uint destLen)
        {
            return Crypt_BinaryToBase64String(source, len, 64, dest, ref destLen);
        }
        const int signLength = 436;
        /// <summary>公钥证书数据长度</summary>
        const int certLength = 1828;
        /// <summary>
        /// 返回的是字节流
        /// </summary>
        static int Sign2Bytes(IntPtr pSource, int length, out byte[] bytes, ref uint lenSigned)
        {
            // Returns the native code instead of throwing; on failure bytes is null and only the
            // signature buffer is freed, since pSource belongs to the caller.
            IntPtr pSigned = Marshal.AllocHGlobal(maxBufferLen);
            lenSigned = maxBufferLen;
            int ret = PKCS7(pSource, (uint)length, pSigned, ref lenSigned);
            if (ret!=0)
            {
                bytes = null;
                Marshal.FreeHGlobal(pSigned);
                return ret;
            }
            // lenSigned now holds the actual signature size, e.g. 1500 of the 4096 bytes reserved,
            // so exactly that many bytes are copied out.
            bytes = new byte[lenSigned];
            Marshal.Copy(pSigned, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(pSigned);
            
            return ret;
        }

        /// <summary>
        /// Takes ownership of pSource and frees it right after signing, before any error is thrown;
        /// the signature is then Base64-encoded into a second 4096-byte buffer.
        /// </summary>
        static string Sign(IntPtr pSource, int length, ref uint lenSigned)
        {
            IntPtr pSigned = Marshal.AllocHGlobal(maxBufferLen);
            lenSigned = maxBufferLen;
            int ret = PKCS7(pSource, (uint)length, pSigned, ref lenSigned);

            Marshal.FreeHGlobal(pSource);
            if (ret != 0)
            {
                ThrowException(ret);
            }

            IntPtr pB64 = Marshal.AllocHGlobal(maxBufferLen);
            uint b64Len = maxBufferLen;
            ret = ToBase64(pSigned, lenSigned, pB64, ref b64Len);

            Marshal.FreeHGlobal(pSigned);

            if (ret != 0)
            {
                ThrowException(ret);
            }

            // b64Len gives the exact character count, so the string is read by length rather than
            // up to a terminating zero.
            string result = Marshal.PtrToStringAnsi(pB64, (int)b64Len);

            Marshal.FreeHGlobal(pB64);

            return result;
        }
        /// <summary>
        /// Same as SignString but for raw bytes; Sign frees the unmanaged copy.
        /// </summary>
        public static string SignByte(byte[] source, ref uint lenSigned)
        {
            IntPtr pSource = Marshal.AllocHGlobal(source.Length);
            Marshal.Copy(source, 0, pSource, source.Length);
            return Sign(pSource, source.Length, ref lenSigned);
        }
        /// <summary>
        /// Reads certificate number certType from the open device into cert; certLen is capacity in
        /// and certificate size out.
        /// </summary>
        static int ReadCert(
          /* OUT */ IntPtr cert,
          uint certType, ref uint certLen)
        {
            return Crypt_ReadCert(iaHandle, /* certType */ certType,
              /* OUT */ cert, ref certLen);
        }
        /// <summary>
        /// Reads certificate 1 and certificate 2 into separate buffers. All detail fields are then
        /// decoded from certificate 1 using its length, len.
        /// </summary>
        public static AllCertInfo GetIAInfos()
        {
            AllCertInfo inf = new AllCertInfo();
             // len starts as the 2000-byte capacity and comes back as the certificate's size;
             // every GetCertDetail call below uses that size.
             uint len = 2000;
            IntPtr hCert = Marshal.AllocHGlobal((int)len);
            int ret = ReadCert(
              hCert, 1, ref len
              /* handle USER's cert */);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(hCert);
                ThrowException(ret);
            }
            // Certificate 1 is Base64-encoded natively, then decoded again with
            // Convert.FromBase64String to get its bytes for YongHu_Der.
            IntPtr hOutB64Cert = Marshal.AllocHGlobal(maxBufferLen);
            uint b64Len = maxBufferLen;
            ret = ToBase64(hCert, len, hOutB64Cert, ref b64Len);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(hOutB64Cert);
                Marshal.FreeHGlobal(hCert);
                ThrowException(ret);
            }
            inf.YongHu_Der=Convert.FromBase64String(Marshal.PtrToStringAnsi(hOutB64Cert, (int)b64Len));
            Marshal.FreeHGlobal(hOutB64Cert);
            uint qLen = 2000;
            // Certificate 2 is read into its own buffer, so certificate 1's detail fields are
            // still decoded from hCert using len.
            IntPtr hQCert = Marshal.AllocHGlobal((int)qLen);
            ret = ReadCert(
              hQCert, 2, ref qLen);
            // Only the size of certificate 2 is kept, so its buffer is freed at once and its
            // content is not used.
            Marshal.FreeHGlobal(hQCert);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(hCert);
                ThrowException(ret);
            }
            inf.QianMingGongYao_Length=qLen;
            // Each field is decoded from certificate 1 by a numeric index, and the two dates are
            // reformatted by GetDateString.
            inf.ID = GetCertDetail(len, hCert, 1);
            inf.YouXiaoQiShi = GetDateString(GetCertDetail(len, hCert, 21));
            inf.YouXiaoQiZhi = GetDateString(GetCertDetail(len, hCert, 22));
            inf.YongHu_TongYongMing=GetCertDetail(len, hCert, 27);
            inf.YongHu_Email=GetCertDetail(len, hCert, 33);
            inf.NSRSBM=GetCertDetail(len, hCert, 71);
            Marshal.FreeHGlobal(hCert);
            return inf;
        }

        /// <summary>
        /// Strips trailing "00" pairs, two characters at a time from the end; if exactly six
        /// characters remain, "20" is prefixed. Example: "091231000000" stops at i = 5 ('1') and
        /// gives "20091231", while "091231235959" stops at i = 11 and is returned unchanged.
        /// </summary>
        private static string GetDateString(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            int i = source.Length - 1;
            for (; i > 0; i -= 2)
            {
                if (source[i] != '0' || source[i - 1] != '0')
                    break;
            }

            if (i == 5)
                return "20" + source.Substring(0, i + 1);
            return source;
        }
        /// <summary>
        /// Hides the native out pointer, which nothing here reads.
        /// </summary>
        private static int GetCertInfo(uint certLen, IntPtr cert, int index, ref int infoLen, IntPtr info)
        {
            IntPtr o = IntPtr.Zero;
            return GetCertInfo(certLen, cert, index, out o, ref infoLen, info);
        }
        /// <summary>
        /// infoLen is the 2000-byte capacity in and the decoded field's length out, and the string
        /// is read for exactly that length; a nonzero code frees the buffer and throws.
        /// </summary>
        private static string GetCertDetail(uint certLen, IntPtr certHandle, int infoIndex)
        {
            int infoLen = 2000;
            IntPtr info = Marshal.AllocHGlobal(infoLen);
            int ret = GetCertInfo(certLen, certHandle, infoIndex,
              ref infoLen, info);
            if (ret != 0)
            {
                Marshal.FreeHGlobal(info);
                ThrowException(ret);
            }

            string result = Marshal.PtrToStringAnsi(info, infoLen);
            Marshal.FreeHGlobal(info);
            return result;
        }

        #region Decrypt
        /// <summary>
        /// Opens enveloped data with the device's key; the two optional inputs are passed as null
        /// pointers with zero lengths.
        /// </summary>
        static int Decrypt(IntPtr encrpyted, uint len, IntPtr data, ref uint dataLen)
        {
            return Crypt_VerifyEnvelopedData(iaHandle,
              /* IN */ encrpyted, len,
              IntPtr.Zero, 0,
              IntPtr.Zero, 0,
              /* OUT */ data, ref dataLen);
        }
        /// <summary>
        /// Reserves an output buffer twice the input size, e.g. 600 bytes for a 300-byte envelope;
        /// len comes back as the decrypted size, and exactly that many bytes are copied.
        /// </summary>
        public static byte[] Decrypt(byte[] source)
        {
            IntPtr pSource = Marshal.AllocHGlobal(source.Length);
            Marshal.Copy(source, 0, pSource, source.Length);
            uint len = (uint)(source.Length * 2);
            IntPtr pData = Marshal.AllocHGlobal((int)len);
            int ret = Decrypt(pSource, (uint)source.Length, pData, ref len);
            if (ret != 0)
                ThrowException(ret);

            byte[] result = new byte[len];
            Marshal.Copy(pData, result, 0, (int)len);
            Marshal.FreeHGlobal(pData);

            Marshal.FreeHGlobal(pSource);
            return result;
        }
        #endregion Decrypt

        /// <summary>
        /// Input is a signature of CAUtility.SignLength bytes followed by the encrypted data, and a
        /// null or shorter input returns null. The encrypted part goes to CAUtility.Verify with the
        /// signature and certFile before decrypting. The decrypted bytes are read as
        /// Encoding.Default text holding Base64, which is decoded into the returned bytes.
        /// </summary>
        public static byte[] VerifyAndDecrypt(byte[] source, string password, string certFile)
        {
            if (source == null || source.Length < CAUtility.SignLength)
                return null;
            byte[] signByte = new byte[CAUtility.SignLength];
            byte[] encodeByte = new byte[source.Length - CAUtility.SignLength];
            Array.Copy(source, signByte, CAUtility.SignLength);
            Array.Copy(source, CAUtility.SignLength, encodeByte, 0, source.Length - CAUtility.SignLength);

            CAUtility.Verify(encodeByte, signByte, certFile);

            return Convert.FromBase64String(Encoding.Default.GetString(Decrypt(encodeByte)));
        }

        /// <summary>
        /// Each read creates a new UTF8Encoding without a byte-order-mark preamble; SignString and
        /// SignString2Bytes use it.
        /// </summary>
        public static Encoding UTF8
        {
            get
            {
                return new UTF8Encoding(false);
            }
        }
    }
}
