/*
 * Wraps a remote HTTP JSON service. The constructor logs in with the app key and an MD5-hashed
 * secret to get an access token. Each request method builds a JSON body, posts it through
 * PostToCyvovik and reshapes the reply into a BaseResult. PostToCyvovik signs every request from
 * the body, a timestamp, the shared token and the secret; when the reply carries NotLoginCode it
 * logs in again and retries once. Passwords are RSA-encrypted with the configured public key,
 * either inside the method or beforehand by the caller through RSAEncrypt. Exceptions from the
 * network, parsing or missing reply fields are caught by the request methods and returned as code
 * -999.
 */
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Browser.ApiMedium
{
    public class CyvovikEnterpriseApi
    {
        private string appKey;
        /// <summary>
        /// Never sent as is: login sends only its MD5 hex digest, and every request signature mixes
        /// it in.
        /// </summary>
        private string secret;
        /// <summary>
        /// Base64 DER public key in the SubjectPublicKeyInfo form that PublicKeyFactory.CreateKey
        /// parses in RSAEncrypt.
        /// </summary>
        private string publicKey;
        /// <summary>
        /// Null until a login succeeds. Every successful CyvovikOauth2Login replaces it, including
        /// the re-login inside PostToCyvovik. It is read both as the access_token header and as one
        /// part of the request signature.
        /// </summary>
        private string cyvovikAccessToken;
        /// <summary>
        /// Read once per instance through GetStringValue, from section Api, key CyvovikApiUrl of
        /// Browser.ini in the executable's folder, with a built-in default. Every path is appended
        /// to it.
        /// </summary>
        private readonly string QSY_WEB_URL = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", "CyvovikApiUrl", "https://api.qixiangyun.com");

        /// <summary>
        /// A reply code equal to this makes PostToCyvovik log in again and retry once.
        /// </summary>
        public const int NotLoginCode = 40100;
        public const int SflxError = 4050;

        public CyvovikEnterpriseApi(string appkey, string appsecret, string publickey)
        {
            appKey = appkey;
            secret = appsecret;
            publicKey = publickey;
            // The OR adds TLS 1.2 to the allowed protocols without removing any that are already
            // enabled. The setting is process-wide, not per instance.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // The result of the login is ignored. If it fails, cyvovikAccessToken stays null and the
            // first PostToCyvovik call goes out with an empty token.
            CyvovikOauth2Login();
        }

        /// <summary>
        /// Sends client_id and, as client_secret, the 32-char lowercase MD5 hex of secret. Only a
        /// reply with code "2000" stores data.access_token. A blank reply keeps the generic
        /// message, a non-2000 reply uses its own message, and an exception adds its message after
        /// a prefix. Every failure is logged and returns -999, and the previous token stays
        /// unchanged.
        /// </summary>
        private BaseResult CyvovikOauth2Login()
        {
            string errMsg = "CyvovikOauth2Login未知错误";
            try
            {
                string url = QSY_WEB_URL + "/v2/public/oauth2/login";
                var client = new WebClientHeir(30000);
                client.Encoding = Encoding.UTF8;
                client.Headers.Add("Content-Type", "application/json");
                string txt = client.UploadString(url, JsonConvert.SerializeObject(new
                {
                    grant_type = "client_credentials",
                    client_id = appKey,
                    client_secret = MD5Encrypt32(secret)
                }));
                if (!string.IsNullOrWhiteSpace(txt))
                {
                    JObject jo = JObject.Parse(txt);
                    // A reply with no code field throws here and is reported through the catch.
                    if (jo["code"].ToString() == "2000")
                    {
                        cyvovikAccessToken = jo["data"]["access_token"].ToString();
                        return BaseResult.SuccessResult(cyvovikAccessToken);
                    }
                    else
                    {
                        errMsg = jo["message"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }
            LogManager.Error("CyvovikOauth2Login：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 创建非税统一客户信息
        /// </summary>
        /// <param name="aggOrgName">名称</param>
        /// <param name="nsrsbh">纳税人识别号</param>
        /// <param name="dq">地区编码</param>
        /// <param name="gdsdlzh">管理局的代理账号</param>
        /// <param name="gdsdlmm">管理局的代理密码</param>
        /// <param name="gdsdlfs">管理局的代理方式</param>
        /// <param name="grdlfs">国地的代理方式</param>
        /// <param name="zrrsfzh">自然人身份证号</param>
        /// <param name="gryhm">办税员姓名</param>
        /// <param name="gryhmm">办税员姓名的RSA编码密码</param>
        /// <param name="sjhm">手机号</param>
        /// <param name="bssjhm">办税人手机号</param>
        /// <param name="sflx">身份类型，AUTO，FDDBR,XZBSY</param>
        /// <param name="isCollection">是否已收藏</param>
        /// <param name="isFprz">是否开通发票认证 true 开通/false 不开通 不传默认为false 当为发票认证客户时，会添加税种和税目并开通发票认证属性</param>
        /// <returns></returns>
        public BaseResult CyvovikOrgCreateInfo(string aggOrgName, string nsrsbh, string dq, string gdsdlzh, string gdsdlmm,
            string grdlfs, string zrrsfzh, string gryhm, string gryhmm, string sjhm, string bssjhm, string gdsdlfs = "11",
            string sflx = null,bool? isCollection=null, bool isFprz = false, int? encryptionType=null)
        {
            string errMsg;
            try
            {
                // gdsdlmm and gryhmm are sent exactly as passed. The account fields are nested
                // under authAccount, while aggOrgName, nsrsbh and the flags sit at the top level.
                string data = JsonConvert.SerializeObject(new
                {
                    aggOrgName,
                    nsrsbh,
                    isCollection,
                    isFprz,
                    encryptionType,
                    authAccount = new
                    {
                        dq,
                        gdsdlfs,
                        gdsdlzh,
                        gdsdlmm = gdsdlmm,
                        grdlfs = grdlfs,
                        zrrsfzh = zrrsfzh,
                        gryhm = gryhm,
                        gryhmm = gryhmm,
                        sjhm = sjhm,
                        bssjhm = bssjhm,
                        sflx = sflx
                    }
                });
                var br = PostToCyvovik("/v2/public/org/createInfo", data, true);
                if (br.Code == 0)
                {
                    // On success the raw data token is replaced by its aggOrgId as a string, so
                    // callers read br.Data as a string id. A reply without aggOrgId throws and
                    // comes back as -999.
                    br.Data = (br.Data as JToken)["aggOrgId"].ToString();
                }
                return br;
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求QxyOrgCreateInfo异常：" + ex.Message;
            }

            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 企享云创建企业
        /// </summary>
        /// <param name="aggOrgName"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="dq"></param>
        /// <param name="gdsdlfs"></param>
        /// <param name="gryhmm">需经过RSAEncrypt加密</param>
        /// <param name="bssjhm"></param>
        /// <returns></returns>
        public BaseResult CyvovikOrgCreate(string aggOrgName, string nsrsbh, string dq, string gryhmm, string bssjhm, string gdsdlfs = "11")
        {
            string errMsg;
            try
            {
                // Sends a flat body. gryhmm is passed through unchanged, unlike the cookie methods
                // below, which encrypt it themselves.
                string data = JsonConvert.SerializeObject(new
                {
                    dq,
                    gdsdlfs,
                    gryhmm,
                    bssjhm,
                    nsrsbh,
                    aggOrgName
                });
                var br = PostToCyvovik("/v2/public/org/create", data, true);
                if (br.Code == 0)
                {
                    // Same aggOrgId reshaping as in CyvovikOrgCreateInfo.
                    br.Data = (br.Data as JToken)["aggOrgId"].ToString();
                }
                return br;
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikOrgCreate：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 关联客户cookie
        /// </summary>
        /// <param name="aggOrgId"></param>
        /// <param name="dlfs"></param>
        /// <param name="gryhm"></param>
        /// <param name="gryhmm"></param>
        /// <param name="cutNsrsbh"></param>
        /// <param name="cutSflx"></param>
        /// <returns></returns>
        public BaseResult CyvovikLoginExtCutCookie(string aggOrgId, string gryhm, string gryhmm, string cutNsrsbh, bool isBrowser = false, bool isDppt = true, string sjhm = null, string cutSflx = null
            , string dlfs = "SZZS")
        {
            string errMsg;
            try
            {
                // dlfs, aggOrgId, gryhm and gryhmm are always sent, with gryhmm unchanged.
                // cutNsrsbh, sjhm and cutSflx are added only when non-blank, so an empty string
                // counts as absent. isBrowser and isDppt are always included, defaulting to false
                // and true.
                Dictionary<string, object> param = new Dictionary<string, object>{
                    {"dlfs",dlfs},
                    {"aggOrgId",  aggOrgId },
                    {"gryhm",gryhm },
                    {"gryhmm", gryhmm  },
                };
                if (!string.IsNullOrWhiteSpace(cutNsrsbh))
                {
                    param.Add("cutNsrsbh", cutNsrsbh);
                }
                param.Add("isBrowser", isBrowser);
                if (!string.IsNullOrWhiteSpace(sjhm))
                {
                    param.Add("sjhm", sjhm);
                }
                if (!string.IsNullOrWhiteSpace(cutSflx))
                {
                    param.Add("cutSflx", cutSflx);
                }
                param.Add("isDppt", isDppt);
                string datas = JsonConvert.SerializeObject(param);
                var br = PostToCyvovik("/v2/public/login/ext/cutCookie", datas, true);
                if (br.Code == 0)
                {
                    // On success the data is reduced to its tpass value as a string. A reply
                    // without tpass throws and becomes -999.
                    br.Data = (br.Data as JToken)["tpass"].ToString();
                }
                return br;
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikLoginExtCutCookie：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 检查是否有缓存cookie
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <param name="areaCode">地区编码请传手机账号地区编码,传手机账号所属的地区编码</param>
        /// <param name="gryhm">个人用户名</param>
        /// <param name="gryhmm">个人密码，RSA加密</param>
        /// <param name="sjhm">手机号</param>
        /// <returns></returns>
        public BaseResult CyvovikCheckAppCache(string nsrsbh, string areaCode, string gryhm, string gryhmm, string sjhm)
        {
            string errMsg;
            try
            {
                // Encrypts gryhmm here with the instance publicKey, so callers pass it
                // unencrypted. A bad key, or a password too long for the key, throws and becomes
                // -999.
                string datas = JsonConvert.SerializeObject(new Dictionary<string, object>{
                     { "nsrsbh", nsrsbh },
                     { "areaCode", areaCode},
                     { "gryhm",gryhm},
                     {"gryhmm", RSAEncrypt(publicKey, gryhmm) },
                     {"sjhm", sjhm },
            });
                // The reply data is returned as the raw JToken.
                return PostToCyvovik("/v2/public/login/app/checkAppCache", datas, true);
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikCheckAppCache：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 获取不需要加密的cookie
        /// </summary>
        /// <param name="nsrsbh">纳税人税号</param>
        /// <param name="areaCode">纳税人税号归属的地区编码</param>
        /// <param name="gryhm">个人用户名</param>
        /// <param name="gryhmm">个人密码，RSA加密</param>
        /// <param name="sjhm">手机号</param>
        /// <param name="sflx">身份</param>
        /// <param name="aggOrgId">客户聚合id</param>
        /// <returns></returns>
        public BaseResult CyvovikEtaxCookie(string nsrsbh, string areaCode, string gryhm, string gryhmm, string sjhm, string sflx = "AUTO", string aggOrgId = null)
        {
            string errMsg;
            try
            {
                // gryhmm is encrypted here, and encryptionType is always 1. sflx defaults to AUTO,
                // and aggOrgId is added only when non-blank.
                Dictionary<string, object> param = new Dictionary<string, object>{
                    { "nsrsbh", nsrsbh },
                    { "areaCode", areaCode},
                    { "gryhm",gryhm},
                    {"gryhmm", RSAEncrypt(publicKey, gryhmm) },
                    {"encryptionType",1 },
                    {"sflx", sflx },
                    {"sjhm", sjhm },
                };
                if (!string.IsNullOrWhiteSpace(aggOrgId))
                {
                    param.Add("aggOrgId", aggOrgId);
                }
                string datas = JsonConvert.SerializeObject(param);
                return PostToCyvovik("/v2/public/login/ext/etaxcookie", datas, true);
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikEtaxCookie：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// 获取非税第三方代理获取cookie
        /// </summary>
        /// <param name="nsrsbh">税号</param>
        /// <param name="areaCode">地区编码</param>
        /// <param name="gryhm">个人用户名</param>
        /// <param name="gryhmm">个人用户密码，使用publickey进行rsa加密</param>
        /// <param name="sjhm">手机号</param>
        /// <param name="dljgNsrsbh">第三方通过平台登录的税号，进行传递</param>
        /// <returns></returns>
        public BaseResult CyvovikAgentEtaxCookie(string nsrsbh, string areaCode, string gryhm, string gryhmm, string sjhm, string dljgNsrsbh)
        {
            string errMsg;
            try
            {
                // The nsrsbh key carries dljgNsrsbh, while the nsrsbh argument goes out as
                // targetNsrsbh.
                string datas = JsonConvert.SerializeObject(new Dictionary<string, object>{
                    { "nsrsbh", dljgNsrsbh },
                    { "areaCode", areaCode},
                    { "gryhm",gryhm},
                    {"gryhmm", RSAEncrypt(publicKey, gryhmm) },
                    {"sjhm", sjhm },
                    {"targetNsrsbh",nsrsbh}
                });
                return PostToCyvovik("/v2/public/agent/login/etaxCookie", datas, true);
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikEtaxCookie：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }

        /// <summary>
        /// Posts taskId and smsCode together with nsrsbh. The reply data comes back unreshaped.
        /// </summary>
        public BaseResult CyvovikEtaxPushSms(string nsrsbh, string taskId, string smsCode)
        {
            string errMsg;
            try
            {
                string datas = JsonConvert.SerializeObject(new Dictionary<string, object>{
                    { "nsrsbh", nsrsbh },
                    { "taskId", taskId},
                    { "smsCode",smsCode},
                });
                return PostToCyvovik("/v2/public/login/ext/etaxpushsms", datas,true);
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikEtaxPushSms：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }


        /// <summary>
        /// Agent variant: the same body without nsrsbh, posted to the agent path.
        /// </summary>
        public BaseResult CyvovikAgentEtaxPushSms(string taskId, string smsCode)
        {
            string errMsg;
            try
            {
                string datas = JsonConvert.SerializeObject(new Dictionary<string, object>{
                    { "taskId", taskId},
                    { "smsCode",smsCode},
                });
                return PostToCyvovik("/v2/public/agent/login/etaxpushsms", datas, true);
            }
            catch (Exception ex)
            {
                errMsg = "企享云请求异常：" + ex.Message;
            }

            LogManager.Error("CyvovikEtaxPushSms：" + errMsg);
            return BaseResult.ErrorResult(-999, errMsg);
        }



        /// <summary>
        /// Takes a path, not a full URL. Unlike the public methods it catches nothing, so network
        /// errors, JSON parse errors and a non-numeric code reach the caller's catch. Code "2000"
        /// gives success with data as a JToken. An empty body gives -999 with the default message.
        /// Any other code gives that code with the reply's message.
        /// </summary>
        private BaseResult PostToCyvovik(string url, string parms, bool reLoginWhenNo = true, int timeout = 66000)
        {
            url = QSY_WEB_URL + url;
            var client = new WebClientHeir(timeout);
            client.Encoding = Encoding.UTF8;
            client.Headers.Add("Content-Type", "application/json");
            client.Headers.Add("access_token", cyvovikAccessToken);
            // The same req_date value goes into the header and into the signature, so both must
            // come from this one call.
            string req_date = TimeUtil.GetNetTimeStamp();
            client.Headers.Add("req_date", req_date);
            // Uses the token as it is at this moment. The retry below builds a fresh client, so it
            // signs with the token from the re-login.
            string sign = ReqSign(parms, req_date, cyvovikAccessToken, secret);
            client.Headers.Add("req_sign", $"API-SV1:{appKey}:{sign}");

            var txt = client.UploadString(url, parms);
            int code = -999;
            string message = "QXY接口请求失败";
            if (!string.IsNullOrWhiteSpace(txt))
            {
                JObject jo = JObject.Parse(txt);
                if (jo["code"].ToString() == "2000")
                {
                    return BaseResult.SuccessResult(jo["data"]);
                }
                else
                {
                    LogManager.Error(url + "请求失败：" + txt);
                    code = int.Parse(jo["code"].ToString());
                    if (code == NotLoginCode)
                    {
                        message = jo["message"].ToString();
                        // The retry passes false, so a second not-logged-in reply returns the
                        // error instead of recursing again. The login result itself is not
                        // checked; the retry shows whether it worked.
                        if (reLoginWhenNo)
                        {
                            CyvovikOauth2Login();
                            // url already starts with the base, so the base is cut off before the
                            // recursive call adds it again. For example, base +
                            // "/v2/public/login/ext/etaxpushsms" goes back as
                            // "/v2/public/login/ext/etaxpushsms".
                            return PostToCyvovik(url.Substring(QSY_WEB_URL.Length), parms, false, timeout);
                        }
                        else
                        {
                            return BaseResult.ErrorResult(code, message);
                        }
                    }

                    message = jo["message"].ToString();
                }
            }
            return BaseResult.ErrorResult(code, message);
        }



        /// <summary>
        /// Joins method, the MD5 hex of the body, req_date, the token and the secret with
        /// underscores. It then takes the MD5 hex of that string and Base64-encodes its 32 ASCII
        /// characters, so the result is always 44 characters ending in one '='. A null token joins
        /// as an empty segment.
        /// </summary>
        private static string ReqSign(string parms, string req_date, string access_token, string secret, string method = "POST")
        {
            string sign = method + "_" + MD5Encrypt32(parms) + "_" + req_date + "_" + access_token + "_" + secret;
            sign = Convert.ToBase64String(Encoding.UTF8.GetBytes(MD5Encrypt32(sign)));
            return sign;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and returns the 16-byte digest as 32 lowercase hex characters,
        /// two per byte; for example, byte 0x0A becomes "0a". A null input throws from GetBytes.
        /// </summary>
        private static string MD5Encrypt32(string password)
        {
            string pwd = string.Empty;
            MD5 md5 = MD5.Create("md5");//实例化一个md5对像
                                        // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                pwd = pwd + s[i].ToString("x2");
            }
            return pwd;
        }


        /// <summary>
        /// Parses publicKey with BouncyCastle and moves its modulus and exponent into an
        /// RSACryptoServiceProvider through XML. It then encrypts the UTF-8 data with PKCS#1 v1.5
        /// padding, which the false argument selects. The padding is random, so the output differs
        /// on every call. The output is as long as the modulus, e.g. 256 bytes or 344 Base64
        /// characters for a 2048-bit key, and the input may be at most the modulus size in bytes
        /// minus 11.
        /// </summary>
        public static string RSAEncrypt(string publicKey, string data)
        {
            // A key that is not RSA makes the cast yield null, and the next use throws.
            RsaKeyParameters RootCApub = PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)) as RsaKeyParameters;
            string publicKey0;

            using (RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider())
            {
                RSAParameters rp = new RSAParameters()
                {
                    Modulus = RootCApub.Modulus.ToByteArrayUnsigned(),
                    Exponent = RootCApub.Exponent.ToByteArrayUnsigned()
                };
                Rsa.ImportParameters(rp);
                publicKey0 = Rsa.ToXmlString(false);
            }

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey0);//加载公钥
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(data), false));//返回加密后的密文
            }
        }

        /// <summary>
        /// Process-wide registry. This class never reads or writes it, so callers choose its keys
        /// and decide when entries are added.
        /// </summary>
        public static Dictionary<string, CyvovikEnterpriseApi> Instances { get; } = new Dictionary<string, CyvovikEnterpriseApi>();
    }
}
