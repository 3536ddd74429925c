/*
 * Maps each regional tax bureau to the web addresses a client uses for that region, and maps
 * registration area codes to regions. A static table holds one entry per region with its e-tax
 * portal, login, home and declaration pages, invoice platform addresses and a few optional extras.
 * ToFpdkAreaType turns a registration area code string into an FpdkAreaType. It first tests fixed
 * four-character prefixes for the municipalities and the separately listed cities, then matches
 * the code's first three characters against the codes in the table. GetTaxUrls takes an
 * FpdkAreaType, finds its entry in the same table and returns three of that entry's addresses in a
 * fixed order. Both methods only read the shared TaxUrlTableList, so their results depend on the
 * order of its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SwEnvTestTool.Models
{
    /// <summary>
    /// One row of the region table: the region's FpdkAreaType key, its registration area code, a
    /// display name and its addresses. Addresses that hold one value are strings that may be null.
    /// Addresses that can hold several are string arrays that start out empty.
    /// </summary>
    public class EtaxUrlTable
    {
        /// <summary>
        /// Built once when the type is first used; each FpdkAreaType shown appears in exactly one
        /// entry. Order matters: every province entry comes before the city entries that share its
        /// first two digits (辽宁省 before 大连市, 浙江省 before 宁波市, 福建省 before 厦门市, 山东省 before 青岛市, 广东省
        /// before 深圳市). ToFpdkAreaType takes the first entry whose code matches a three-character
        /// prefix, so a province must stay ahead of its cities or province codes would resolve to a
        /// city.
        /// </summary>
        public static List<EtaxUrlTable> TaxUrlTableList = new List<EtaxUrlTable>() {
            new EtaxUrlTable()
            {
                // Codes are eight characters. Provinces use two digits followed by zeros
                // (13000000). Municipalities use 1101, 1201, 3101 or 5001 followed by zeros.
                // Cities with their own entry use their own four digits (21020000, 33020000,
                // 35020000, 37020000, 44030000). Any property an entry leaves out keeps its
                // default: arrays stay empty and strings stay null. QdUrl1 is set only for 内蒙古自治区,
                // 上海市 and 广东省; EtaxSbxmUrls only for 河北省, 安徽省 and 广东省; a non-null SbwbUrl only for
                // 青岛市 and 广东省; and a non-null ZwUrl only for 江苏省.
                registerAreaCode = "11010000",
                FpdkAreaType = FpdkAreaType.北京市,
                AreaName = "北京市",
                EtaxUrl = "https://etax.beijing.chinatax.gov.cn/xxmh/html/index.html"
                , FpdkUrl = "https://fpdk.beijing.chinatax.gov.cn/",
                 IsNoCyrerio = true
                ,  JumpUrl = "https://fpdk.beijing.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.beijing.chinatax.gov.cn/sso/login" }
                ,EtaxHomeUrls = new string[1]{"https://etax.beijing.chinatax.gov.cn/xxmh/html/index_login.html"}
                ,  EtaxSbUrls = new string[1]{"https://etax.beijing.chinatax.gov.cn/sbzs-cjpt-web/biz/sbqc/sbqc_aqsb/setting/lhSbbbs.jsp" }
                ,  QdUrl = "https://dppt.beijing.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "12010000",
                FpdkAreaType = FpdkAreaType.天津市,
                AreaName = "天津市",
                EtaxUrl = "https://etax.tianjin.chinatax.gov.cn/"
                , FpdkUrl = "https://fpdk.tianjin.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.tianjin.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.tianjin.chinatax.gov.cn/apps/view/userLogin.html" }
                ,EtaxHomeUrls = new string[1]{"https://etax.tianjin.chinatax.gov.cn/apps/view/main.html"}
                ,  EtaxSbUrls = new string[1]{"https://etax.tianjin.chinatax.gov.cn/web/online/onlineReport/jsp/declare/index.html?" }
                ,  QdUrl = "https://dppt.tianjin.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "13000000",
                FpdkAreaType = FpdkAreaType.河北省,
                AreaName = "河北省",
                 EtaxUrl = "https://etax.hebei.chinatax.gov.cn/bszm-web/apps/views-zj/index/index.html"
                , FpdkUrl = "https://fpdk.hebei.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.hebei.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.hebei.chinatax.gov.cn/bszm-web/apps/views-zj/index/index.html" }
                ,  EtaxHomeUrls = new string[1]{"https://etax.hebei.chinatax.gov.cn/bszm-web/apps/views-zj/home/home.html"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.hebei.chinatax.gov.cn/bszm-web/apps/views-zj/publicPages/allFunctions.html?tab=panel-22020#menu-2202030" ,
                    "https://etax.hebei.chinatax.gov.cn/bszm-web/apps/views-zj/home/home.html" }
                ,EtaxSbxmUrls = new string[1] { "https://etax.hebei.chinatax.gov.cn/sbzx-web/apps/views/public/sb_success.html?sbzlDm=" }
                , QdUrl = "https://dppt.hebei.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "14000000",
                FpdkAreaType = FpdkAreaType.山西省,
                AreaName = "山西省",
                 EtaxUrl = "https://etax.shanxi.chinatax.gov.cn/main"
                , FpdkUrl = "https://fpdk.shanxi.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.shanxi.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.shanxi.chinatax.gov.cn/login" }
                ,  EtaxHomeUrls = new string[2]{"https://etax.shanxi.chinatax.gov.cn/initBasicInfo","https://etax.shanxi.chinatax.gov.cn/main" }
                , EtaxSbUrls = new string[1]{"https://etax.shanxi.chinatax.gov.cn/sbjs2/wysb" }
                ,  QdUrl = "https://dppt.shanxi.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "15000000",
                FpdkAreaType = FpdkAreaType.内蒙古自治区,
                AreaName = "内蒙古自治区",
                EtaxUrl = "https://etax.neimenggu.chinatax.gov.cn/sword?ctrl=LnGdsPortalCtrl_openWin"
                , FpdkUrl = "https://fpdk.neimenggu.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.neimenggu.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.neimenggu.chinatax.gov.cn"}
                 , QdUrl = "https://dppt.neimenggu.chinatax.gov.cn:8443"
                , QdUrl1="https://nsfw.neimenggu.chinatax.gov.cn"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "21000000",
                FpdkAreaType = FpdkAreaType.辽宁省,
                AreaName = "辽宁省",
                EtaxUrl = "https://etax.liaoning.chinatax.gov.cn/sword?ctrl=LnGdsPortalCtrl_openWin"
                , FpdkUrl = "https://fpdk.liaoning.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.liaoning.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.liaoning.chinatax.gov.cn"}
                 , QdUrl = "https://dppt.liaoning.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "21020000",
                FpdkAreaType = FpdkAreaType.大连市,
                AreaName = "大连市",
                EtaxUrl = "https://etax.dalian.chinatax.gov.cn/portal"
                , FpdkUrl = "https://sbf.dalian.chinatax.gov.cn:8401/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://sbf.dalian.chinatax.gov.cn:8401/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.dalian.chinatax.gov.cn/portal"}
                 , QdUrl = "https://dppt.dalian.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "22000000",
                FpdkAreaType = FpdkAreaType.吉林省,
                AreaName = "吉林省",
                EtaxUrl = "https://etax.jilin.chinatax.gov.cn:10812/sword?ctrl=LnGdsPortalCtrl_openWin"
                , FpdkUrl = "https://fpdk.jilin.chinatax.gov.cn:4431/",
                 IsNoCyrerio = false

                ,  JumpUrl = "https://fpdk.jilin.chinatax.gov.cn:4431/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.jilin.chinatax.gov.cn:10812/sword?ctrl=LnGdsPortalCtrl_openWin"}
                 , QdUrl = "https://dppt.jilin.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "23000000",
                FpdkAreaType = FpdkAreaType.黑龙江省,
                AreaName = "黑龙江省",
                EtaxUrl = "https://etax.heilongjiang.chinatax.gov.cn/"
                , FpdkUrl = "https://fpdk.heilongjiang.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.heilongjiang.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.heilongjiang.chinatax.gov.cn/"}
                 , QdUrl = "https://dppt.heilongjiang.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "31010000",
                FpdkAreaType = FpdkAreaType.上海市,
                AreaName = "上海市",
                EtaxUrl = "https://etax.shanghai.chinatax.gov.cn/wszx-web/bszm/apps/views/beforeLogin/indexBefore/pageIndex.html#/"
                , FpdkUrl = "https://fpdk.shanghai.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.shanghai.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.shanghai.chinatax.gov.cn/wszx-web/bszm/apps/views/beforeLogin/indexBefore/pageIndex.html" }
            ,  EtaxHomeUrls = new string[1]{"https://etax.shanghai.chinatax.gov.cn/wszx-web/bszm/apps/views/companyPage/desktopTax.html"}
            ,  EtaxSbUrls = new string[1]{"https://etax.shanghai.chinatax.gov.cn/wszx-web/bszm/apps/views/publicPage/menuFunctions.html?" }
                ,  QdUrl = "https://dppt.shanghai.chinatax.gov.cn:8443"
                ,QdUrl1= "https://shanghai.chinatax.gov.cn/znzx/znzxnsr/main"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "32000000",
                FpdkAreaType = FpdkAreaType.江苏省,
                AreaName = "江苏省",
                EtaxUrl = "https://etax.jiangsu.chinatax.gov.cn/portal/index.do"
                , FpdkUrl = "https://fpdk.jiangsu.chinatax.gov.cn:81/",
                 IsNoCyrerio =true

                    ,  JumpUrl = "https://fpdk.jiangsu.chinatax.gov.cn:81/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.jiangsu.chinatax.gov.cn/portal/index.do"}
                 , QdUrl = "https://dppt.jiangsu.chinatax.gov.cn:8443"
                , ZwUrl ="http://www.jszwfw.gov.cn/col/col140096/index.html"
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "33000000",
                FpdkAreaType = FpdkAreaType.浙江省,
                AreaName = "浙江省",
                EtaxUrl = "https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html"
                , FpdkUrl = "https://fpdk.zhejiang.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.zhejiang.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/index.html" }
               ,EtaxHomeUrls = new string[1]{"https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/wybs/index.html"}
                ,  EtaxSbUrls = new string[5]{"https://etax.zhejiang.chinatax.gov.cn/zjgfzjdzswjsbweb/pages/sb/nssb/sb_nssb.html",
                "https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html",
            "https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/wybs/index.html",
            "https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/hdzx/index.html",
            "https://etax.zhejiang.chinatax.gov.cn/zjgfdzswj/main/home/gzfw/index.html"
            }
                ,  QdUrl = "https://dppt.zhejiang.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "33020000",
                FpdkAreaType = FpdkAreaType.宁波市,
                AreaName = "宁波市",
                EtaxUrl = "https://etax.ningbo.chinatax.gov.cn/nbdzswj-web/apps/views/beforeLogin/indexBefore/pageIndex.html"
                , FpdkUrl = "https://fpdk.ningbo.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.ningbo.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.ningbo.chinatax.gov.cn/nbdzswj-web/apps/views/beforeLogin/indexBefore/pageIndex.html" }
                ,EtaxHomeUrls = new string[1]{"https://etax.ningbo.chinatax.gov.cn/nbdzswj-web/apps/views/companyPage/desktopTax.html"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.ningbo.chinatax.gov.cn/nbdzswj-web/apps/views/publicPage/menuFunctions.html?type=wybs&userType=01&id=20503",
                 "https://etax.ningbo.chinatax.gov.cn/nbdzswj-web/apps/views/companyPage/desktopTax.html#/change" }
                , QdUrl = "https://dppt.ningbo.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "34000000",
                FpdkAreaType = FpdkAreaType.安徽省,
                AreaName = "安徽省",
                EtaxUrl = "https://etax.anhui.chinatax.gov.cn/cas/login?service=https://etax.anhui.chinatax.gov.cn/shiro-cas"
                , FpdkUrl = "https://fpdk.anhui.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.anhui.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[2]{"https://etax.anhui.chinatax.gov.cn/cas/login" ,
                 "https://etax.anhui.chinatax.gov.cn/logout"}
               ,EtaxHomeUrls = new string[2] { "https://etax.anhui.chinatax.gov.cn/home/portal" ,"https://etax.anhui.chinatax.gov.cn/cas/bifactorRealLogin?"}
                ,  EtaxSbUrls = new string[2] { "https://etax.anhui.chinatax.gov.cn/portal", "https://etax.anhui.chinatax.gov.cn/cas/bifactorRealLogin?" }
                , EtaxSbxmUrls = new string[1] { "https://etax.anhui.chinatax.gov.cn/sb/wssb/newInit?bddm=" }
                , QdUrl = "https://dppt.anhui.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }
            , new EtaxUrlTable()
            {
                registerAreaCode = "35000000",
                FpdkAreaType = FpdkAreaType.福建省,
                AreaName = "福建省",
                EtaxUrl = "https://etax.fujian.chinatax.gov.cn/xxmh/html/index.html"
                , FpdkUrl = "https://fpdk.fujian.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.fujian.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.fujian.chinatax.gov.cn/sso/login?service=" }
                ,EtaxHomeUrls = new string[1]{"https://etax.fujian.chinatax.gov.cn/xxmh/html/index_login.html"}
                ,  EtaxSbUrls = new string[1]{"https://etax.fujian.chinatax.gov.cn/sbzs-cjpt-web/biz/sbqc/sbqc_aqsb/setting/lhSbbbs.jsp" }
                ,  QdUrl = "https://dppt.fujian.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },
            new EtaxUrlTable()
            {
                registerAreaCode = "35020000",
                FpdkAreaType = FpdkAreaType.厦门市,
                AreaName = "厦门市",
                EtaxUrl = "https://etax.xiamen.chinatax.gov.cn/xxmh/html/index_login.html"
                , FpdkUrl = "https://fpdk.xiamen.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.xiamen.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
               ,EtaxHomeUrls = new string[1]{"https://etax.xiamen.chinatax.gov.cn/"}
                ,  QdUrl = "https://dppt.xiamen.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },
            new EtaxUrlTable()
            {
                registerAreaCode = "36000000",
                FpdkAreaType = FpdkAreaType.江西省,
                AreaName = "江西省",
                EtaxUrl = "https://etax.jiangxi.chinatax.gov.cn/etax/jsp/business/index.jsp"
                , FpdkUrl = "https://fpdk.jiangxi.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.jiangxi.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.jiangxi.chinatax.gov.cn"}
                 , QdUrl = "https://dppt.jiangxi.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "37000000",
                FpdkAreaType = FpdkAreaType.山东省,
                AreaName = "山东省",
                EtaxUrl = "https://etax.shandong.chinatax.gov.cn/EnterpriseDzswjMainAction.do?activity=pre_main"
                , FpdkUrl = "https://fpdk.shandong.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.shandong.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.shandong.chinatax.gov.cn/enterprise/dzswjlogin/dzswj_login.jsp" }
                ,EtaxHomeUrls = new string[1]{"https://etax.shandong.chinatax.gov.cn/EnterpriseDzswjMainAction.do?activity=pre_main"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.shandong.chinatax.gov.cn/EnterpriseDzswjMainAction.do?activity=pre_sbjd",
                "https://etax.shandong.chinatax.gov.cn/EnterpriseDzswjMainAction.do?activity=pre_main" }
                , QdUrl = "https://dppt.shandong.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "37020000",
                FpdkAreaType = FpdkAreaType.青岛市,
                AreaName = "青岛市",
                EtaxUrl = "https://etax.qingdao.chinatax.gov.cn:7553/sso/login?service=https%3A%2F%2Fetax.qingdao.chinatax.gov.cn%2Fportal%2F"
                , FpdkUrl = "https://fpdk.qingdao.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.qingdao.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.qingdao.chinatax.gov.cn:7553/sso/login" }
                ,EtaxHomeUrls = new string[1]{"https://etax.qingdao.chinatax.gov.cn/portal/main"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.qingdao.chinatax.gov.cn/content/webdz_sso/sfsb.jsp?t=",
                "https://etax.qingdao.chinatax.gov.cn/portal/main" }
                , QdUrl = "https://dppt.qingdao.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = "https://sbf.qingdao.chinatax.gov.cn/sissso/yrdwIndex"
            },new EtaxUrlTable()
            {
                registerAreaCode = "41000000",
                FpdkAreaType = FpdkAreaType.河南省,
                AreaName = "河南省",
                EtaxUrl = "https://etax.henan.chinatax.gov.cn/web/dzswj/taxclient/login_index.html"
                , FpdkUrl = "https://fpdk.henan.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.henan.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.henan.chinatax.gov.cn/web/dzswj/ythclient/mh.htm" }
                ,EtaxHomeUrls = new string[1]{"https://etax.henan.chinatax.gov.cn/web/dzswj/taxclient/login_index.html"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.henan.chinatax.gov.cn/web/dzswj/taxclient/bsdt_index.html",
                "https://etax.henan.chinatax.gov.cn/web/dzswj/taxclient/login_index.html" }
                , QdUrl = "https://dppt.henan.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "42000000",
                FpdkAreaType = FpdkAreaType.湖北省,
                AreaName = "湖北省",
                EtaxUrl = "https://etax.hubei.chinatax.gov.cn/portal/home.c"
                , FpdkUrl = "https://fpdk.hubei.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.hubei.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
               ,EtaxHomeUrls = new string[1]{"https://etax.hubei.chinatax.gov.cn"}
                , QdUrl = "https://dppt.hubei.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "43000000",
                FpdkAreaType = FpdkAreaType.湖南省,
                AreaName = "湖南省",
                EtaxUrl = "https://etax.hunan.chinatax.gov.cn/wsbs/"
                , FpdkUrl = "https://fpdk.hunan.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.hunan.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[2]{"https://etax.hunan.chinatax.gov.cn/wsbs/toLogin.do" ,
                "https://etax.hunan.chinatax.gov.cn/wsbs/user/Signin/loginRedirect.do"}
                ,EtaxHomeUrls = new string[1]{"https://etax.hunan.chinatax.gov.cn/wsbs/toMainIndex.do"}
                ,  EtaxSbUrls = new string[1]{ "https://etax.hunan.chinatax.gov.cn/web-accept/wssb/common/dzsb.html" }
                , QdUrl = "https://dppt.hunan.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },
               new EtaxUrlTable()
               {
                registerAreaCode = "44000000",
                FpdkAreaType = FpdkAreaType.广东省,
                AreaName = "广东省",
                EtaxUrl = "https://etax.guangdong.chinatax.gov.cn/xxmh/html/index_login.html"
                , FpdkUrl = "https://fpdk.guangdong.chinatax.gov.cn/",
                 IsNoCyrerio = true
                ,JumpUrl = "https://fpdk.guangdong.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls =  new string[1]{"https://etax.guangdong.chinatax.gov.cn/sso/login" }
                ,EtaxHomeUrls = new string[1]{"https://etax.guangdong.chinatax.gov.cn/xxmh/html/index_login.html"}
                ,EtaxSbUrls = new string[1]{"https://etax.guangdong.chinatax.gov.cn/sbzx-cjpt-web/biz/sbqc/sbqc_aqsb/setting/lhSbbbs.html" }
                ,EtaxSbxmUrls = new string[1]{"https://etax.guangdong.chinatax.gov.cn/sbzx-cjpt-web/sb/gotoSbresult.do" }
                ,QdUrl = "https://dppt.guangdong.chinatax.gov.cn:8443"
            ,QdUrl1="https://nsfw.guangdong.chinatax.gov.cn"
                 ,  ZwUrl= null
                , SbwbUrl = "https://sbwb.guangdong.chinatax.gov.cn/sbf/index/mainPage"
               },
            new EtaxUrlTable()
            {
                registerAreaCode = "44030000",
                FpdkAreaType = FpdkAreaType.深圳市,
                AreaName = "深圳市",
                EtaxUrl = "https://etax.shenzhen.chinatax.gov.cn/bszm-web/apps/views/beforeLogin/indexBefore/pageIndex.html"
                , FpdkUrl = "https://fpdk.shenzhen.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,JumpUrl = "https://fpdk.shenzhen.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                ,EtaxLoginUrls = new string[1]{"https://etax.shenzhen.chinatax.gov.cn/bszm-web/apps/views/beforeLogin/indexBefore/pageIndex.html" }
                ,EtaxHomeUrls = new string[1]{"https://etax.shenzhen.chinatax.gov.cn/bszm-web/apps/views/companyPage/desktopTax.html"}
                 , QdUrl = "https://dppt.shenzhen.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },
            new EtaxUrlTable()
            {
                registerAreaCode = "45000000",
                FpdkAreaType = FpdkAreaType.广西壮族自治区,
                AreaName = "广西壮族自治区",
                EtaxUrl = "https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/taxclient/login_index.html"
                , FpdkUrl = "https://fpdk.guangxi.chinatax.gov.cn/",
                IsNoCyrerio = true
                ,  JumpUrl = "https://fpdk.guangxi.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[2]{"https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/ythclient/mh.html" ,
                "https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/ythclient/get_iayq.html"}
                ,EtaxHomeUrls = new string[1]{"https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/taxclient/login_index.html"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/taxclient/bsdt_index.html",
                 "https://etax.guangxi.chinatax.gov.cn:9723/web/dzswj/taxclient/login_index.html"}
                 , QdUrl = "https://dppt.guangxi.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }, new EtaxUrlTable()
            {
                registerAreaCode = "46000000",
                FpdkAreaType = FpdkAreaType.海南省,
                AreaName = "海南省",
                EtaxUrl = "https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/index.html"
                , FpdkUrl = "https://fpdk.hainan.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.hainan.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/index.html" }
               ,EtaxHomeUrls = new string[1]{"https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/home/wybs/index.html"}
                ,  EtaxSbUrls = new string[5]{"https://etax.hainan.chinatax.gov.cn/zjgfzjdzswjsbweb/pages/sb/nssb/sb_nssb.html",
                "https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html",
            "https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/home/wybs/index.html",
            "https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/home/hdzx/index.html",
            "https://etax.hainan.chinatax.gov.cn/zjgfdzswj/main/home/gzfw/index.html"
            }
                ,  QdUrl = "https://dppt.hainan.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },  new EtaxUrlTable()
            {
                registerAreaCode = "50010000",
                FpdkAreaType = FpdkAreaType.重庆市,
                AreaName = "重庆市",
                EtaxUrl = "https://etax.chongqing.chinatax.gov.cn/sword?ctrl=WBLoginGdgjCtrl_openLayout3Win"
                , FpdkUrl = "https://fpdk.chongqing.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.chongqing.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.chongqing.chinatax.gov.cn/" }
                ,EtaxHomeUrls = new string[1]{  "https://etax.chongqing.chinatax.gov.cn/sword?ctrl=WBLoginGdgjCtrl_openLayout3Win"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.chongqing.chinatax.gov.cn/sword?ctrl=WBLoginGdgjCtrl_openLayout3Win",
                "https://etax.chongqing.chinatax.gov.cn/sword?ctrl=WBLoginGdgjCtrl_openSecondWin&CygnBZ=&qxDm=112005&fqxDm=111002" }
                 , QdUrl = "https://dppt.chongqing.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },  new EtaxUrlTable()
            {
                registerAreaCode = "51000000",
                FpdkAreaType = FpdkAreaType.四川省,
                AreaName = "四川省",
                EtaxUrl = "https://etax.sichuan.chinatax.gov.cn/"
                , FpdkUrl = "https://fpdk.sichuan.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.sichuan.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{ "https://etax.sichuan.chinatax.gov.cn/bszm-web/apps/views/beforeLogin/indexBefore/pageIndex.html" }
                ,EtaxHomeUrls = new string[1]{  "https://etax.sichuan.chinatax.gov.cn/yhzx-web/index.html"}
                ,  EtaxSbUrls = new string[2]{ "https://etax.sichuan.chinatax.gov.cn/bszm-web/apps/views/publicPage/menuFunctions.html?",
                "https://etax.sichuan.chinatax.gov.cn/bszm-web/apps/views/publicPage/desk.html#/change" }
                 , QdUrl = "https://dppt.sichuang.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },  new EtaxUrlTable()
            {
                registerAreaCode = "52000000",
                FpdkAreaType = FpdkAreaType.贵州省,
                AreaName = "贵州省",
                EtaxUrl = "https://etax.guizhou.chinatax.gov.cn/sso/login?service=https://etax.guizhou.chinatax.gov.cn/xxmh/html/index_login.html"
                , FpdkUrl = "https://fpdk.guizhou.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.guizhou.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.guizhou.chinatax.gov.cn/sso/login" }
                ,EtaxHomeUrls = new string[1]{"https://etax.guizhou.chinatax.gov.cn/xxmh/html/index_login.html"}
                 , QdUrl = "https://dppt.guizhou.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },
                   new EtaxUrlTable()
                   {
                registerAreaCode = "53000000",
                FpdkAreaType = FpdkAreaType.云南省,
                AreaName = "云南省",
                EtaxUrl = "https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html"
                , FpdkUrl = "http://fpdk.yunnan.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "http://fpdk.yunnan.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/index.html" }
                ,EtaxHomeUrls = new string[1]{"https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html"}
                ,  EtaxSbUrls = new string[5]{"https://etax.yunnan.chinatax.gov.cn/zjgfzjdzswjsbweb/pages/sb/nssb/sb_nssb.html",
                "https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/wdxx/index.html",
            "https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/wybs/index.html",
            "https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/hdzx/index.html",
            "https://etax.yunnan.chinatax.gov.cn/zjgfdzswj/main/home/gzfw/index.html"
            }
                 , QdUrl = "https://dppt.yunnan.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "54000000",
                FpdkAreaType = FpdkAreaType.西藏自治区,
                AreaName = "西藏自治区",
                EtaxUrl = "https://etax.xizang.chinatax.gov.cn:8443/sword?ctrl=DZBSXTKJ027HomePagelCtrl_welcome"
                , FpdkUrl = "https://fpdk.xztax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.xztax.gov.cn/NSbsqWW/oauthlogin.do"
                ,EtaxHomeUrls = new string[1]{"https://etax.xizang.chinatax.gov.cn:8443/"}
                 , QdUrl = "https://dppt.xztax.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "61000000",
                FpdkAreaType = FpdkAreaType.陕西省,
                AreaName = "陕西省",
                EtaxUrl = "https://etax.shaanxi.chinatax.gov.cn/xxmh/html/index.html"
                , FpdkUrl = "https://fpdk.shaanxi.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.shaanxi.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.shaanxi.chinatax.gov.cn/sso/login?service=" }
                ,EtaxHomeUrls = new string[1]{"https://etax.shaanxi.chinatax.gov.cn/xxmh/html/index_login.html"}
                 , QdUrl = "https://dppt.shaanxi.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "62000000",
                FpdkAreaType = FpdkAreaType.甘肃省,
                AreaName = "甘肃省",
                EtaxUrl = "https://etax.gansu.chinatax.gov.cn/bszm-web/apps/views/beforeLogin/indexBefore/pageIndex.html"
                , FpdkUrl = "https://fpdk.gansu.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.gansu.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.gansu.chinatax.gov.cn/"}
                 , QdUrl = "https://dppt.gansu.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "63000000",
                FpdkAreaType = FpdkAreaType.青海省,
                AreaName = "青海省",
                EtaxUrl = "https://etax.qinghai.chinatax.gov.cn/xxmh/html/index.html"
                , FpdkUrl = "https://fpdk.qinghai.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.qinghai.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.qinghai.chinatax.gov.cn/"}
                 , QdUrl = "https://dppt.qinghai.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "64000000",
                FpdkAreaType = FpdkAreaType.宁夏回族自治区,
                 AreaName = "宁夏回族自治区",
                EtaxUrl = "https://etax.ningxia.chinatax.gov.cn/sword?ctrl=LoginCtrlTmp_logout"
                , FpdkUrl = "https://fpdk.ningxia.chinatax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.ningxia.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxHomeUrls = new string[1]{"https://etax.ningxia.chinatax.gov.cn/"}
                 , QdUrl = "https://dppt.ningxia.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            },new EtaxUrlTable()
            {
                registerAreaCode = "65000000",
                FpdkAreaType = FpdkAreaType.新疆维吾尔自治区,
                AreaName = "新疆维吾尔自治区",
                EtaxUrl = "https://etax.xinjiang.chinatax.gov.cn/wszx-web/bszm/apps/views/beforeLogin/indexBefore/pageIndex.html#/"
                , FpdkUrl = "https://fpdk.xj-n-tax.gov.cn/",
                 IsNoCyrerio = false
                ,  JumpUrl = "https://fpdk.xinjiang.chinatax.gov.cn/NSbsqWW/oauthlogin.do"
                , EtaxLoginUrls = new string[1]{"https://etax.xinjiang.chinatax.gov.cn/wszx-web/bszm/apps/views/beforeLogin/indexBefore/pageIndex.html" }
                ,EtaxHomeUrls = new string[2]{"https://etax.xinjiang.chinatax.gov.cn/hgzx-web/index.html",
                "https://etax.xinjiang.chinatax.gov.cn/wszx-web/bszm/apps/views/companyPage/desktopTax.html"}
                 , QdUrl = "https://dppt.xinjiang.chinatax.gov.cn:8443"
                ,  ZwUrl= null
                ,SbwbUrl = null
            }
        };

        /// <summary>
        /// The key for each row. GetTaxUrls searches on it, and ToFpdkAreaType returns it from the
        /// row it matches.
        /// </summary>
        public FpdkAreaType FpdkAreaType { get; set; }
        /// <summary>
        /// Only prefixes of this value are compared. ToFpdkAreaType checks whether it starts with
        /// the first three characters of the caller's code, so the remaining characters never
        /// affect a lookup.
        /// </summary>
        public string registerAreaCode { get; set; }
        /// <summary>
        /// Display name for the region; it matches the identifier of the FpdkAreaType in the same
        /// entry. Neither static method reads it.
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// The region's e-tax portal entry page. Neither static method reads it; GetTaxUrls returns
        /// the first home page instead.
        /// </summary>
        public string EtaxUrl { get; set; }
        /// <summary>
        /// Returned as the second element of GetTaxUrls. It is null in every entry except 青岛市 and
        /// 广东省, so callers of that method must handle a null in the middle of the list.
        /// </summary>
        public string SbwbUrl { get; set; }
        /// <summary>
        /// Returned as the third element of GetTaxUrls. Most entries use an https root address, but
        /// some add a non-default port and the 云南省 entry uses plain http, so callers should not
        /// rebuild this address from the region name.
        /// </summary>
        public string FpdkUrl { get; set; }
        /// <summary>
        /// Defaults to an empty array because property initializers run before an object
        /// initializer. Entries that list no login pages, such as 辽宁省, therefore read as length
        /// zero instead of null, unless someone later assigns null explicitly.
        /// </summary>
        public string[] EtaxLoginUrls { get; set; } = new string[0];
        /// <summary>
        /// Every entry in the table sets at least one home page. GetTaxUrls reads index 0 without a
        /// length check, so any entry added later needs at least one element here.
        /// </summary>
        public string[] EtaxHomeUrls { get; set; } = new string[0];
        /// <summary>
        /// Holds between zero and five addresses, depending on the entry. Some entries repeat their
        /// home page here as a second element.
        /// </summary>
        public string[] EtaxSbUrls { get; set; } = new string[0];
        /// <summary>
        /// Empty in every entry except three. Some of its values end with a query key and an equals
        /// sign but no value.
        /// </summary>
        public string[] EtaxSbxmUrls { get; set; } = new string[0];
        /// <summary>
        /// Set to true for 北京市, 江苏省, 广东省 and 广西壮族自治区, and false for every other entry. Neither
        /// static method reads it.
        /// </summary>
        public bool IsNoCyrerio { get; set; }
        /// <summary>
        /// In most entries this is the FpdkUrl root with the same fixed path appended, so it
        /// carries the same host and port as that root.
        /// </summary>
        public string JumpUrl { get; set; }
        /// <summary>
        /// Every entry sets this to an https address on port 8443. Neither static method reads it.
        /// </summary>
        public string QdUrl {get;set;}
           /// <summary>
           /// Left null, through the property default, in every entry except 内蒙古自治区, 上海市 and 广东省.
           /// </summary>
           public string QdUrl1 { get; set; }
        /// <summary>
        /// Every entry assigns it explicitly, but it is non-null only for 江苏省.
        /// </summary>
        public string ZwUrl { get; set; }

        /// <summary>
        /// Returns a new three-element list for the given region: the first home page, then
        /// SbwbUrl, then FpdkUrl, always in that order. It works only for area types that have a
        /// table entry. A result of unKnow from ToFpdkAreaType therefore has to be filtered out by
        /// the caller before calling this.
        /// </summary>
        public static List<string> GetTaxUrls(FpdkAreaType areaType)
        {
            // FirstOrDefault returns the first entry with this area type, or null if none exists.
            // Since each area type in the table appears once, "first" never picks between
            // duplicates here.
            var tmp = TaxUrlTableList.FirstOrDefault(x => x.FpdkAreaType == areaType);
            // Index 0 is EtaxHomeUrls[0], index 1 is SbwbUrl and index 2 is FpdkUrl. For 广东省 all
            // three are non-null. For 北京市 index 1 is null, because that entry sets SbwbUrl to
            // null. The list is built fresh on each call, so adding or removing items in it does
            // not change the table.
            return new List<string>() { tmp.EtaxHomeUrls[0], tmp.SbwbUrl, tmp.FpdkUrl };
        }

        /// <summary>
        /// Resolves a registration area code in two stages. Nine fixed four-character prefixes are
        /// checked first; these cover the four municipalities and the five cities that have their
        /// own entry. Anything else is matched on its first three characters against the table.
        /// Every failure, whether an empty input, a code that is too short or a code with no match,
        /// comes back as unKnow and never as an exception.
        /// </summary>
        public static FpdkAreaType ToFpdkAreaType(string registerAreaCode)
        {
            // The catch below turns any exception into unKnow. In the shown code the exception
            // that can occur is Substring on a code shorter than three characters. For example,
            // "32" passes the prefix checks, then fails in Substring and yields unKnow.
            try
            {
                // Null, empty and all-whitespace codes stop here before any StartsWith call is
                // made on them.
                if (string.IsNullOrWhiteSpace(registerAreaCode))
                {
                    return FpdkAreaType.unKnow;
                }

                // The four municipalities are checked first. A Beijing code such as "11010500"
                // would also reach 北京市 through the three-character lookup ("110"), so these checks
                // mainly make the result explicit.
                if (registerAreaCode.StartsWith("1101"))
                {
                    return FpdkAreaType.北京市;
                }
                if (registerAreaCode.StartsWith("1201"))
                {
                    return FpdkAreaType.天津市;
                }
                if (registerAreaCode.StartsWith("3101"))
                {
                    return FpdkAreaType.上海市;
                }
                // 重庆市 is the last municipality. A code such as "50020000" does not match "5001"
                // here, but it still reaches 重庆市 through the three-character lookup, because "500"
                // matches "50010000".
                if (registerAreaCode.StartsWith("5001"))
                {
                    return FpdkAreaType.重庆市;
                }
                // The city checks must come before the three-character lookup. Without them,
                // "21020000" would produce the prefix "210", which matches the earlier 辽宁省 entry
                // first, and the code would resolve to the province instead of 大连市.
                if (registerAreaCode.StartsWith("2102"))
                {
                    return FpdkAreaType.大连市;
                }
                // Same reason as above: "330" would match 浙江省 before 宁波市 because of the order of
                // the table.
                if (registerAreaCode.StartsWith("3302"))
                {
                    return FpdkAreaType.宁波市;
                }
                // Same reason as above: "350" would match 福建省 before 厦门市.
                if (registerAreaCode.StartsWith("3502"))
                {
                    return FpdkAreaType.厦门市;
                }
                // Same reason as above: "370" would match 山东省 before 青岛市.
                if (registerAreaCode.StartsWith("3702"))
                {
                    return FpdkAreaType.青岛市;
                }
                // Same reason as above: "440" would match 广东省 before 深圳市. For example, "44030500"
                // returns 深圳市 here, while "44010000" falls through to the three-character lookup
                // and resolves to 广东省.
                if (registerAreaCode.StartsWith("4403"))
                {
                    return FpdkAreaType.深圳市;
                }
                // Takes the first three characters only. Worked example: "13010000" becomes "130",
                // which matches "13000000", so the result is 河北省. A code whose third character
                // differs from its table code, for example "13100000" giving "131", matches no
                // entry and yields unKnow.
                var tempStr = registerAreaCode.Substring(0, 3);
                // Find walks the list in order and returns the first entry whose code starts with
                // the prefix. That is why a province entry must precede its cities: "440" would
                // match both 44000000 and 44030000, and the earlier 广东省 entry wins.
                var find = TaxUrlTableList.Find(x => x.registerAreaCode.StartsWith(tempStr));
                // No entry has this prefix. For example, "71000000" gives "710", which matches no
                // code in the table.
                if (find == null)
                {
                    return FpdkAreaType.unKnow;
                }
                // A match always yields a type taken from the table, so GetTaxUrls can accept the
                // value this returns here.
                return find.FpdkAreaType;
            }
            catch (Exception)
            {
                // Returning unKnow from the catch means callers cannot tell a malformed code apart
                // from a well-formed code that matches no entry. Both arrive as the same value.
                return FpdkAreaType.unKnow;
            }
        }
    }
}
