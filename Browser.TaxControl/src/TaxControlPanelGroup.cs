using Browser.CYRERIO;
using Browser.Models.Models;
using Browser.TaxControl.Automation;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Browser.Tax
{
    /// <summary>
    /// 税控盘组：持有税盘监听（TaxboxWatcher）、税控接口（TaxControlAPI）、开票软件自动化和已连接的税盘列表，
    /// 供 Robot 的 /TaxControl/* 路由调用
    /// </summary>
    public class TaxControlPanelGroup
    {
        public static TaxControlPanelGroup Instance => Singleton<TaxControlPanelGroup>.getInstance();

        private const string Connected = "已连接";
        private const string Disconnected = "未连接";

        private readonly object taxBoxLock = new object();
        private readonly TaxboxWatcher taxboxWatcher = TaxboxWatcher.GetInstance();

        /// <summary>
        /// 已连接的税盘，按插槽地址区分
        /// </summary>
        private readonly List<TaxBox> TaxBoxList = new List<TaxBox>();

        private TaxBox currentTaxBox;

        public TaxControlPanelGroup()
        {
            taxboxWatcher.TaxboxDeviceHandler = OnTaxboxDevice;
            taxboxWatcher.StartWatch();
        }

        /// <summary>
        /// 检查设备是否在线
        /// </summary>
        public BaseResult CheckDevice()
        {
            var device = taxboxWatcher.FindTaxboxDeviceNoNsrsbh();
            if (device == null)
            {
                return CustomError.SK_DeviceClose;
            }
            return BaseResult.SuccessResult(device, device.TypeName);
        }

        /// <summary>
        /// 打开设备：从税盘证书读取纳税人识别号和名称，加入税盘列表并设为当前税盘
        /// </summary>
        public BaseResult OpenMyDevice()
        {
            var device = taxboxWatcher.FindTaxboxDeviceNoNsrsbh();
            if (device == null)
            {
                return CustomError.SK_DeviceClose;
            }
            TaxBox taxBox = ToTaxBox(device);
            int ret = TaxControlAPI.GetTaxBoxNsrMC1(taxBox);
            if (ret == -1)
            {
                return CustomError.SK_DeviceClose;
            }
            if (ret != 0)
            {
                return BaseResult.ErrorResult(CustomError.SK_Exception.Code, "读取税盘纳税人信息失败(" + ret + ")");
            }
            AddTaxBox(taxBox);
            return BaseResult.SuccessResult(taxBox);
        }

        /// <summary>
        /// 切换当前税盘：在已连接的税盘中按插槽地址选择
        /// </summary>
        public BaseResult SwitchTaxBox(int slotIndex)
        {
            if (slotIndex < TaxBox.MinSlotIndex || slotIndex > TaxBox.MaxSlotIndex)
            {
                return BaseResult.ErrorResult(CustomError.SK_Exception.Code, "插槽地址超出范围：" + slotIndex);
            }
            lock (taxBoxLock)
            {
                var taxBox = TaxBoxList.FirstOrDefault(x => x.SlotIndex == slotIndex);
                if (taxBox == null)
                {
                    return CustomError.SK_NoCyrerio;
                }
                currentTaxBox = taxBox;
                return BaseResult.SuccessResult(taxBox);
            }
        }

        /// <summary>
        /// 检测全部税盘的状态，refresh 为 true 时先重新检测设备的连接状态
        /// </summary>
        public BaseResult CheckAllTaxBoxState(bool refresh)
        {
            TaxboxDevice device = refresh ? taxboxWatcher.FindTaxboxDeviceNoNsrsbh() : null;
            lock (taxBoxLock)
            {
                if (refresh)
                {
                    foreach (var taxBox in TaxBoxList)
                    {
                        taxBox.ConnectState = device != null && taxBox.TaxboxType == ToTaxBox(device).TaxboxType ? Connected : Disconnected;
                    }
                }
                return BaseResult.SuccessResult(TaxBoxList.ToList());
            }
        }

        /// <summary>
        /// 当前已连接的税盘
        /// </summary>
        public BaseResult CurrentTaxBox()
        {
            lock (taxBoxLock)
            {
                if (currentTaxBox == null)
                {
                    return CustomError.SK_NoCyrerio;
                }
                return BaseResult.SuccessResult(currentTaxBox);
            }
        }

        /// <summary>
        /// 打开开票软件：按税盘类型选择开票软件，从已安装程序中找到它并启动登录
        /// </summary>
        public BaseResult OpenKPRJ(TaxBox taxBox)
        {
            if (taxBox == null || !Enum.TryParse(taxBox.TaxboxType, out KprjType kprjType) || !Enum.IsDefined(typeof(KprjType), kprjType))
            {
                return BaseResult.ErrorResult(CustomError.SK_Exception.Code, "不支持的税控盘类型：" + taxBox?.TaxboxType);
            }
            var automation = InvoiceSoftwareAutomation.GetAutomation(kprjType);
            string path = FindKprjPath(automation);
            if (path == null)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, automation.softName + "未安装");
                return CustomError.SK_SoftNoInstall;
            }
            return automation.Login(path, taxBox);
        }

        /// <summary>
        /// 抄税：只核对税盘已连接，抄税本身没有自动化，不执行
        /// </summary>
        public BaseResult TaxCopying(TaxBox taxBox)
        {
            return NotDone(taxBox, "抄税");
        }

        /// <summary>
        /// 清卡：只核对税盘已连接，清卡本身没有自动化，不执行
        /// </summary>
        public BaseResult CleanCard(TaxBox taxBox)
        {
            return NotDone(taxBox, "清卡");
        }

        /// <summary>
        /// 获取抄税清卡信息：只核对税盘已连接，不从开票软件读取
        /// </summary>
        public BaseResult GetCSQKInfo(TaxBox taxBox)
        {
            return NotDone(taxBox, "获取抄税清卡信息");
        }

        private BaseResult NotDone(TaxBox taxBox, string action)
        {
            TaxBox connected;
            lock (taxBoxLock)
            {
                connected = taxBox == null ? null : TaxBoxList.FirstOrDefault(x => x.SlotIndex == taxBox.SlotIndex);
            }
            if (connected == null)
            {
                return CustomError.SK_NoCyrerio;
            }
            return BaseResult.ErrorResult(CustomError.SK_Exception.Code, action + "未执行：开票软件的" + action + "没有自动化", connected);
        }

        /// <summary>
        /// 税盘插入时加入列表（纳税人识别号由监听读取，名称在此读取），拔出时移出
        /// </summary>
        private void OnTaxboxDevice(bool inserted, TaxboxDevice device)
        {
            TaxBox taxBox = ToTaxBox(device);
            if (inserted)
            {
                taxBox.Nsrsbh = device.Nsrsbh ?? "";
                TaxControlAPI.GetTaxBoxNsrMC(taxBox);
                AddTaxBox(taxBox);
                return;
            }
            lock (taxBoxLock)
            {
                TaxBoxList.RemoveAll(x => x.TaxboxType == taxBox.TaxboxType);
                if (currentTaxBox != null && !TaxBoxList.Contains(currentTaxBox))
                {
                    currentTaxBox = null;
                }
            }
        }

        private void AddTaxBox(TaxBox taxBox)
        {
            lock (taxBoxLock)
            {
                TaxBoxList.RemoveAll(x => x.SlotIndex == taxBox.SlotIndex);
                TaxBoxList.Add(taxBox);
                currentTaxBox = taxBox;
            }
        }

        /// <summary>
        /// USB 设备只有一个插槽；白盘为金税盘，黑盘为税控盘，USB3.0 设备为税务UKey
        /// </summary>
        private static TaxBox ToTaxBox(TaxboxDevice device)
        {
            KprjType kprjType = device.TaxBoxType == TaxboxType.Usb_1_1 ? KprjType.JSP : device.TaxBoxType == TaxboxType.Usb_2_0 ? KprjType.CYRERIO : KprjType.SWUkey;
            return new TaxBox
            {
                TaxboxType = ((int)kprjType).ToString(),
                SlotIndex = TaxBox.MinSlotIndex,
                ConnectState = Connected
            };
        }

        /// <summary>
        /// 在已安装程序中按开票软件名称找到安装目录，再在其中找开票软件程序
        /// </summary>
        private static string FindKprjPath(InvoiceSoftwareAutomation automation)
        {
            if (!Browser.Utils.RegistryUtil.RegistryUtil.FindInstallationPathAll().TryGetValue(automation.softName, out string installDir) || !Directory.Exists(installDir))
            {
                return null;
            }
            return Directory.GetFiles(installDir, automation.exeName + ".exe", SearchOption.AllDirectories).FirstOrDefault();
        }
    }
}
