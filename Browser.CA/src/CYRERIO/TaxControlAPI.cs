/*
 * Fills TaxBoxBase fields from ChinaTaxClientApi reads and reports the outcome as an int: 0
 * success, -1 for client code 167, -2 for any other non-zero code, and -3 when anything throws.
 * Both methods try first argument 0 and fall back to 1 on a non-zero code. GetTaxBoxNsrMC1 writes
 * Nsrsbh and then NsrName, while GetTaxBoxNsrMC writes only NsrName.
 */
using System;

namespace Browser.CYRERIO
{
    public static class TaxControlAPI
    {
        private static ChinaTaxClientApi chinaTaxClient = new ChinaTaxClientApi();

        /// <summary>
        /// 获取购方名称
        /// </summary>
        /// <param name="taxBoxBase"></param>
        /// <returns>0 : 成功  -1 ： 无Usbkey设备 -2 ： 获取失败</returns>
        public static int GetTaxBoxNsrMC1(TaxBoxBase taxBoxBase)
        {
            try
            {
                int nType = 0;//0 参数代表的法定证书（税务 UKEY） 1 参数代表的是软证书
                // nType records which first argument succeeded, so the follow-up read with 27 uses
                // the same one. For example, a failed read with 0 followed by code 0 with 1 sets
                // nType to 1.
                CertInfo ReadResult = chinaTaxClient.readCertInfoApi(0, 71);
                if (ReadResult != null && ReadResult.code != 0)
                {
                    ReadResult = chinaTaxClient.readCertInfoApi(1, 71);
                    if (ReadResult.code == 0)
                    {
                        nType = 1;
                    }
                    
                }

                // These codes belong to the fallback read when it ran. A null result from either
                // read throws on code and becomes -3.
                if (ReadResult.code == 167)
                {
                    return -1;
                }
                if (ReadResult.code == 0)
                {
                    taxBoxBase.Nsrsbh = ReadResult.certInfo;

                    // This second result's code is not checked, so NsrName takes certInfo even on
                    // failure. If this read throws, Nsrsbh has already been written.
                    ReadResult = chinaTaxClient.readCertInfoApi(nType, 27);
                    taxBoxBase.NsrName = ReadResult.certInfo;
                }
	            else
	            {
                    return -2;
	            }
                return 0;

            }
            catch (Exception)
            {
                return -3;
            }
        }
        /// <summary>
        /// 获取购方名称
        /// </summary>
        /// <param name="taxBoxBase"></param>
        /// <returns>0 : 成功  -1 ： 无Usbkey设备 -2 ： 获取失败</returns>
        public static int GetTaxBoxNsrMC(TaxBoxBase taxBoxBase)
        {
            try
            {
                CertInfo ReadResult = chinaTaxClient.readCertInfoApi(0, 27);
                if (ReadResult != null && ReadResult.code != 0)
                {
                    ReadResult = chinaTaxClient.readCertInfoApi(1, 27);
                }

                if (ReadResult.code == 167)
                {
                    return -1;
                }
                if (ReadResult.code == 0)
                {
                    taxBoxBase.NsrName = ReadResult.certInfo;
                }
                else
                {
                    return -2;
                }
                return 0;

            }
            catch (Exception)
            {
                return -3;
            }
        }
    }
}
