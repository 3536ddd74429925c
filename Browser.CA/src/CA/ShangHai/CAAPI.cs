/*
 * Wraps the native SafeEngine.dll certificate library behind an object that owns one native
 * session handle. Init opens the session, stores the handle in hSE and sets InitOk. Many public
 * methods then check InitOk, call a native function with a fixed-size or input-sized buffer, store
 * the native status in the public caRet field, and copy only the reported number of bytes into a
 * new array. The file helpers build on Sign, Envelope, VerifySign and Expose: one writes a
 * signature followed by a payload, and the other splits that layout back apart. UnInit clears the
 * session, and the string encryption helpers open and close a temporary session when none is open.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace Browser.CA.ShangHai
{
    /// <summary>
    /// Each instance holds one native session: the hSE handle, the InitOk flag, the key name and
    /// password cached by Init, and the three device types chosen at construction. The wrapper
    /// methods overwrite caRet with the status of each native call they make. Read it right after
    /// the call whose failure you want to explain, because the next call replaces it.
    /// </summary>
    public class CAAPI
    {
        #region 导出函数声明

        /// <summary>
        /// 导出函数声明
        /// </summary>
        public class CA
        {
            /// <summary>
            /// Calling convention: CDECL
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="modualNo">[out]模块号（对应为取模版本宏最大值，即SE_MAX_VERSION，
            /// 同时为取版本功能以外功能码）</param>
            /// <param name="version">[in]模块代表的版本号</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt32 SEH_ShowVersion(
            UInt32 hSE,
            out UInt32 modualNo,
            out UInt32 version
            );

            /// <summary>
            /// 初始化句柄
            /// </summary>
            /// 
            /// <param name="hSE">[out] SafeEngine实例</param>
            /// <param name="Device">[in]私钥设备类型</param>
            /// <param name="DeviceName">
            /// [in]私钥设备的名称或配置,设备的标识名或是设备的配置文件信息
            /// </param>
            /// <param name="Password">[in]私钥设备的密码</param>
            /// <param name="Timeout">[in]私钥超时，单位为分钟</param>
            /// <param name="Device1">[in]证书链设备类型</param>
            /// <param name="DeviceName1">
            /// [in]证书链设备的名称或配置，设备的标识名或是设备的配置文件信息
            /// </param>
            /// <param name="Password1">[in]证书链设备的密码</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_InitialSession(
            out UInt32 hSE,
            UInt32 Device,
            string DeviceName,
            string Password,
            UInt32 Timeout,
            UInt32 Device1,
            string DeviceName1,
            string Password1
            );

            /// <summary>
            /// 获取证书唯一性标识，（DSA证书没有该项）
            /// </summary>
            /// 
            /// <param name="hSE">[in] SafeEngine实例</param>
            /// <param name="dercert">[in] DER编码的证书</param>
            /// <param name="dercertlen">[in] DER编码的证书的长度</param>
            /// <param name="uniqueid">[out] 证书唯一性标识</param>
            /// <param name="idlen">
            /// [in/out] 输入参数为 uniqueid缓冲区的长度，输出参数为 uniqueid证书唯一性标识的长度
            /// </param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_GetCertUniqueID(
            UInt32 hSE,
            byte[] dercert,
            UInt16 dercertlen,
            byte[] uniqueid,
            ref UInt16 idlen
            );

            /// <summary>
            /// 清除会话句柄
            /// </summary>
            /// 
            /// <param name="hSE">[in] SafeEngine对象</param>
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_ClearSession(
                UInt32 hSE
            );

            /// <summary>
            /// 数字签名
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="origindata">[in] 待签名的数据</param>
            /// <param name="length">[in] 待签名的数据长度</param>
            /// <param name="signmethod">[in] 签名方法，SD_SIGN_DETACHED 证书和签名和原文分开</param>
            /// <param name="signeddata">[out]签名后的数据</param>
            /// <param name="signedlength">[out] 签名后的数据长度</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_SignData(
            UInt32 hSE,
            byte[] origindata,
            UInt32 length,
            UInt16 signmethod,
            byte[] signeddata,
            out UInt32 signedlength
            );

            /// <summary>
            /// 获取用户证书
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="devicetype">[in] 设备类型</param>
            /// <param name="deviceparameter">[in] 设备参数，如密钥文件的文件路径</param>
            /// <param name="password">[in] 设备的密码</param>
            /// <param name="certificate">[out]证书存储区指针</param>
            /// <param name="certificatelength">[out] 用户证书的大小</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_GetSelfCertificate(
            UInt32 hSE,
            UInt32 devicetype,
            string deviceparameter,
            string password,
            byte[] certificate,
            out UInt16 certificatelength
            );

            /// <summary>
            /// 验证数字签名
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="origindata">[in] 签名的原数据</param>
            /// <param name="originlength">[in] 原数据的长度</param>
            /// <param name="signmethod">[in] 签名方法</param>
            /// <param name="signeddata">[in] 签名的值</param>
            /// <param name="signedlength">[in] 签名值的长度</param>
            /// <param name="ceritificate">[in]签名者证书</param>
            /// <param name="certlength">[in]签名者证书长度</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_VerifySignData(
            UInt32 hSE,
            byte[] origindata,
            UInt32 originlength,
            UInt16 signmethod,
            byte[] signeddata,
            UInt32 signedlength,
            byte[] ceritificate,
            UInt16 certlength
            );

            /// <summary>
            /// 加解密数据
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="envolpetype">[in] 加解密类型</param>
            /// <param name="indata">[in] 输入数据</param>
            /// <param name="inlength"> [in] 输入数据的长度</param>
            /// <param name="outdata">[in] 输出数据</param>
            /// <param name="outlength">[in/out] 输出数据的长度</param>
            /// <param name="certificate">[in] 接收方证书</param>
            /// <param name="certlength">[in] 用户证书的长度</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_Envelope(
            UInt32 hSE,
            UInt16 envolpetype,
            byte[] indata,
            UInt32 inlength,
            byte[] outdata,
            out UInt32 outlength,
            byte[] certificate,
            UInt16 certlength
            );

            /// <summary>
            /// 设置验证模式
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="mode">[in] 验证模式</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
                CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_SetConfiguration(
                UInt32 hSE,
                /*UCHAR*/int mode
            );

            /// <summary>
            /// 证书验证
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="certificate">[in] 证书</param>
            /// <param name="length">[in] 证书长度</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_VerifyCertificate(
            UInt32 hSE,
            byte[] certificate,
            UInt16 length
            );

            /// <summary>
            /// 更改私钥设备的密码
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="device">[in] 设备类型</param>
            /// <param name="deviceparameter">[in] 设备参数，如密钥文件的文件路径</param>
            /// <param name="oldpassword">[in] 旧密码</param>
            /// <param name="newpassword">[in] 新密码</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_ChangePassword(
            UInt32 hSE,
            UInt32 device,
            string deviceparameter,
            string oldpassword,
            string newpassword
            );

            /// <summary>
            /// 进行pem编码
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="indata">[in] 待编码的数据</param>
            /// <param name="indatalen">[in] 待编码的长度</param>
            /// <param name="pemdata">[out] 编码好的数据</param>
            /// <param name="pemlen">[in/out] 编码数据的长度 </param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_PEMEncode(
            UInt32 hSE,
            byte[] indata,
            UInt32 indatalen,
            byte[] pemdata,
            ref UInt32 pemlen
            );

            /// <summary>
            /// 进行pem解码
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="pemdata">[in] 待解码的数据</param>
            /// <param name="pemlen">[in] 待解码数据的长度</param>
            /// <param name="outdata">[out] 解码好后的数据</param>
            /// <param name="outlen">[out] 解码后数据的长度</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_PEMDecode(
            UInt32 hSE,
            byte[] pemdata,
            UInt32 pemlen,
            byte[] outdata,
            ref UInt32 outlen
            );

            /// <summary>
            /// 对称解密算数据
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="indata">[in] 加密的数据</param>
            /// <param name="inlen">[in] 加密数据的长度</param>
            /// <param name="outdata">[out] 解密后的数据</param>
            /// <param name="outlen">[in/out] 解密后的数据长度</param>
            /// <param name="key">[in] 密钥，16个字符</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_DecryptData(
            UInt32 hSE,
            byte[] indata,
            UInt32 inlen,
            byte[] outdata,
            ref UInt32 outlen,
            byte[] key
            );

            /// <summary>
            /// 对称加密数据
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="indata">[in] 待加密的数据</param>
            /// <param name="inlen">[in] 待加密的数据的长度</param>
            /// <param name="outdata">[out] 加密后的数据</param>
            /// <param name="outlen">[in/out] 加密后数据的长度</param>
            /// <param name="key">[in] 密钥，16个字符</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_EncryptData(
            UInt32 hSE,
            byte[] indata,
            UInt32 inlen,
            byte[] outdata,
            ref UInt32 outlen,
            byte[] key
            );

            /// <summary>
            /// 获取证书的详细信息
            /// </summary>
            /// 
            /// <param name="hSE">[in] SE模块的实例</param>
            /// <param name="DerCert">[in] DER编码证书或者DER编码编码挑战码</param>
            /// <param name="DerCertLen">[in] 证书或者挑战码的大小</param>
            /// <param name="ItemNo">[in] 信息项</param>
            /// <param name="ItemValue">[in] 存储证书信息的缓冲区地址</param>
            /// <param name="ItemLength">[in/out] 证书信息缓冲区的大小</param>
            /// 
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_GetCertDetail(
            UInt32 hSE,
            byte[] DerCert,
            UInt16 DerCertLen,
            UInt16 ItemNo,
            byte[] ItemValue,
            ref UInt16 ItemLength
            );

            /// <summary>
            /// 获取列表
            /// </summary>
            /// <param name="hSE"></param>
            /// <param name="totalDevNum"></param>
            /// <param name="devType"></param>
            /// <returns></returns>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_GetDeviceList(
            UInt32 hSE,
            ref Int32 totalDevNum,
            out UInt32 devType
            );

            /// <summary>
            /// Reads one certificate field selected by an OID string. idlen goes in as the room in
            /// the output buffer and comes back as the length written. The GetSHXYDM family below
            /// calls it only after SEH_ShowVersion reports a version above Version3.
            /// </summary>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_GetCertInfoByOID(
            UInt32 hSE,
            byte[] dercert,
            UInt16 dercertlen,
            string oid,
            byte[] uniqueid,
            ref UInt16 idlen
            );

            /// <summary>
            /// The answer comes back through aFlag, passed by reference. IsOneCertType seeds aFlag
            /// with 0 and treats only 1 as true, so a call that never writes aFlag reads as false.
            /// </summary>
            [DllImport("SafeEngine.dll", ExactSpelling = true,
            CallingConvention = CallingConvention.Cdecl)]
            public static extern CAErr SEH_IsOneCertType(
            UInt32 hSE,
            byte[] Cert,
            UInt32 certlen,
            ref UInt32 aFlag
            );

            /// <summary>
            /// Every other member of this class is a static extern declaration, so an instance
            /// carries no state.
            /// </summary>
            public CA()
            {
            }
        }
        #endregion

        #region 错误码定义

        /// <summary>
        /// 错误码定义
        /// </summary>
        public enum CAErr : uint
        {
            /// <summary>
            /// 成功
            /// </summary>
            SE_SUCCESS									= (0x00000000),
            /// <summary>
            /// 装载动态库错误
            /// </summary>
            SE_ERROR_LOAD_LIBRARY						= (0x82104400),
            /// <summary>
            /// 内存分配错误
            /// </summary>
            SE_ERROR_MEMORY                             = (0x82104401),
            /// <summary>
            /// 读私钥设备错误
            /// </summary>
            SE_ERROR_PRIVATE_KEY_DEV		            = (0x82104402),
            /// <summary>
            /// 私钥密码错误，请检查大小写
            /// </summary>
            SE_ERROR_PRIVATE_KEY_PASSWORD               = (0x82104403),
            /// <summary>
            /// 读证书链设备错误
            /// </summary>
            SE_ERROR_CERT_CHAIN_DEV						= (0x82104404),
            /// <summary>
            /// 证书链密码错误
            /// </summary>
            SE_ERROR_CERT_CHAIN_PASSWORD                = (0x82104405),
            /// <summary>
            /// 读证书设备错误
            /// </summary>
            SE_ERROR_CERT_DEV                           = (0x82104406),
            /// <summary>
            /// 证书密码错误
            /// </summary>
            SE_ERROR_CERT_PASSWORD                      = (0x82104407),
            /// <summary>
            /// 私钥超时
            /// </summary>
            SE_ERROR_PRIVATE_KEY_TIME_OUT	            = (0x82104408),
            /// <summary>
            /// 缓冲区太小
            /// </summary>
            SE_ERROR_NO_ENOUGH_BUFFER                   = (0x82104409),
            /// <summary>
            /// 初始化环境错误
            /// </summary>
            SE_ERROR_INITIAL_SESSION                    = (0x8210440a),
            /// <summary>
            /// 清除环境错误
            /// </summary>
            SE_ERROR_CLEAR_SESSION			            = (0x8210440b),
            /// <summary>
            /// 数字签名错误
            /// </summary>
            SE_ERROR_SIGN					            = (0x8210440c),
            /// <summary>
            /// 验证签名错误
            /// </summary>
            SE_ERROR_VERIFY_SIGN                        = (0x8210440d),
            /// <summary>
            /// 摘要错误
            /// </summary>
            SE_ERROR_DIGEST					            = (0x8210440e),
            /// <summary>
            /// 证书格式错误
            /// </summary>
            SE_ERROR_INVALID_CERT			            = (0x8210440f),
            /// <summary>
            /// 数字信封错误
            /// </summary>
            SE_ERROR_ENVELOPE				            = (0x82104410),
            /// <summary>
            /// 从LDAP获取证书错误
            /// </summary>
            SE_ERROR_GET_CERT_FROM_LDAP		            = (0x82104411),
            /// <summary>
            /// 证书已过期
            /// </summary>
            SE_ERROR_CERT_EXPIRED			            = (0x82104412),
            /// <summary>
            /// 获取证书链错误
            /// </summary>
            SE_ERROR_GET_CERT_CHAIN			            = (0x82104413),
            /// <summary>
            /// 证书链格式错误
            /// </summary>
            SE_ERROR_INVALID_CERT_CHAIN		            = (0x82104414),
            /// <summary>
            /// 验证证书链错误
            /// </summary>
            SE_ERROR_VERIFY_CERT_CHAIN		            = (0x82104415),
            /// <summary>
            /// 证书已废除
            /// </summary>
            SE_ERROR_CERT_REVOKED			            = (0x82104416),
            /// <summary>
            /// CRL格式错误
            /// </summary>
            SE_ERROR_INVALID_CRL			            = (0x82104417),
            /// <summary>
            /// 连接OCSP服务器错误
            /// </summary>
            SE_ERROR_CONNECT_OCSP			            = (0x82104418),
            /// <summary>
            /// OCSP请求编码错误
            /// </summary>
            SE_ERROR_OCSP_REQ_ENCODE		            = (0x82104419),
            /// <summary>
            /// OCSP回包错误
            /// </summary>
            SE_ERROR_OCSP_RES				            = (0x8210441a),
            /// <summary>
            /// OCSP回包格式错误
            /// </summary>
            SE_ERROR_INVALID_OCSP_RES		            = (0x8210441b),
            /// <summary>
            /// OCSP回包过期
            /// </summary>
            SE_ERROR_OCSP_RES_EXPIRED		            = (0x8210441c),
            /// <summary>
            /// OCSP回包验证签名错误
            /// </summary>
            SE_ERROR_OCSP_RES_VERIFY_SIGN	            = (0x8210441d),
            /// <summary>
            /// 证书状态未知
            /// </summary>
            SE_ERROR_CERT_STATUS_UNKNOWN		        = (0x8210441e),
            /// <summary>
            /// 对称加解密错误
            /// </summary>
            SE_ERROR_SYN_CRYPT				            = (0x8210441f),
            /// <summary>
            /// 获取证书信息错误
            /// </summary>
            SE_ERROR_GET_CERT_INFO			            = (0x82104420),
            /// <summary>
            /// 获取证书细目错误
            /// </summary>
            SE_ERROR_GET_CERT_DETAIL		            = (0x82104421),
            /// <summary>
            /// 获取证书唯一标识错误
            /// </summary>
            SE_ERROR_GET_CERT_UNIQUE_ID                 = (0x82104422),
            /// <summary>
            /// 获取证书扩展项错误
            /// </summary>
            SE_ERROR_GET_CERT_EXTENSION		            = (0x82104423),
            /// <summary>
            /// PEM编码错误
            /// </summary>
            SE_ERROR_PEM_ENCODE				            = (0x82104424),
            /// <summary>
            /// PEM解码错误
            /// </summary>
            SE_ERROR_PEM_DECODE				            = (0x82104425),
            /// <summary>
            /// 产生随机数错误
            /// </summary>
            SE_ERROR_GEN_RANDOM				            = (0x82104426),
            /// <summary>
            /// PKCS12参数错误
            /// </summary>
            SE_ERROR_INVALID_P12_PARAM			        = (0x82104427),
            /// <summary>
            /// 私钥格式错误
            /// </summary>
            SE_ERROR_INVALID_PRIVATE_KEY		        = (0x82104428),
            /// <summary>
            /// 公私钥不匹配
            /// </summary>
            SE_ERROR_KEY_PAIR					        = (0x82104429),
            /// <summary>
            /// PKCS12编码错误
            /// </summary>
            SE_ERROR_P12_ENCODE				            = (0x8210442a),
            /// <summary>
            /// PKCS12格式错误
            /// </summary>
            SE_ERROR_INVALID_P12				        = (0x8210442b),
            /// <summary>
            /// PKCS12解码错误
            /// </summary>
            SE_ERROR_P12_DECODE				            = (0x8210442c),
            /// <summary>
            /// 非对称加解密错误
            /// </summary>
            SE_ERROR_ASYN_CRYPT				            = (0x8210442d),
            /// <summary>
            /// OID格式错误
            /// </summary>
            SE_ERROR_INVALID_OID				        = (0x8210442e),
            /// <summary>
            /// LDAP地址格式错误
            /// </summary>
            SE_ERROR_INVALID_LDAP_ADDRESS			    = (0x8210442f),
            /// <summary>
            /// LDAP地址错误
            /// </summary>
            SE_ERROR_LDAP_ADDRESS				        = (0x82104430),
            /// <summary>
            /// 连接LDAP服务器错误
            /// </summary>
            SE_ERROR_LDAP_CONNECT				        = (0x82104431),
            /// <summary>
            /// LDAP绑定错误
            /// </summary>
            SE_ERROR_LDAP_BIND				            = (0x82104432),
            /// <summary>
            /// 没有OID对应的扩展项
            /// </summary>
            SE_ERROR_OID_NOT_FOUND				        = (0x82104433),
            /// <summary>
            /// 获取证书级别错误
            /// </summary>
            SE_ERROR_GET_CERT_CLASS				        = (0x82104434),
            /// <summary>
            /// 读取配置文件错误
            /// </summary>
            SE_ERROR_READ_CONFIG				        = (0x82104435),
            /// <summary>
            /// 私钥未载入
            /// </summary>
            SE_ERROR_PRIKEY_NOT_LOAD				    = (0x82104436),
            /// <summary>
            /// 密码长度错误
            /// </summary>
            SE_ERROR_PRIVATE_KEY_PASSWORD_LEN		    = (0x82104437),
            /// <summary>
            /// 设备端口错误
            /// </summary>
            SE_ERROR_DEVICE_PORT				        = (0x82104450),
            /// <summary>
            /// 没有设备
            /// </summary>
            SE_ERROR_NO_DEVICE				            = (0x82104451),
            /// <summary>
            /// 驱动未安装成功
            /// </summary>
            SE_ERROR_DEVICE_DRIVER				        = (0x82104452),
            /// <summary>
            /// 连接设备错误
            /// </summary>
            SE_ERROR_CONNECT				            = (0x82104453),
            /// <summary>
            /// 设备已锁定
            /// </summary>
            SE_ERROR_DEVICE_LOCKED				        = (0x82104454),
            /// <summary>
            /// 获取锁定次数错误
            /// </summary>
            SE_ERROR_GET_LOCK_COUNT				        = (0x82104455),
            /// <summary>
            /// 获取设备端口信息错误
            /// </summary>
            SE_ERROR_GET_DEVICE_PORT			        = (0x82104456),
            /// <summary>
            /// 检测到多个设备
            /// </summary>
            SE_ERROR_MORE_THAN_ONE_DEVICE		        = (0x82104457),
            /// <summary>
            /// 自动检测设备错误
            /// </summary>
            SE_ERROR_AUTO_DETECT_DEVICE			        = (0x82104458),
            /// <summary>
            /// 无法识别的设备
            /// </summary>
            SE_ERROR_DEV_UNRECOGNIZE			        = (0x82104459),
            /// <summary>
            /// 不支持此操作
            /// </summary>
            SE_ERROR_NOT_SUPPORTED				        = (0x8210445A),
            /// <summary>
            /// 接口有效期已过(当前不能操作证书)
            /// </summary>
            SE_ERROR_API_EXPIRED				        = (0x8210451f),

            //自定义错误码
            SJ_ERROR_FILE_READ_WRITE			        = (0x00000001),
            /// <summary>
            /// The SJ_ codes are set by the C# methods in this class, not taken from a native
            /// status. SJ_ERROR_FILE_READ_WRITE is set when a file step throws. SJ_ERROR_EMPTY is
            /// the starting value in EncryptString and DecryptString, so a path that runs no native
            /// call still reports failure. GetErrorMessage has no text for either code.
            /// </summary>
            SJ_ERROR_EMPTY					            = (0x00000002)
        }
        #endregion

        #region 变量定义

        /// <summary>
        /// 简单类型的SE的实例句柄
        /// </summary>
        private UInt32 hSE;

        /// <summary>
        /// 错误码
        /// </summary>
        public CAErr caRet;

        /// <summary>
        /// <para>私钥设备号</para>
        /// SE_DEV_LINUX_DRIVER<para />
        /// SE_DEV_UFACTORY<para />
        /// SE_DEV_LINUX_USB_UFACTORY<para />
        /// SE_DEV_LINUX_IC_UFACTORY<para />
        /// SE_DEV_SZZR_USB<para />
        /// SE_DEV_USB_HENAN_LFI<para />
        /// SE_DEV_IC_HENAN_LFI<para />
        /// SE_DEV_GVM_USB_BC2_SDOROS<para />
        /// SE_DEV_GVM_IC_BC3_SDOROS<para />
        /// SE_DEV_GVM_USB_BC4_V1<para />
        /// SE_DEV_GVM_USB_BC4_V2<para />
        /// </summary>
        public UInt32 LocalKeyDeviceType = 
            (uint)DeviceType.CAFile;

        /// <summary>
        /// 证书链设备类型
        /// </summary>
        public UInt32 LocalChainDeviceType = 
            (uint)DeviceType.CAFile;

        /// <summary>
        /// 其它证书设备类型
        /// </summary>
        public UInt32 OtherCertDeviceType = 
            (uint)DeviceType.CAFile;

        /// <summary>
        /// 是否Init
        /// </summary>
        private bool InitOk;

        /// <summary>
        /// 密钥文件
        /// </summary>
        private string m_keyFile;

        /// <summary>
        /// 密钥文件密码
        /// </summary>
        private string m_Password;

        /// <summary>
        /// The same array is the key argument to both SEH_EncryptData in EncryptString and
        /// SEH_DecryptData in DecryptString. A round trip works only while both calls see these
        /// exact bytes. Changing them stops this class from decrypting strings it encrypted
        /// earlier.
        /// </summary>
        byte[] sdbiKey = { 0X00, 0X00, 0X00, 0X00, 0X00, 
                        0X00, 0X00, 0X00, 0X00, 0X00, 
                        0X00, 0X00, 0X00, 0X00, 0X00, 0X00 };

        /// <summary>
        /// 标准签名长度
        /// </summary>
        private const int SignLength = 128;

        /// <summary>
        /// 签名最大长度
        /// </summary>
        private const int MAXSignLenth = 512;

        /// <summary>
        /// 错误计数
        /// </summary>
        static int ErrorCount = 0;

        //版本号
        public const UInt32 Version3 = 50331648;
        #endregion

        #region 结构体定义

        /// <summary>
        /// All three device types keep their field initializer, DeviceType.CAFile.
        /// </summary>
        public CAAPI()
        {
        }

        /// <summary>
        /// Lets a caller choose the key, chain and other-certificate devices. Init reads
        /// LocalKeyDeviceType and LocalChainDeviceType; LoadCert reads OtherCertDeviceType.
        /// </summary>
        public CAAPI(uint nLocalKeyDeviceType, uint nLocalChainDeviceType, 
            UInt32 nOtherCertDeviceType)
        {
            this.LocalKeyDeviceType = nLocalKeyDeviceType;
            // Any value other than DeviceType.CAFile here makes Init ignore the file names passed
            // to it and open the fixed device name instead.
            this.LocalChainDeviceType = nLocalChainDeviceType;
            this.OtherCertDeviceType = nOtherCertDeviceType;
        }

        /// <summary>
        /// 证书信息
        /// </summary>
        public class CertInfo
        {
            /// <summary>
            /// 版本号
            /// </summary>
            public string version;
            /// <summary>
            /// 持有者主题
            /// </summary>
            public string owner;
            /// <summary>
            /// 颁发者主题
            /// </summary>
            public string issuer;
            /// <summary>
            /// 有效起始时间
            /// </summary>
            public string start;
            /// <summary>
            /// 有效期至
            /// </summary>
            public string end;
        }
        #endregion

        #region  公开方法

        /// <summary>
        /// 初始化CA组件
        /// </summary>
        /// 
        /// <param name="KeyFile">密钥文件或服务名</param>
        /// <param name="Password">密钥文件密码</param>
        /// <param name="CertChain"></param>
        /// <returns></returns>
        public bool Init(string KeyFile, string Password, string CertChain)
        {
            try
            {
                // The switch to the fixed device name depends on the chain device type only. When
                // it isn't CAFile, both the key and chain names are replaced, so the caller's
                // KeyFile and CertChain matter only in file mode.
                if (LocalChainDeviceType != (uint)DeviceType.CAFile)
                {
                    KeyFile = "usb1";
                    CertChain = "usb1";
                }

                // The native side writes the session handle into hSE, and every later call on this
                // instance passes it back. The timeout argument is 0, and of the two passwords
                // only the key password comes from the caller.
                caRet = CA.SEH_InitialSession(out hSE, LocalKeyDeviceType, KeyFile,
                    Password, 0, LocalChainDeviceType, CertChain, "");
            }
            catch
            {
                InitOk = false;
            }
            // The key name and password are cached only on success, because ChangePassword needs
            // both; on failure the earlier cached values stay. In device mode the cached key name
            // is the replaced fixed name, not the caller's argument.
            if (caRet == CAErr.SE_SUCCESS)
            {
                InitOk = true;
                m_keyFile = KeyFile;
                m_Password = Password;
            }
            else
            {
                InitOk = false;
                if (LocalKeyDeviceType == (uint)DeviceType.EKey)
                {
                    return false;
                }
            }
            return InitOk;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// 
        /// <param name="newPassword">新密码</param>
        /// <returns></returns>
        public bool ChangePassword(string newPassword)
        {
            // Needs a session opened by Init. The old password sent to the native call is the one
            // cached there, not one the caller supplies.
            if (InitOk)
            {
                caRet = CA.SEH_ChangePassword(hSE, LocalKeyDeviceType,
                    m_keyFile, m_Password, newPassword);
                if (caRet == CAErr.SE_SUCCESS)
                {
                    // Updating the cached password keeps it in step with the device, so a second
                    // ChangePassword on the same session sends the correct old password.
                    m_Password = newPassword;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// 
        /// <param name="SrcData">原数据</param>
        /// <param name="TarData">签名</param>
        /// <returns></returns>
        public bool Sign(byte[] SrcData, out byte[] TarData)
        {
            // TarData stays null on every failure path, so callers can test either the bool or the
            // array.
            TarData = null;
            if (InitOk)
            {
                // Fixed room of MAXSignLenth (512) bytes. The native call reports the bytes it
                // used through len, and only that prefix is copied out; for example, a 128-byte
                // signature gives a 128-byte TarData. A null SrcData throws at SrcData.Length
                // rather than returning false.
                byte[] sign = new byte[MAXSignLenth];
                UInt32 len = (UInt32)sign.Length;

                // Sign method code 3 is also what VerifySign passes. The two must match for
                // signatures made here to verify there.
                caRet = CA.SEH_SignData(hSE, SrcData, (UInt32)SrcData.Length, 
                    3, sign, out len);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    TarData = new byte[(int)len];
                    Array.Copy(sign, 0, TarData, 0, (int)len);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 加载证书
        /// </summary>
        /// 
        /// <param name="CertFile">证书名或ID</param>
        /// <param name="Cert">证书</param>
        /// <returns></returns>
        public bool LoadCert(string CertFile, out byte[] Cert)
        {
            byte[] Certtmp = null;
            Cert = Certtmp;
            if (InitOk)
            {
                // Starts with a 2400-byte buffer. On SE_ERROR_NO_ENOUGH_BUFFER the loop allocates
                // a new buffer sized by whatever length the call wrote into len, and tries again.
                // Success breaks out, and any other error returns false with Cert still null.
                ushort len = 2400;
                while (true)
                {
                    Certtmp = new byte[len];
                    // The device type is OtherCertDeviceType, not the key device type Init used,
                    // and the caller passes no password. CertFile names the certificate to read on
                    // that device.
                    caRet = CA.SEH_GetSelfCertificate(hSE, OtherCertDeviceType,
                        CertFile, "", Certtmp, out len);

                    if (caRet == CAErr.SE_SUCCESS)
                        break;
                    if (caRet == CAErr.SE_ERROR_NO_ENOUGH_BUFFER)
                        continue;
                    else
                        return false;
                }
                // Copies only the len bytes the call reported, dropping the unused tail of the
                // buffer.
                Cert = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    Cert[i] = Certtmp[i];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// 
        /// <param name="SrcData">被签数据</param>
        /// <param name="TarData">签名</param>
        /// <param name="Cert">签名证书</param>
        /// <returns></returns>
        public bool VerifySign(byte[] SrcData, byte[] TarData, byte[] Cert)
        {
            bool flag;
            if (InitOk)
            {
                // Uses the same sign method 3 as Sign. All three arrays must be non-null because
                // their Length is read here; a null argument throws NullReferenceException instead
                // of returning false. Cert.Length is narrowed to ushort to match the native
                // parameter, so lengths above 65535 wrap.
                caRet = CA.SEH_VerifySignData(hSE, SrcData, (UInt32)SrcData.Length, 
                    3, TarData, (UInt32)TarData.Length, Cert, (ushort)Cert.Length);

                // Only SE_SUCCESS counts as valid. Any other status reads as false, and the
                // specific reason stays in caRet.
                flag = (caRet == CAErr.SE_SUCCESS);
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// 
        /// <param name="srcData">原数据</param>
        /// <param name="tarData">打包后数据</param>
        /// <param name="Cert">加密证书</param>
        /// <returns></returns>
        public bool Envelope(byte[] srcData, out byte[] tarData, byte[] Cert)
        {
            tarData = null;
            // srcData is checked for null, but Cert is not: Cert.Length below throws on a null
            // certificate.
            if ((InitOk) && (srcData != null))
            {
                // Output room is the input length plus 256; for example, 1000 input bytes give a
                // 1256-byte buffer. The native call writes the actual envelope length into len,
                // and only that prefix is kept.
                byte[] tmpdata = new byte[srcData.Length + 256];
                UInt32 len = (UInt32)tmpdata.Length;
                // Envelope type 1 takes the recipient certificate. Expose passes type 2 with no
                // certificate, so the two methods form a pair over the same native function.
                caRet = CA.SEH_Envelope(hSE, 1, srcData, (UInt32)srcData.Length, 
                    tmpdata, out len, Cert, (ushort)Cert.Length);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    tarData = new byte[(int)len];
                    Array.Copy(tmpdata, 0, tarData, 0, (int)len);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// 
        /// <param name="tarData">打包后数据</param>
        /// <param name="srcData">解包后数据</param>
        /// <returns></returns>
        public bool Expose(byte[] tarData, out byte[] srcData)
        {
            srcData = null;
            if ((InitOk) && (tarData != null))
            {
                // The output buffer is only as large as the envelope. len goes in as that room and
                // comes back as the length of the opened data.
                byte[] tmpdata = new byte[tarData.Length];
                uint len = (UInt32)tmpdata.Length;

                // Type 2 pairs with type 1 in Envelope. A null certificate and length 0 are
                // passed.
                caRet = CA.SEH_Envelope(hSE, 2, tarData, (UInt32)tarData.Length, 
                    tmpdata, out len, null, 0);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    srcData = new byte[(int)len];
                    Array.Copy(tmpdata, 0, srcData, 0, (int)len);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 验证证书
        /// </summary>
        /// 
        /// <param name="Cert">证书</param>
        /// <returns></returns>
        public bool VerifyCert(byte[] Cert)
        {
            bool flag;

            if (InitOk)
            {
                // A null Cert throws at Cert.Length. The length is narrowed to ushort like the
                // native parameter.
                caRet = CA.SEH_VerifyCertificate(hSE, Cert, (ushort)Cert.Length);
                // Any non-success status, whatever the reason, gives false; caRet keeps the exact
                // code for GetErrorMessage.
                flag = (caRet == CAErr.SE_SUCCESS);
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// 文件签名
        /// </summary>
        /// 
        /// <param name="srcFile">原文件名</param>
        /// <param name="tarFile">签名后文件名</param>
        /// <returns></returns>
        public bool FileSign(string srcFile, string tarFile)
        {
            byte[] srcData;
            try
            {
                // Reads the whole source file in one Read call sized from FileInfo.Length. Any
                // exception while opening or reading becomes SJ_ERROR_FILE_READ_WRITE and false.
                FileInfo fi = new FileInfo(srcFile);
                FileStream fs = File.OpenRead(srcFile);

                srcData = new byte[fi.Length];
                fs.Read(srcData, 0, srcData.Length);
                fs.Close();
            }
            catch
            {
                caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                return false;
            }
            byte[] tarData;
            // Sign needs an open session. If it fails, caRet already holds the native error and no
            // target file is created.
            if (Sign(srcData, out tarData))
            {
                try
                {
                    // File.Create overwrites an existing target. Only the signature bytes are
                    // written, not the data, so checking it later needs both the original file and
                    // this one.
                    FileStream fs = File.Create(tarFile);
                    fs.Write(tarData, 0, tarData.Length);
                    fs.Close();
                }
                catch
                {
                    caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 文件打包签名
        /// </summary>
        /// 
        /// <param name="srcFile">原文件名</param>
        /// <param name="tarFile">加密后文件名</param>
        /// <param name="Cert">加密证书</param>
        /// <returns></returns>
        public bool FileEnvelopeSign(string srcFile, string tarFile, byte[] Cert)
        {
            byte[] srcData;
            try
            {
                // Same whole-file read as FileSign. Read errors become SJ_ERROR_FILE_READ_WRITE
                // before any cryptographic call runs.
                FileInfo fi = new FileInfo(srcFile);
                FileStream fs = File.OpenRead(srcFile);

                srcData = new byte[fi.Length];
                fs.Read(srcData, 0, srcData.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                return false;
            }

            byte[] srcData1;
            // With a certificate, the data is enveloped first, and the envelope is what gets
            // signed and stored. With a null certificate, the plaintext itself is signed and
            // stored.
            if (Cert != null)
            {
                byte[] tarData;
                // A failed Envelope returns false with caRet holding the native envelope error;
                // nothing is written.
                if (!Envelope(srcData, out tarData, Cert))
                    return false;
                srcData1 = tarData;
            }
            else
            {
                srcData1 = srcData;
            }
            byte[] sign;
            // The signature covers srcData1, the exact bytes written after it.
            // FileExposeVerifySign can therefore check the stored payload directly, before opening
            // it.
            if (Sign(srcData1, out sign))
            {
                try
                {
                    Thread.Sleep(500);
                    // The output layout is the signature bytes immediately followed by the
                    // payload, with no length field. The reader finds the split only if the
                    // signature is exactly SignLength (128) bytes.
                    FileStream fs = File.Create(tarFile);
                    fs.Write(sign, 0, sign.Length);
                    fs.Write(srcData1, 0, srcData1.Length);
                    fs.Close();
                }
                catch (Exception e)
                {
                    caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 文件解包验证
        /// </summary>
        /// 
        /// <param name="srcFile">原文件名</param>
        /// <param name="tarFile">解密后文件名</param>
        /// <param name="Cert">解密证书</param>
        /// <returns></returns>
        public bool FileExposeVerifySign(string srcFile, string tarFile, byte[] Cert)
        {

            byte[] srcData;
            byte[] sign;
            try
            {
                FileInfo fi = new FileInfo(srcFile);
                FileStream fs = File.OpenRead(srcFile);

                // Splits the file at SignLength: the first 128 bytes are the signature and the
                // rest is the payload. For example, a 1128-byte file gives a 128-byte signature
                // and a 1000-byte payload. A file shorter than 128 bytes makes the payload size
                // negative, which throws and is reported as SJ_ERROR_FILE_READ_WRITE.
                sign = new byte[SignLength];
                srcData = new byte[fi.Length - SignLength];
                fs.Read(sign, 0, sign.Length);
                fs.Read(srcData, 0, srcData.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                return false;
            }

            // Verification runs only when a certificate is supplied. With a null Cert, the
            // signature bytes are read but not checked.
            if ((Cert != null) && (!VerifySign(srcData, sign, Cert)))
            {
                return false;
            }
            // A null tarFile makes the call verify-only: it returns before any decryption or file
            // write.
            if (tarFile == null)
            {
                return true;
            }
            byte[] tarData;
            // The payload is always passed to Expose, so this pairs with files FileEnvelopeSign
            // wrote with a certificate. If Expose fails, caRet holds its native error and no
            // target file is created.
            if (Expose(srcData, out tarData))
            {
                try
                {
                    Thread.Sleep(500);
                    FileStream fs = File.Create(tarFile);
                    fs.Write(tarData, 0, tarData.Length);
                    fs.Close();
                }
                catch (Exception e)
                {
                    caRet = CAErr.SJ_ERROR_FILE_READ_WRITE;
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取证书PEM编码
        /// </summary>
        /// 
        /// <param name="src">原数组</param>
        /// <param name="pem">PEM编码</param>
        /// <returns></returns>
        public bool PEMEncode(byte[] src, out byte[] pem)
        {
            pem = null;
            UInt32 len = 0;

            // A null src, or no session, returns false without touching caRet, which may still
            // hold an earlier result.
            if (InitOk && (src != null))
            {
                // Gives the encoder twice the input size; for example, 300 input bytes allow 600
                // output bytes. len carries that room in and the written length out. An empty src
                // produces a zero-length buffer.
                byte[] tmpbuf = new byte[(src.Length) * 2];
                len = (UInt32)(src.Length * 2);
                caRet = CA.SEH_PEMEncode(hSE, src, (UInt32)src.Length, tmpbuf, ref len);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    pem = new byte[(int)len];
                    for (int i = 0; i < len; i++)
                        pem[i] = tmpbuf[i];

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 证书PEM解码
        /// </summary>
        /// 
        /// <param name="pem">证书PEM编码</param>
        /// <param name="tar">原数组</param>
        /// <returns></returns>
        public bool PEMDecode(byte[] pem, out byte[] tar)
        {
            tar = null;
            UInt32 len = 0;

            if (InitOk && (pem != null))
            {
                // The decoded output gets as much room as the PEM input. len goes in as that room
                // and comes back as the decoded length, which sets the size of tar.
                byte[] tmpbuf = new byte[pem.Length];
                len = (UInt32)pem.Length;
                caRet = CA.SEH_PEMDecode(hSE, pem, (UInt32)pem.Length, tmpbuf, ref len);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    tar = new byte[(int)len];
                    for (int i = 0; i < len; i++)
                        tar[i] = tmpbuf[i];

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 解编码PEM格式证书
        /// </summary>
        /// 
        /// <param name="certStr">证书PEM编码</param>
        /// <param name="Cert">证书</param>
        /// <returns></returns>
        public bool DecodeCert(string certStr, out byte[] Cert)
        {
            Cert = null;
            // The string becomes bytes through ASCIIEncoding, which replaces characters outside
            // ASCII with '?'. A null certStr throws from GetBytes.
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] pem = ascii.GetBytes(certStr);
            return PEMDecode(pem, out Cert);
        }

        /// <summary>
        /// 编码PEM格式证书
        /// </summary>
        /// 
        /// <param name="Cert">证书</param>
        /// <param name="certStr">证书PEM编码</param>
        /// <returns></returns>
        public bool EncodeCert(byte[] Cert, out string certStr)
        {
            certStr = null;

            byte[] PEM;
            if (!PEMEncode(Cert, out PEM))
            {
                return false;
            }

            ASCIIEncoding ascii = new ASCIIEncoding();
            // The PEM bytes are read back as ASCII text. On failure certStr stays null and caRet
            // holds PEMEncode's result.
            certStr = ascii.GetString(PEM, 0, PEM.Length);

            return true;
        }

        /// <summary>
        /// 对称加密字符串
        /// </summary>
        /// 
        /// <param name="src">原明文字符串</param>
        /// <param name="tar">加密后PEM串</param>
        /// <returns></returns>
        public bool EncryptString(string src, out string tar)
        {
            bool needUninit = false;
            tar = null;
            // Starting from SJ_ERROR_EMPTY makes retv false when no later step replaces caRet.
            caRet = CAErr.SJ_ERROR_EMPTY;
            // Opens a temporary session when none is open. needUninit records whether this call
            // opened it, so only a session created here is closed at the end; a caller's open
            // session is left open.
            if (!InitOk)
            {
                needUninit = Init("", "", "");
            }

            if (InitOk)
            {
                ASCIIEncoding ascii = new ASCIIEncoding();

                // ASCII encoding replaces any character outside ASCII with '?', so such characters
                // do not survive the round trip through DecryptString.
                byte[] srcData = ascii.GetBytes(src);
                // Ciphertext room is twice the plaintext length; for example, 10 characters give
                // 20 bytes. outlen goes in as that room and comes back as the bytes written. A
                // null src throws from GetBytes.
                byte[] tmpData = new byte[(srcData.Length) * 2];
                UInt32 inlen = (UInt32)(srcData.Length);
                UInt32 outlen = (UInt32)(tmpData.Length);
                caRet = CA.SEH_EncryptData(hSE, srcData, inlen, tmpData, ref outlen, sdbiKey);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    srcData = new byte[(int)outlen];
                    for (int i = 0; i < outlen; i++)
                        srcData[i] = tmpData[i];

                    // The PEM step reports through caRet, which PEMEncode overwrites, so retv
                    // below reflects the encoding as well as the encryption.
                    EncodeCert(srcData, out tar);
                }
            }

            // retv is taken before UnInit, because UnInit overwrites caRet with the status of
            // clearing the session.
            bool retv = (caRet == CAErr.SE_SUCCESS);

            if (needUninit)
            {
                UnInit();
            }

            return retv;
        }

        /// <summary>
        /// 对称解密字符串
        /// </summary>
        /// 
        /// <param name="src">待解密PEM编码的加密串</param>
        /// <param name="tar">原明文串</param>
        /// <returns></returns>
        public bool DecryptString(string src, out string tar)
        {
            bool needUninit = false;
            tar = null;
            caRet = CAErr.SJ_ERROR_EMPTY;
            if (!InitOk)
            {
                // Same temporary-session rule as EncryptString: only a session opened here is
                // closed at the end.
                needUninit = Init("", "", "");
            }

            byte[] srcData;
            // Decoding runs only when a session exists. A PEM decoding failure leaves caRet at
            // PEMDecode's error, so retv is false.
            if (InitOk && DecodeCert(src, out srcData))
            {
                // Plaintext room equals the ciphertext length. tarlen comes back as the real
                // plaintext length and sizes the copied array.
                byte[] tardata = new byte[srcData.Length];

                uint tarlen = (UInt32)tardata.Length;

                caRet = CA.SEH_DecryptData(hSE, srcData, (UInt32)srcData.Length, 
                    tardata, ref tarlen, sdbiKey);

                if (caRet == CAErr.SE_SUCCESS)
                {
                    ASCIIEncoding ascii = new ASCIIEncoding();
                    srcData = new byte[(int)tarlen];
                    for (int i = 0; i < tarlen; i++)
                        srcData[i] = tardata[i];

                    // Decoded with ASCII to match the encoding used in EncryptString.
                    tar = ascii.GetString(srcData);
                }
            }

            bool retv = (caRet == CAErr.SE_SUCCESS);

            if (needUninit)
            {
                UnInit();
            }

            return retv;
        }

        /// <summary>
        /// 释放环境变量
        /// </summary>
        public void UnInit()
        {
            try
            {
                // caRet receives the status of clearing the session. hSE keeps its old value, so
                // calls made after this rely on the InitOk checks.
                caRet = CA.SEH_ClearSession(hSE);
            }
            catch
            {
                InitOk = false;
            }
            // InitOk is cleared whether or not the native call throws, so every InitOk-guarded
            // method reports false until Init runs again.
            InitOk = false;
            return;
        }

        /// <summary>
        /// 查看证书信息
        /// </summary>
        /// 
        /// <param name="Cert">证书</param>
        /// <param name="ci">证书信息</param>
        /// <returns></returns>
        public bool GetCertInfo(byte[] Cert, out CertInfo ci)
        {
            ci = null;
            bool ret = false;

            if (InitOk)
            {
                ASCIIEncoding ascii = new ASCIIEncoding();
                byte[] a;
                CertInfo tmpci = new CertInfo();

                // Fields are read one at a time. The first item that fails returns false with ci
                // still null, so a partly filled CertInfo is never handed out; caRet then holds
                // that item's error code.
                if (!GetCertInfo(Cert, 1, out a))
                    return ret;
                string b = ascii.GetString(a);
                // The version text gets a "V" prefix; the other fields are stored as decoded.
                tmpci.version = "V" + b;
                if (!GetCertInfo(Cert, 5, out a))
                    return ret;
                b = ascii.GetString(a);
                tmpci.issuer = b;
                if (!GetCertInfo(Cert, 14, out a))
                    return ret;
                b = ascii.GetString(a);
                tmpci.owner = b;
                if (!GetCertInfo(Cert, 11, out a))
                    return ret;
                b = ascii.GetString(a);
                tmpci.start = b;
                if (!GetCertInfo(Cert, 12, out a))
                    return ret;
                b = ascii.GetString(a);
                tmpci.end = b;

                ci = tmpci;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 获取番号
        /// </summary>
        /// 
        /// <param name="cert">证书</param>
        /// <returns></returns>
        public string GetID(byte[] cert)
        {
            byte[] temp;
            // Reads item 2 and decodes it with Encoding.Default, not ASCII as the CertInfo
            // overload uses. With no session or a failed lookup, the result is an empty string.
            if (InitOk && GetCertInfo(cert, 2, out temp))
            {
                return Encoding.Default.GetString(temp);
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取所有证书信息
        /// </summary>
        /// 
        /// <param name="Cert">证书</param>
        /// <param name="ci">成功为证书信息，失败为Null</param>
        public void GetAllCertInfo(byte[] Cert, out AllCertInfo ci)
        {
            ci = null;
            // Unlike the CertInfo overload, every item here is optional. A failed lookup leaves
            // that field unset and the remaining ones are still filled, so ci is non-null whenever
            // a session exists.
            if (InitOk)
            {
                AllCertInfo cia = new AllCertInfo();

                byte[] tmp;
                if (GetCertInfo(Cert, 2, out tmp))
                {
                    string id = Encoding.Default.GetString(tmp);
                    // An 8-character ID starting with 0 loses that first character; for example,
                    // 01234567 becomes 1234567. IDs of any other length, or not starting with 0,
                    // are kept unchanged.
                    if (id.Length == 8 && id.StartsWith("0"))
                    {
                        id = id.Substring(1);
                    }
                    cia.ID = id;
                }

                if (GetCertInfo(Cert, 11, out tmp))
                {
                    cia.YouXiaoQiShi = Encoding.Default.GetString(tmp);
                }
                if (GetCertInfo(Cert, 12, out tmp))
                {
                    cia.YouXiaoQiZhi = Encoding.Default.GetString(tmp);
                }
                if (GetCertInfo(Cert, 17, out tmp))
                {
                    cia.YongHu_TongYongMing = Encoding.Default.GetString(tmp);
                }
                if (GetCertInfo(Cert, 19, out tmp))
                {
                    cia.YongHu_Email = Encoding.Default.GetString(tmp);
                }

                // Each of these helpers overwrites caRet. After this method, caRet reflects the
                // last native call made, not any earlier failure in the list.
                GetJiJianJuID(Cert, out cia.JiJianJuID);
                cia.NSRSBM = GetNSRSBM(Cert);
                cia.SHXYDM = GetSHXYDM(Cert);

                GetSwjgmc(Cert);
                ci = cia;
            }
        }

        /// <summary>
        /// 获取X509证书细目
        /// </summary>
        /// 
        /// <param name="Cert">DER编码证书</param>
        /// <param name="item">证书项</param>
        /// <param name="info">获取的数据</param>
        /// <returns>成功true；失败false</returns>
        public bool GetCertInfo(byte[] Cert, ushort item, out byte[] info)
        {
            info = null;
            // No InitOk check is made here. The other methods check it before calling, so a direct
            // caller must already have an open session. A null Cert throws at Cert.Length.
            byte[] tmp = new byte[2048];
            // retLen tells the native call it has 1024 bytes of room and comes back as the length
            // written. Only that prefix of tmp is copied into info.
            ushort retLen = 1024;

            caRet = CA.SEH_GetCertDetail(hSE, Cert, (ushort)Cert.Length, 
                item, tmp, ref retLen);

            if (caRet == CAErr.SE_SUCCESS)
            {
                info = new byte[retLen];

                for (int i = 0; i < retLen; i++)
                {
                    info[i] = tmp[i];
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取证书SR
        /// </summary>
        /// <param name="Cert">Cert字节信息</param>
        /// <param name="ID">获取的ID</param>
        /// <returns>true 获取ID号成功</returns>
        public bool GetCertUniqueID(byte[] Cert, out byte[] ID)
        {
            ID = null;
            // Fixed 100-byte buffer; len goes in as 100 and comes back as the ID length. Unlike
            // LoadCert, there is no retry with a larger buffer: a non-success status simply
            // returns false.
            byte[] tmp = new byte[100];
            ushort len = 100;
            caRet = CA.SEH_GetCertUniqueID(hSE, Cert, (ushort)Cert.Length, 
                tmp, ref len);
            if (caRet == CAErr.SE_SUCCESS)
            {
                ID = new byte[len];

                for (int i = 0; i < len; i++)
                {
                    ID[i] = tmp[i];
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 获取控件版本
        /// </summary>
        public uint Version
        {
            get
            {
                uint modualNo, version;
                // The status of SEH_ShowVersion is discarded and only the version output is
                // returned. The getter neither checks InitOk nor touches caRet.
                CA.SEH_ShowVersion(hSE, out modualNo, out version);
                return version;
            }
        }

        /// <summary>
        /// 获取社会信用代码
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns></returns>
        public string GetSHXYDM(byte[] cert)
        {
            // length starts at SignLength (128), reused here as a buffer size. It goes in as the
            // room in shxydm and comes back as the length of the value.
            UInt16 length = SignLength;
            byte[] shxydm = new byte[length];
            try
            {
                uint modualNo, version;
                CA.SEH_ShowVersion(hSE, out modualNo, out version);
                // Version3 is 50331648, which is 0x03000000. Only a version strictly greater than
                // that takes the OID lookup; otherwise the result is an empty string and no lookup
                // runs.
                if (version > Version3)
                {
                    caRet = CA.SEH_GetCertInfoByOID(hSE, cert, (UInt16)cert.Length,
                        "1.2.156.112570.11.210", shxydm, ref length);
                    // caRet is compared with 0, the value of SE_SUCCESS. A successful call that
                    // reports zero length also gives an empty string, and the bytes are decoded
                    // with Encoding.Default.
                    if (caRet == 0 && length > 0)
                        return Encoding.Default.GetString(shxydm, 0, length);
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                // Any exception, for example from a null cert at cert.Length, becomes an empty
                // string. caRet may then still hold an earlier value.
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取纳税人识别码
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns></returns>
        public string GetNSRSBM(byte[] cert)
        {
            // Same steps as GetSHXYDM: a 128-byte buffer, the Version3 check, and one OID lookup
            // whose bytes are decoded with Encoding.Default.
            UInt16 length = SignLength;
            byte[] swjgdm = new byte[length];
            try
            {
                uint modualNo, version;
                CA.SEH_ShowVersion(hSE, out modualNo, out version);
                if (version > Version3)
                {
                    // Only the OID string differs from GetSHXYDM. An empty string covers three
                    // cases: no lookup, a failed lookup, and a successful lookup with zero length.
                    caRet = CA.SEH_GetCertInfoByOID(hSE, cert, (UInt16)cert.Length,
                        "1.2.156.10260.4.1.5", swjgdm, ref length);
                    if (caRet == 0 && length > 0)
                        return Encoding.Default.GetString(swjgdm, 0, length);
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取税务机关统一编码
        /// </summary>
        /// <param name="cert">证书</param>
        /// <returns></returns>
        public string GetSWJGDM(byte[] cert)
        {
            // Same steps as GetSHXYDM with its own OID. On every failure path the result is an
            // empty string, not null.
            UInt16 length = SignLength;
            byte[] swjgdm = new byte[length];
            try
            {
                uint modualNo, version;
                CA.SEH_ShowVersion(hSE, out modualNo, out version);
                if (version > Version3)
                {
                    // caRet holds this lookup's status only when the version check passed.
                    caRet = CA.SEH_GetCertInfoByOID(hSE, cert, (UInt16)cert.Length,
                        "1.2.86.11.7.3", swjgdm, ref length);
                    if (caRet == 0 && length > 0)
                        return Encoding.Default.GetString(swjgdm, 0, length);
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取税务机关名称
        /// </summary>
        public string GetSwjgmc(byte[] cert)
        {
            // Same pattern as the other OID readers, so an old library version gives an empty
            // string without any native lookup.
            UInt16 length = SignLength;
            byte[] swjgdm = new byte[length];
            try
            {
                uint modualNo, version;
                CA.SEH_ShowVersion(hSE, out modualNo, out version);
                if (version > Version3)
                {
                    // The buffer and length are named swjgdm here but hold the value read for this
                    // OID.
                    caRet = CA.SEH_GetCertInfoByOID(hSE, cert, (UInt16)cert.Length,
                        "2.5.4.11", swjgdm, ref length);
                    if (caRet == 0 && length > 0)
                        return Encoding.Default.GetString(swjgdm, 0, length);
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 取集团ID番号（集团ID是唯一标识符）
        /// </summary>
        /// <param name="Cert">证书</param>
        /// <param name="ID">集团ID</param>
        /// <returns></returns>
        public bool GetJiJianJuID(byte[] Cert, out string ID)
        {
            ID = null;
            byte[] tmpID;
            // Returns false with ID null when the unique-ID lookup fails; caRet keeps the native
            // status.
            if (!GetCertUniqueID(Cert, out tmpID))
                return false;

            ID = ASCIIEncoding.ASCII.GetString(tmpID);
            // Upper-casing runs first, so lower-case jj is removed as well. For example, jj-12:ab
            // becomes JJ-12:AB, then -12:AB, then 12:AB, then 12AB.
            ID = ID.ToUpper().Replace("JJ", "").Replace("-", 
                "").Replace(":", "");

            return true;
        }

        /// <summary>
        /// 做集团证是否为 ca证
        /// </summary>
        /// <param name="Cert"></param>
        /// <returns></returns>
        public bool IsOneCertType(byte[] Cert)
        {
            uint aFlag = 0;

            // The status code is ignored and only aFlag decides the answer. A null Cert throws at
            // Cert.Length.
            CA.SEH_IsOneCertType(hSE, Cert, (uint)Cert.Length, ref aFlag);

            return aFlag == 1;
        }

        public void GetDeviceType()
        {
            int diffcaNum = 0;
            uint devType;
            // Only caRet records the outcome. The device count and device type outputs stay in
            // local variables.
            caRet = CA.SEH_GetDeviceList(hSE, ref diffcaNum, out devType);
        }
        #endregion

        #region 辅助函数
        /// <summary>
        /// Maps a numeric code to the same text as the CAErr summaries. 0 gives 成功. Any code
        /// without a case, including SE_ERROR_API_EXPIRED and both SJ_ codes, gives an empty
        /// string. Cast a CAErr to uint to use it, for example GetErrorMessage((uint)caRet).
        /// </summary>
        public static string GetErrorMessage(uint errorid)
        {
            string tmp = "";
            // 0x00 is SE_SUCCESS and is handled in the else branch, outside the switch.
            if (errorid != 0x00)
            {
                switch (errorid)
                {
                    case 0x82104400:
                        tmp = "装载动态库错误";
                        break;
                    case 0x82104401:
                        tmp = "内存分配错误";
                        break;
                    case 0x82104402:
                        tmp = "读私钥设备错误";
                        break;
                    case 0x82104403:
                        tmp = "私钥密码错误，请检查大小写";
                        break;
                    case 0x82104404:
                        tmp = "读证书链设备错误";
                        break;
                    case 0x82104405:
                        tmp = "证书链密码错误";
                        break;
                    case 0x82104406:
                        tmp = "读证书设备错误";
                        break;
                    case 0x82104407:
                        tmp = "证书密码错误";
                        break;
                    case 0x82104408:
                        tmp = "私钥超时";
                        break;
                    case 0x82104409:
                        tmp = "缓冲区太小";
                        break;
                    case 0x8210440a:
                        tmp = "初始化环境错误";
                        break;
                    case 0x8210440b:
                        tmp = "清除环境错误";
                        break;
                    case 0x8210440c:
                        tmp = "数字签名错误";
                        break;
                    case 0x8210440d:
                        tmp = "验证签名错误";
                        break;
                    case 0x8210440e:
                        tmp = "摘要错误";
                        break;
                    case 0x8210440f:
                        tmp = "证书格式错误";
                        break;
                    case 0x82104410:
                        tmp = "数字信封错误";
                        break;
                    case 0x82104411:
                        tmp = "从LDAP获取证书错误";
                        break;
                    case 0x82104412:
                        tmp = "证书已过期";
                        break;
                    case 0x82104413:
                        tmp = "获取证书链错误";
                        break;
                    case 0x82104414:
                        tmp = "证书链格式错误";
                        break;
                    case 0x82104415:
                        tmp = "验证证书链错误";
                        break;
                    case 0x82104416:
                        tmp = "证书已废除";
                        break;
                    case 0x82104417:
                        tmp = "CRL格式错误";
                        break;
                    case 0x82104418:
                        tmp = "连接OCSP服务器错误";
                        break;
                    case 0x82104419:
                        tmp = "OCSP请求编码错误";
                        break;
                    case 0x8210441a:
                        tmp = "OCSP回包错误";
                        break;
                    case 0x8210441b:
                        tmp = "OCSP回包格式错误";
                        break;
                    case 0x8210441c:
                        tmp = "OCSP回包过期";
                        break;
                    case 0x8210441d:
                        tmp = "OCSP回包验证签名错误";
                        break;
                    case 0x8210441e:
                        tmp = "证书状态未知";
                        break;
                    case 0x8210441f:
                        tmp = "对称加解密错误";
                        break;
                    case 0x82104420:
                        tmp = "获取证书信息错误";
                        break;
                    case 0x82104421:
                        tmp = "获取证书细目错误";
                        break;
                    case 0x82104422:
                        tmp = "获取证书唯一标识错误";
                        break;
                    case 0x82104423:
                        tmp = "获取证书扩展项错误";
                        break;
                    case 0x82104424:
                        tmp = "PEM编码错误";
                        break;
                    case 0x82104425:
                        tmp = "PEM解码错误";
                        break;
                    case 0x82104426:
                        tmp = "产生随机数错误";
                        break;
                    case 0x82104427:
                        tmp = "PKCS12参数错误";
                        break;
                    case 0x82104428:
                        tmp = "私钥格式错误";
                        break;
                    case 0x82104429:
                        tmp = "公私钥不匹配";
                        break;
                    case 0x8210442a:
                        tmp = "PKCS12编码错误";
                        break;
                    case 0x8210442b:
                        tmp = "PKCS12格式错误";
                        break;
                    case 0x8210442c:
                        tmp = "PKCS12解码错误";
                        break;
                    case 0x8210442d:
                        tmp = "非对称加解密错误";
                        break;
                    case 0x8210442e:
                        tmp = "OID格式错误";
                        break;
                    case 0x8210442f:
                        tmp = "LDAP地址格式错误";
                        break;
                    case 0x82104430:
                        tmp = "LDAP地址错误";
                        break;
                    case 0x82104431:
                        tmp = "连接LDAP服务器错误";
                        break;
                    case 0x82104432:
                        tmp = "LDAP绑定错误";
                        break;
                    case 0x82104433:
                        tmp = "没有OID对应的扩展项";
                        break;
                    case 0x82104434:
                        tmp = "获取证书级别错误";
                        break;
                    case 0x82104435:
                        tmp = "读取配置文件错误";
                        break;
                    case 0x82104436:
                        tmp = "私钥未载入";
                        break;
                    case 0x82104437:
                        tmp = "密码长度错误";
                        break;
                    case 0x82104450:
                        tmp = "设备端口错误";
                        break;
                    case 0x82104451:
                        tmp = "没有设备";
                        break;
                    case 0x82104452:
                        tmp = "驱动未安装成功";
                        break;
                    case 0x82104453:
                        tmp = "连接设备错误";
                        break;
                    case 0x82104454:
                        tmp = "设备已锁定";
                        break;
                    case 0x82104455:
                        tmp = "获取锁定次数错误";
                        break;
                    case 0x82104456:
                        tmp = "获取设备端口信息错误";
                        break;
                    case 0x82104457:
                        tmp = "检测到多个设备";
                        break;
                    case 0x82104458:
                        tmp = "自动检测设备错误";
                        break;
                    case 0x82104459:
                        tmp = "无法识别的设备";
                        break;
                    case 0x8210445A:
                        tmp = "不支持此操作";
                        break;
                    // Unlisted codes fall through here and leave tmp empty.
                    default:
                        break;
                }
            }
            else
                tmp = "成功";
            return tmp;
        }
        #endregion
    }
}
