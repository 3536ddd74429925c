/*
 * Static helpers around CAAPI that sign, envelope, verify, decrypt and read certificate details
 * from a key file or a USB key. Many one-shot operations follow one pattern: take a named
 * system-wide mutex, build a CAAPI whose device IDs come from GetDeviceID, Init it, run the calls,
 * then UnInit and release the mutex, turning a false return into a CAException that carries caRet.
 * Two long-lived sessions sit in static fields: initialOnceCAApi, opened lazily by InitialCA when
 * InitialOnce is set and closed by UnInitialOnceCA, and usbCAAPI, opened by InitialUSB and closed
 * by UnInitialUSB. The NoInit and ProxyUSB methods rely on InitialUSB having run first. Signed and
 * enveloped blocks are a signature followed by the enveloped data.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Browser.CA.ShangHai
{
    /// <summary>
    /// Only IsCA needs an instance; every other member is static and shares the session fields
    /// below.
    /// </summary>
    public sealed class CAUtility
    {
        #region 属性

        /// <summary>
        /// 是否仅初始化一次全局对象
        /// </summary>
        public static bool InitialOnce = false;

        /// <summary>
        /// 初始化全局证书对象成功后返回的字符串
        /// </summary>
        public static string CASuccess = "OK";

        #endregion

        #region 私有静态变量

        /// <summary>
        /// InitialCA sets this before it tries Init, so a failed first attempt still counts as
        /// done; only UnInitialOnceCA clears it again.
        /// </summary>
        private static bool initialed = false;

        /// <summary>
        /// True only after initialOnceCAApi.Init succeeded; UnInitialOnceCA uses it to decide
        /// whether there is a session to close.
        /// </summary>
        private static bool initialSuccess = false;

        /// <summary>
        /// 仅初始化一次的全局CAApi对象
        /// </summary>
        private static CAAPI initialOnceCAApi;

        #endregion

        #region 静态方法

        /// <summary>
        /// Opened by InitialUSB on the EKey device; GetStringSignNoInit, VerifyAndDecrytInProxyUSB
        /// and GetCAInfosNoInit use it without opening or closing it, so it is null until
        /// InitialUSB runs.
        /// </summary>
        private static CAAPI usbCAAPI;

        /// <summary>
        /// Passed as the key or certificate name whenever the USB key is meant: in InitialUSB, the
        /// USB probes, VerifySignUSB and LoadCA.
        /// </summary>
        public const string USBKeyFile = "USB";

        /// <summary>
        /// Size of the signature prefix that VerifyAndDecryt and VerifyAndDecrytInProxyUSB split
        /// off the front of their input.
        /// </summary>
        public const int SignLength = 128;

        public const string UserCertFileName = "TestUserCert.der";

        /// <summary>
        /// The Global\ prefix puts the mutex in the namespace shared by all sessions, which exists
        /// from NT 5 on; a major version of 4 or lower gets the plain name.
        /// </summary>
        private static string GetCAMutexString()
        {
            if (Environment.OSVersion.Version.Major > 4)
            {
                return @"Global\TeldafenCA";
            }
            return "TeldafenCA";
        }

        /// <summary>
        /// In InitialOnce mode the first call opens the shared session and later calls only report
        /// whether that first Init succeeded, whatever key file and password they pass. Otherwise a
        /// throwaway session is opened under the mutex and closed again, and a wrong password
        /// arrives as a CAException, not as false, so callers check its PasswordError.
        /// </summary>
        public static bool ValidatePassword(string keyfilename, string password, CALoadType caloadtype)
        {
            if (InitialOnce)
            {
                if (!initialed)
                {
                    InitialCA(keyfilename, password, caloadtype);
                }
                return initialSuccess;
            }

            #region 非InitialOnce方式

            // Opens or creates the named mutex without owning it; WaitOne then blocks until no
            // other thread or process holds it.
            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();

            // Both device arguments come from GetDeviceID, so a USB load type opens the EKey
            // device and every other type the key file.
            CAAPI ca = new CAAPI(GetDeviceID(caloadtype), GetDeviceID(caloadtype), (uint)DeviceType.CAFile);
            if (!ca.Init(keyfilename, password, ""))
            {
                mutex.ReleaseMutex();
                throw new CAException("证书初始化失败！", ca.caRet, caloadtype);
            }

            // The session is closed before the mutex is released, so the next waiter never finds
            // it still open.
            ca.UnInit();
            mutex.ReleaseMutex();

            #endregion

            return true;
        }

        /// <summary>
        /// 比较两个身份证ID,如果ID等于"00123456"或者"0123456"则认为相同
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        /// <returns></returns>
        public static bool CompareID(string id1, string id2)
        {
            // An 8-character ID that starts with 0 loses that zero, so "01234567" and "1234567"
            // compare equal. string.Compare is culture-sensitive, and a null ID throws at Length.
            if (id1.Length == 8 && id1.StartsWith("0"))
            {
                id1 = id1.Substring(1);
            }
            if (id2.Length == 8 && id2.StartsWith("0"))
            {
                id2 = id2.Substring(1);
            }
            return string.Compare(id1, id2) == 0;
        }

        /// <summary>
        /// Signs with the usbCAAPI session, then turns the signature bytes into a string with
        /// EncodeCert. The text goes through Encoding.Default, so the verifier must encode it the
        /// same way, as VerifySignUSB does.
        /// </summary>
        public static string GetStringSignNoInit(string source)
        {
            byte[] buffer1 = Encoding.Default.GetBytes(source);
            byte[] data;
            if (!usbCAAPI.Sign(buffer1, out data))
            {
                throw new CAException("CA签名失败（Sign）！", usbCAAPI.caRet, CALoadType.USB);
            }

            string encodedSign;
            if (!usbCAAPI.EncodeCert(data, out encodedSign))
            {
                throw new CAException("CA签名失败（EncodeCert）！", usbCAAPI.caRet, CALoadType.USB);
            }

            return encodedSign;
        }

        /// <summary>
        /// 仅初始化一次情况下的签名
        /// </summary>
        /// <param name="source"></param>
        /// <param name="loadType"></param>
        /// <returns></returns>
        private static string GetStringSignInitialOnce(string source, CALoadType loadType)
        {
            #region
            // Runs the same Sign then EncodeCert sequence as GetStringSignNoInit, but on
            // initialOnceCAApi, which InitialCA must have set up; failures carry the caller's
            // loadType.
            byte[] buffer1 = Encoding.Default.GetBytes(source);
            byte[] data;
            if (!initialOnceCAApi.Sign(buffer1, out data))
            {
                throw new CAException("CA签名失败（Sign）！", initialOnceCAApi.caRet, loadType);
            }

            string sign;
            if (!initialOnceCAApi.EncodeCert(data, out sign))
            {
                throw new CAException("CA签名失败（EncodeCert）！", initialOnceCAApi.caRet, loadType);
            }
            return sign;
            #endregion
        }

        /// <summary>
        /// In InitialOnce mode keyFile and password are used only on the first call, and the shared
        /// session stays open for later calls. Otherwise every call opens, uses and closes its own
        /// session under the mutex.
        /// </summary>
        public static string GetStringSign(string keyFile, string password, string source, CALoadType loadType)
        {
            if (InitialOnce)
            {
                #region InitialOnce方法

                if (!initialed)
                {
                    InitialCA(keyFile, password, loadType);
                }
                return GetStringSignInitialOnce(source, loadType);
                #endregion
            }

            else
            {
                #region 单线程方式
                Mutex mutex = new Mutex(false, GetCAMutexString());
                mutex.WaitOne();

                CAAPI ca = new CAAPI(GetDeviceID(loadType), GetDeviceID(loadType), (uint)DeviceType.CAFile);
                // A failed Init releases the mutex here because the try block below, whose catches
                // release it, has not been entered yet.
                if (!ca.Init(keyFile, password, ""))
                {
                    mutex.ReleaseMutex();
                    throw new CAException("CA初始化失败！", ca.caRet, loadType);
                }

                // The CAExceptions thrown inside this block are caught by the catch clauses below,
                // which close the session and release the mutex before rethrowing.
                try
                {
                    byte[] inDataBytes = Encoding.Default.GetBytes(source);
                    byte[] sign;
                    if (!ca.Sign(inDataBytes, out sign))
                    {
                        throw new CAException("CA签名失败（Sign）！", ca.caRet, loadType);
                    }

                    string encodeSign;
                    if (!ca.EncodeCert(sign, out encodeSign))
                    {
                        throw new CAException("CA签名失败（EncodeCert）！", ca.caRet, loadType);
                    }

                    ca.UnInit();
                    mutex.ReleaseMutex();

                    return encodeSign;
                }
                catch (AccessViolationException)
                {
                    ca.UnInit();
                    mutex.ReleaseMutex();
                    throw new CAException("签名失败，请关闭多余的程序，然后重试。", CAAPI.CAErr.SE_ERROR_MEMORY, loadType);
                }
                catch (Exception ex)
                {
                    ca.UnInit();
                    mutex.ReleaseMutex();
                    throw ex;
                }
                #endregion
            }
        }

        /// <summary>
        /// No mutex is taken here. If the certificate file cannot be loaded, CAException is thrown.
        /// </summary>
        public static byte[] Encryt(byte[] source, string certFile)
        {
            // No key file, password or device IDs are given, because this session only loads the
            // recipient's public certificate and envelopes with it.
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");

            byte[] certificate;
            if (!ca.LoadCert(certFile, out certificate))
            {
                ca.UnInit();
                throw new CAException("装载证书失败！", ca.caRet, CALoadType.File);
            }
            byte[] encryted;
            // If LoadCert succeeds but yields no certificate, the data is returned unenveloped,
            // and the returned array is source itself.
            if (certificate != null)
            {
                if (!ca.Envelope(source, out encryted, certificate))
                {
                    ca.UnInit();
                    throw new CAException("加密失败！", ca.caRet, CALoadType.File);
                }
            }
            else
            {
                encryted = source;
            }

            ca.UnInit();
            return encryted;
        }

        /// <summary>
        /// Envelopes databytes for the holder of certfile, signs the enveloped bytes with the key
        /// from keyfile, and returns the signature followed by the envelope. For example, a
        /// 128-byte signature and a 300-byte envelope give 428 bytes with the envelope starting at
        /// index 128.
        /// </summary>
        public static byte[] EncrytAndSign(byte[] databytes, string password, string keyfile, string certfile, string certchainfile, CALoadType loadtype)
        {
            #region

            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();

            CAAPI ca = new CAAPI(GetDeviceID(loadtype), GetDeviceID(loadtype), (uint)DeviceType.CAFile);
            // The chain file goes into Init here, while the other one-shot signing paths pass an
            // empty string.
            if (!ca.Init(keyfile, password, certchainfile))
            {
                mutex.ReleaseMutex();
                throw new CAException("证书初始化失败！", ca.caRet, loadtype);
            }

            try
            {
                byte[] certificate;
                if (!ca.LoadCert(certfile, out certificate))
                {
                    throw new CAException("装载证书失败！", ca.caRet, loadtype);
                }

                byte[] encryted;
                if (certificate != null)
                {
                    if (!ca.Envelope(databytes, out encryted, certificate))
                    {
                        throw new CAException("加密失败！", ca.caRet, loadtype);
                    }
                }
                else
                {
                    // Without a recipient certificate, the plain data is signed and appended
                    // unchanged.
                    encryted = databytes;
                }

                byte[] signed;
                if (!ca.Sign(encryted, out signed))
                {
                    throw new CAException("签名失败！", ca.caRet, loadtype);
                }

                // The split point comes from the length Sign returned; VerifyAndDecryt reads the
                // block back correctly only when that length equals SignLength.
                byte[] data = new byte[signed.Length + encryted.Length];
                signed.CopyTo(data, 0);
                encryted.CopyTo(data, signed.Length);

                ca.UnInit();
                mutex.ReleaseMutex();

                return data;
            }
            catch (AccessViolationException)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw new CAException("签名失败，请关闭多余的程序，然后重试。", CAAPI.CAErr.SE_ERROR_MEMORY, loadtype);
            }
            catch (Exception ex)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// FileEnvelopeSign receives fileName as both its source and its target path, together with
        /// the certificate loaded from certFile. Nothing is returned; success means no exception.
        /// </summary>
        public static void Sign(string fileName, string password, string keyFile, string certFile, string certChainFile, CALoadType loadType)
        {
            #region

            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();

            CAAPI ca = new CAAPI(GetDeviceID(loadType), GetDeviceID(loadType), (uint)DeviceType.CAFile);
            if (!ca.Init(keyFile, password, certChainFile))
            {
                mutex.ReleaseMutex();
                throw new CAException("证书初始化失败！", ca.caRet, loadType);
            }

            try
            {
                byte[] certificate;
                if (!ca.LoadCert(certFile, out certificate))
                {
                    throw new CAException("装载证书失败！", ca.caRet, loadType);
                }

                if (!ca.FileEnvelopeSign(fileName, fileName, certificate))
                {
                    throw new CAException("证书签名失败！", ca.caRet, loadType);
                }

                ca.UnInit();
                mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw ex;
            }

            #endregion
        }

        /// <summary>
        /// 读取文件公钥没有异常抛出就是true
        /// </summary>
        /// <param name="certFile"></param>
        /// <returns></returns>
        public static bool CertStatus(string certFile, CALoadType loadType)
        {
            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();
            CAAPI ca = new CAAPI();
            if (!ca.Init("", "", ""))
            {
                mutex.ReleaseMutex();
                throw new CAException("证书初始化失败！", ca.caRet, loadType);
            }

            try
            {
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                byte[] certificate;
                // True needs both a successful LoadCert and a non-null certificate. A failing
                // LoadCert gives false, not an exception; only a failed Init or an exception from
                // the native layer throws.
                bool r = ca.LoadCert(certFile, out certificate);
                if (certificate == null)
                {
                    r = false;
                }
                ca.UnInit();
                mutex.ReleaseMutex();
                return r;
            }
            catch (Exception ex)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw ex;
            }
        }

        #region InitialOnceCA

        /// <summary>
        /// initialed is set before Init, so if Init fails the exception reaches the caller,
        /// initialSuccess stays false, and later InitialOnce calls do not retry.
        /// </summary>
        private static void InitialCA(string keyFile, string password, CALoadType caType)
        {
            initialed = true;

            initialOnceCAApi = new CAAPI(GetDeviceID(caType), GetDeviceID(caType), (uint)DeviceType.CAFile);
            if (!initialOnceCAApi.Init(keyFile, password, string.Empty))
            {
                throw new CAException("证书初始化失败！", initialOnceCAApi.caRet, caType);
            }

            initialSuccess = true;
        }

        /// <summary>
        /// Always clears initialed so the next InitialOnce call sets up again. Only after a
        /// successful setup does it also close the session and turn InitialOnce off; after a failed
        /// setup InitialOnce stays on.
        /// </summary>
        public static void UnInitialOnceCA()
        {
            initialed = false;
            if (initialSuccess)
            {
                InitialOnce = false;
                initialOnceCAApi.UnInit();
                initialSuccess = false;
            }
        }

        /// <summary>
        /// Every device argument is EKey and the key name is USBKeyFile, so key and certificate
        /// come from the USB key. The session stays open until UnInitialUSB.
        /// </summary>
        public static void InitialUSB(string password)
        {
            usbCAAPI = new CAAPI((uint)DeviceType.EKey, (uint)DeviceType.EKey, (uint)DeviceType.EKey);
            if (!usbCAAPI.Init(USBKeyFile, password, ""))
            {
                throw new CAException("证书初始化失败！", usbCAAPI.caRet, CALoadType.USB);
            }
        }

        /// <summary>
        /// If InitialUSB never ran, usbCAAPI is null and this throws NullReferenceException.
        /// </summary>
        public static void UnInitialUSB()
        {
            usbCAAPI.UnInit();
        }

        #endregion

        /// <summary>
        /// Verifies the leading 128-byte signature against certfile and decrypts the rest. Input
        /// shorter than 128 bytes makes the array length negative and throws.
        /// </summary>
        public static byte[] VerifyAndDecrytInProxyUSB(byte[] signencryedbytes, string password, string chainfile, string certfile)
        {
            byte[] certificate;
            if (!usbCAAPI.LoadCert(certfile, out certificate))
            {
                throw new CAException("装载证书失败！", usbCAAPI.caRet, CALoadType.USB);
            }
            byte[] signed = new byte[SignLength];
            // For example, 428 input bytes give a 128-byte signature and a 300-byte payload taken
            // from index 128. The signature is checked over the payload, which Expose then
            // decrypts in the USB session.
            byte[] data = new byte[signencryedbytes.Length - SignLength];
            Array.Copy(signencryedbytes, 0, signed, 0, SignLength);
            Array.Copy(signencryedbytes, SignLength, data, 0, data.Length);
            if (!usbCAAPI.VerifySign(data, signed, certificate))
            {
                throw new CAException("验证失败！", usbCAAPI.caRet, CALoadType.USB);
            }
            byte[] outstr;
            if (!usbCAAPI.Expose(data, out outstr))
            {
                throw new CAException("解密失败！", usbCAAPI.caRet, CALoadType.USB);
            }
            return outstr;
        }

        public static void VerifySignUSB(string sourceString, string signedString)
        {
            #region USB

            // A verify-only session of its own, so the shared USB signing session stays in place.
            CAAPI usbCaApi = new CAAPI();
            usbCaApi.OtherCertDeviceType = GetDeviceID(CALoadType.USB);
            if (!usbCaApi.Init("", "", ""))
            {
                throw new CAException("证书初始化失败！", usbCaApi.caRet, CALoadType.USB);
            }

            byte[] certificate;
            // Verifies against the certificate loaded under the USBKeyFile name, the key that
            // GetStringSignNoInit signs with after InitialUSB.
            if (!usbCaApi.LoadCert(USBKeyFile, out certificate))
            {
                throw new CAException("装载证书失败！", usbCaApi.caRet, CALoadType.USB);
            }

            byte[] signed;
            // DecodeCert turns the string made by EncodeCert back into signature bytes, and the
            // source text is encoded with Encoding.Default, as when it was signed.
            usbCaApi.DecodeCert(signedString, out signed);
            if (!usbCaApi.VerifySign(Encoding.Default.GetBytes(sourceString), signed, certificate))
            {
                throw new CAException("验证失败！", usbCaApi.caRet, CALoadType.USB);
            }
            usbCaApi.UnInit();
            #endregion
        }

        /// <summary>
        /// Follows the same steps as VerifySignUSB, but the certificate comes from certFile, and
        /// the device type is the one GetDeviceID gives for StaticLoad, which is CAFile.
        /// </summary>
        public static void VerifySignDisk(string sourceString, string signedString, string certFile)
        {
            #region 声卡

            CAAPI diskCaApi = new CAAPI();
            diskCaApi.OtherCertDeviceType = GetDeviceID(CALoadType.StaticLoad);
            if (!diskCaApi.Init("", "", ""))
            {
                throw new CAException("证书初始化失败！", diskCaApi.caRet, CALoadType.StaticLoad);
            }

            byte[] certificate;
            if (!diskCaApi.LoadCert(certFile, out certificate))
            {
                throw new CAException("装载证书失败！", diskCaApi.caRet, CALoadType.StaticLoad);
            }

            byte[] signed;
            diskCaApi.DecodeCert(signedString, out signed);

            if (!diskCaApi.VerifySign(Encoding.Default.GetBytes(sourceString), signed, certificate))
            {
                throw new CAException("验证失败！", diskCaApi.caRet, CALoadType.StaticLoad);
            }
            #endregion
        }

        /// <summary>
        /// Checks signedBytes over source with the public certificate in certFile. The result is
        /// true or a CAException, never false, and the errors are tagged with the USB load type
        /// whatever certFile is.
        /// </summary>
        public static bool Verify(byte[] source, byte[] signedBytes, string certFile)
        {
            byte[] certificate = null;
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");

            if (!ca.LoadCert(certFile, out certificate))
            {
                ca.UnInit();
                throw new CAException("装载证书失败！", ca.caRet, CALoadType.USB);
            }

            if (!ca.VerifySign(source, signedBytes, certificate))
            {
                ca.UnInit();
                throw new CAException("验证失败！", ca.caRet, CALoadType.USB);
            }
            return true;
        }

        /// <summary>
        /// Expects the layout EncrytAndSign builds: a SignLength-byte signature, then the envelope.
        /// The signature is checked against certfile only when verify is true; with verify false,
        /// LoadCert is skipped by the short-circuit and certificate stays null. The rest is
        /// decrypted with the key from keyfile.
        /// </summary>
        public static byte[] VerifyAndDecryt(byte[] signencryedbytes, string password, string keyfile, string chainfile, string certfile, CALoadType caloadtype, bool verify)
        {
            #region

            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();

            CAAPI ca = new CAAPI(GetDeviceID(caloadtype), GetDeviceID(caloadtype), (uint)DeviceType.CAFile);
            if (!ca.Init(keyfile, password, chainfile))
            {
                mutex.ReleaseMutex();
                throw new CAException("证书初始化失败！", ca.caRet, caloadtype);
            }

            byte[] certificate = null;
            if (verify && !ca.LoadCert(certfile, out certificate))
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw new CAException("装载证书失败！", ca.caRet, caloadtype);
            }

            byte[] signed = new byte[SignLength];
            // A 428-byte input leaves a 300-byte envelope; fewer than 128 bytes make the length
            // negative, and creating the array throws OverflowException.
            byte[] encryted = new byte[signencryedbytes.Length - signed.Length];
            Array.Copy(signencryedbytes, 0, signed, 0, signed.Length);
            Array.Copy(signencryedbytes, signed.Length, encryted, 0, encryted.Length);
            try
            {
                // The failure branches inside the try close the session and release the mutex
                // themselves, because only AccessViolationException is caught here, so their
                // CAException passes straight out.
                if (verify && !ca.VerifySign(encryted, signed, certificate))
                {
                    ca.UnInit();
                    mutex.ReleaseMutex();
                    throw new CAException("验证失败！", ca.caRet, caloadtype);
                }

                byte[] outstr;
                if (!ca.Expose(encryted, out outstr))
                {
                    ca.UnInit();
                    mutex.ReleaseMutex();
                    throw new CAException("解密失败！", ca.caRet, caloadtype);
                }
                // Errors while closing are swallowed, so a successful decryption is still
                // returned.
                try
                {
                    ca.UnInit();
                    mutex.ReleaseMutex();
                }
                catch (Exception)
                {

                }
                return outstr;
            }
            catch (AccessViolationException)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw new CAException("签名失败，请关闭多余的程序，然后重试。", CAAPI.CAErr.SE_ERROR_MEMORY, caloadtype);
            }

            #endregion
        }

        /// <summary>
        /// Reads certificate item 12 and parses its first eight characters as yyyyMMdd, dropping
        /// any time part. A null or empty item gives DateTime.MinValue, and fewer than eight
        /// characters make Substring throw.
        /// </summary>
        public static DateTime GetCAExpireDate(string CAFile, CALoadType loadType)
        {
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");
            byte[] dateEndBytes;
            try
            {
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                byte[] certificate;
                ca.LoadCert(CAFile, out certificate);
                if (!ca.GetCertInfo(certificate, 12, out dateEndBytes))
                {
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                ca.UnInit();
            }
            catch (Exception ex)
            {
                ca.UnInit();
                throw ex;
            }
            // Parsing happens after UnInit, outside the try, so a malformed date throws
            // FormatException with the session already closed.
            if (dateEndBytes != null && dateEndBytes.Length != 0)
            {
                return DateTime.ParseExact(Encoding.Default.GetString(dateEndBytes).Substring(0, 8), "yyyyMMdd", null);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// 获得CA证书有效期开始时间和结束时间
        /// </summary>
        /// <param name="CAFile"></param>
        /// <returns></returns>
        public static DateTime[] GetCADates(string CAFile, CALoadType loadType)
        {
            // Works like GetCAExpireDate but also reads item 11: index 0 holds the date from item
            // 11, index 1 the date from item 12, and each is MinValue when its item is empty.
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");
            DateTime[] dates = new DateTime[2];
            byte[] dateBeginBytes, dateEndBytes;
            try
            {
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                byte[] certificate;
                ca.LoadCert(CAFile, out certificate);
                if (!ca.GetCertInfo(certificate, 11, out dateBeginBytes))
                {
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                if (!ca.GetCertInfo(certificate, 12, out dateEndBytes))
                {
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                ca.UnInit();
            }
            catch (Exception ex)
            {
                ca.UnInit();
                throw ex;
            }
            dates[0] = (dateBeginBytes != null && dateBeginBytes.Length != 0 ? DateTime.ParseExact(Encoding.Default.GetString(dateBeginBytes).Substring(0, 8), "yyyyMMdd", null) : DateTime.MinValue);
            dates[1] = (dateEndBytes != null && dateEndBytes.Length != 0 ? DateTime.ParseExact(Encoding.Default.GetString(dateEndBytes).Substring(0, 8), "yyyyMMdd", null) : DateTime.MinValue);
            return dates;
        }

        /// <summary>
        /// 判断是否存在USB方式的CA证书
        /// </summary>
        /// <param name="caLoadType"></param>
        /// <returns></returns>
        public static bool ExistUSB(out CALoadType caLoadType)
        {
            // Probes the USB key without a password. True needs a loaded certificate and a caRet
            // after LoadCert that is none of the three read-config, private-key-device or
            // device-port errors. caLoadType stays None when GetCertInfo fails; an exception in
            // the check gives false.
            caLoadType = CALoadType.None;

            Stopwatch swPasswordStatus = new Stopwatch();
            swPasswordStatus.Start();
            bool result = false;

            CAAPI usbCaApi = new CAAPI();
            usbCaApi.Init("", "", "");
            usbCaApi.OtherCertDeviceType = GetDeviceID(CALoadType.USB);
            byte[] certificate;
            usbCaApi.LoadCert(USBKeyFile, out certificate);
            if (certificate == null)
            {
                return false;
            }
            if (usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_READ_CONFIG && usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV &&
                usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_DEVICE_PORT)
            {
                try
                {
                    byte[] startDateBytes;
                    if (usbCaApi.GetCertInfo(certificate, 11, out startDateBytes))
                    {
                        DateTime datetime;
                        // Fourteen digits followed by Z match the pattern and select USB; a start
                        // item in any other shape, such as eight date digits alone, selects IA.
                        if (!DateTime.TryParseExact(Encoding.Default.GetString(startDateBytes), "yyyyMMddHHmmssZ", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out datetime))
                        {
                            caLoadType = CALoadType.IA;
                        }
                        else
                        {
                            caLoadType = CALoadType.USB;
                        }
                    }
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }

            }
            usbCaApi.UnInit();
            swPasswordStatus.Stop();

            return result;
        }

        /// <summary>
        /// Unlike ExistUSB, it does not require a certificate: only the three device errors left in
        /// caRet by LoadCert make it false.
        /// </summary>
        public bool IsCA()
        {
            Stopwatch swPasswordStatus = new Stopwatch();
            swPasswordStatus.Start();
            bool result = false;

            CAAPI usbCaApi = new CAAPI();
            usbCaApi.Init("", "", "");
            usbCaApi.OtherCertDeviceType = GetDeviceID(CALoadType.USB);
            byte[] certificate;
            usbCaApi.LoadCert(USBKeyFile, out certificate);
            if (usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_READ_CONFIG && usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV &&
                usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_DEVICE_PORT)
            {
                result = true;
            }
            usbCaApi.UnInit();
            swPasswordStatus.Stop();

            return result;
        }

        /// <summary>
        /// 是否只有测试证书或者数认证证书，不包含使用单位自己的测试证书
        /// </summary>
        /// <returns></returns>
        public static bool IsOneCertType()
        {
            bool isOneCertType = false;
            Stopwatch swPasswordStatus = new Stopwatch();
            swPasswordStatus.Start();
            CAAPI usbCaApi = new CAAPI();
            usbCaApi.Init("", "", "");
            usbCaApi.OtherCertDeviceType = GetDeviceID(CALoadType.USB);
            byte[] certificate;
            usbCaApi.LoadCert(USBKeyFile, out certificate);
            // Past the three device errors, the answer comes from CAAPI.IsOneCertType; any
            // exception from that call gives false.
            if (usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_READ_CONFIG && usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV &&
                usbCaApi.caRet != CAAPI.CAErr.SE_ERROR_DEVICE_PORT)
            {
                try
                {
                    isOneCertType = usbCaApi.IsOneCertType(certificate);
                }
                catch (Exception)
                {
                    isOneCertType = false;
                }
            }
            usbCaApi.UnInit();
            swPasswordStatus.Stop();
            return isOneCertType;
        }

        /// <summary>
        /// The warning shows only when ExistUSB returns true, so it stays silent when no key is
        /// found or probing failed; the detected load type is not used.
        /// </summary>
        public static void CheckUSB(IWin32Window owner)
        {
            #region 拔掉CA的警告框

            CALoadType caLoadType;
            if (ExistUSB(out caLoadType))
            {
                MessageBox.Show(owner, "你已退出" + Application.ProductName + "，为了您的账户安全，请及时将CA证书从电脑上取下。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            #endregion
        }

        /// <summary>
        /// 获得CA证书，获得的内容可能是null
        /// </summary>
        /// <param name="caFile"></param>
        /// <returns></returns>
        public static byte[] GetCert(string caFile, CALoadType loadType)
        {
            // The certificate is returned only if a non-empty ID can be read from it. A null
            // certificate leaves id empty and ends in a CAException; when caRet is the read-config
            // or private-key-device error, that exception carries SE_ERROR_PRIVATE_KEY_DEV and a
            // device-not-found message.
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");
            byte[] certificate;
            try
            {
                ca.OtherCertDeviceType = GetDeviceID(loadType);
                ca.OtherCertDeviceType = GetDeviceID(loadType);

                ca.LoadCert(caFile, out certificate);
                string id = "";
                if (certificate != null)
                {
                    id = ca.GetID(certificate);
                }
                if (id.Length == 0)
                {
                    if (ca.caRet == CAAPI.CAErr.SE_ERROR_READ_CONFIG || ca.caRet == CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV)
                    {
                        throw new CAException("未检测到证书设备！", CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV, loadType);
                    }
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                ca.UnInit();
            }
            catch (Exception ex)
            {
                ca.UnInit();
                throw ex;
            }
            return certificate;
        }

        /// <summary>
        /// Makes the same checks as GetCert, then drops the leading zero of an 8-character ID
        /// exactly as CompareID does, so 01234567 comes back as 1234567.
        /// </summary>
        public static string GetID(string caFile, CALoadType loadType)
        {
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");
            string id;
            try
            {
                ca.OtherCertDeviceType = GetDeviceID(loadType);
                ca.OtherCertDeviceType = GetDeviceID(loadType);

                byte[] certificate;
                ca.LoadCert(caFile, out certificate);
                id = "";
                if (certificate != null)
                {
                    id = ca.GetID(certificate);
                }
                if (id.Length == 0)
                {
                    if (ca.caRet == CAAPI.CAErr.SE_ERROR_READ_CONFIG || ca.caRet == CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV)
                    {
                        throw new CAException("未检测到证书设备！", CAAPI.CAErr.SE_ERROR_PRIVATE_KEY_DEV, loadType);
                    }
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                ca.UnInit();
                if (id.Length == 8 && id.StartsWith("0"))
                {
                    id = id.Substring(1);
                }
            }
            catch (Exception ex)
            {
                ca.UnInit();
                throw ex;
            }
            return id;
        }

        /// <summary>
        /// 获取CA证书数据里的信息
        /// </summary>
        /// <param name="CAFile"></param>
        /// <returns></returns>
        public static AllCertInfo GetCAInfos(string CAFile, CALoadType loadType)
        {
            // Unlike GetCert and GetID, this runs under the mutex. The info must have a non-empty
            // ID, YouXiaoQiShi and YouXiaoQiZhi, checked in that order, and the first one missing
            // is named in the exception.
            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();
            CAAPI ca = new CAAPI();
            ca.Init("", "", "");
            AllCertInfo info = null;
            try
            {
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                ca.OtherCertDeviceType = CAUtility.GetDeviceID(loadType);
                byte[] certificate;
                ca.LoadCert(CAFile, out certificate);
                if (certificate == null)
                {
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                ca.GetAllCertInfo(certificate, out info);
                if (info == null)
                {
                    throw new CAException("无法获取证书信息！", ca.caRet, loadType);
                }
                if ((info.ID == null) || (info.ID.Length == 0))
                {
                    throw new CAException("无法获取证书信息项：CA序列号！", ca.caRet, loadType);
                }
                if ((info.YouXiaoQiShi == null) || (info.YouXiaoQiShi.Length == 0))
                {
                    throw new CAException("无法获取证书信息项：有效期起！", ca.caRet, loadType);
                }
                if ((info.YouXiaoQiZhi == null) || (info.YouXiaoQiZhi.Length == 0))
                {
                    throw new CAException("无法获取证书信息项：有效期止！", ca.caRet, loadType);
                }
                ca.UnInit();
                mutex.ReleaseMutex();
                return info;
            }
            catch (Exception ex)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw ex;
            }
        }

        /// <summary>
        /// Uses the usbCAAPI session from InitialUSB with an empty file name, and returns whatever
        /// GetAllCertInfo yields without checking either call.
        /// </summary>
        public static AllCertInfo GetCAInfosNoInit()
        {
            AllCertInfo info = null;
            byte[] certificate;
            usbCAAPI.LoadCert("", out certificate);
            usbCAAPI.GetAllCertInfo(certificate, out info);
            return info;
        }

        /// <summary>
        /// USB gets the fixed name usb1; any other type gets UserCertFileName inside cadirectory,
        /// which is where LoadCA copies the public key for StaticLoad.
        /// </summary>
        public static string GetUserCertFileName(CALoadType caloadtype, string cadirectory)
        {
            if (caloadtype == CALoadType.USB)
            {
                return "usb1";
            }
            return Path.Combine(cadirectory, UserCertFileName);
        }

        /// <summary>
        /// Only USB maps to EKey; every other value, None included, maps to CAFile.
        /// </summary>
        public static uint GetDeviceID(CALoadType loadType)
        {
            if (loadType == CALoadType.USB)
            {
                return (uint)DeviceType.EKey;
            }
            return (uint)DeviceType.CAFile;
        }

        /// <summary>
        /// 验证用户证书，返回证书中的交易ID
        /// 如果不是用户证书，则没有错误。返回值为空。
        /// </summary>
        /// <param name="certFile"></param>
        /// <param name="loadType"></param>
        /// <returns></returns>
        public static string VerifyUserCert(string certFile, CALoadType loadType)
        {
            // Here OtherCertDeviceType is set before Init. The id comes straight from
            // GetJiJianJuID, and only exceptions from these calls, not false returns, become
            // errors.
            Mutex mutex = new Mutex(false, GetCAMutexString());
            mutex.WaitOne();

            CAAPI ca = new CAAPI();
            ca.OtherCertDeviceType = GetDeviceID(loadType);
            ca.Init("", "", "");
            try
            {
                byte[] certificate;
                ca.LoadCert(certFile, out certificate);
                string id;
                ca.GetJiJianJuID(certificate, out id);
                ca.UnInit();
                mutex.ReleaseMutex();
                return id;
            }
            catch (Exception ex)
            {
                ca.UnInit();
                mutex.ReleaseMutex();
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the name case-insensitively, with USB as the fallback for null, empty or
        /// unrecognised text. Enum.Parse also accepts numeric strings, so a number is cast even
        /// when no member has that value.
        /// </summary>
        public static CALoadType GetCALoadType(string caloadtypestring)
        {
            if (caloadtypestring == null || caloadtypestring == string.Empty)
            {
                return CALoadType.USB;
            }

            try
            {
                return (CALoadType)Enum.Parse(typeof(CALoadType), caloadtypestring, true);
            }
            catch
            {
                return CALoadType.USB;
            }
        }

        /// <summary>
        /// Returns the key-file name to use afterwards. For StaticLoad, the key file and the
        /// UserCertFileName beside it are copied into cadirectory, overwriting existing copies, and
        /// the bare file name is returned; USB returns USBKeyFile; Test, IA and every other type
        /// return cafilename unchanged.
        /// </summary>
        public static string LoadCA(CALoadType caloadtype, string cafilename, string cadirectory)
        {
            switch (caloadtype)
            {
                case CALoadType.StaticLoad:
                    {
                        #region 声卡

                        FileInfo fileInfo = new FileInfo(cafilename);
                        File.Copy(cafilename, Path.Combine(cadirectory, fileInfo.Name), true);
                        // The public key must sit next to the chosen key file; if it is missing,
                        // the key file has already been copied when this throws.
                        string publicKeyFile = Path.Combine(fileInfo.DirectoryName, UserCertFileName);
                        if (!File.Exists(publicKeyFile))
                        {
                            throw new Exception("指定路径下未找到CA证书公钥！");
                        }
                        File.Copy(publicKeyFile, Path.Combine(cadirectory, UserCertFileName), true);
                        return fileInfo.Name;

                        #endregion
                    }
                case CALoadType.USB:
                    {
                        #region USB

                        return USBKeyFile;

                        #endregion
                    }
                case CALoadType.Test:
                case CALoadType.IA:
                default:
                    {
                        return cafilename;
                    }
            }
        }

        #endregion
    }
}
