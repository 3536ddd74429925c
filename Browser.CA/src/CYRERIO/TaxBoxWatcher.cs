/*
 * Tracks which watched USB device is plugged in and what identifier the tax client reports for it.
 * Plug and unplug events from the LibUsbDotNet notifier are matched on vendor and product ID
 * against WatchDeviceList. A match is passed through Copy, filled by GetNsrsbhInfo through
 * ChinaTaxClientApi, stored as activiteDevice and reported to TaxboxDeviceHandler.
 * GetActiviteDevice returns that stored value, or scans present devices through WMI_USB when it
 * lacks an Nsrsbh. Events arrive only between StartWatch and StopWatch, and activiteDevice is
 * shared between the event path and callers under taxboxLock.
 */
using Browser.Models.Models;
using Browser.Utils.SysCommon;
using LibUsbDotNet;
using LibUsbDotNet.DeviceNotify;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Browser.CYRERIO
{
    /// <summary>
    /// Usb插入拔出 
    /// </summary>
    public class TaxboxWatcher
    {
        /// <summary>
        /// Serializes every read and write of activiteDevice. GetActiviteDevice holds it through
        /// its whole WMI scan and client reads, so an insert or remove event that tries to store a
        /// device waits until that scan ends.
        /// </summary>
        private readonly object taxboxLock = new object();

        /// <summary>
        /// Devices are matched on the Vid and Pid pair together. Entries are passed through Copy
        /// before anything is written to them, and list order decides which entry wins when a scan
        /// finds several present.
        /// </summary>
        private List<TaxboxDevice> WatchDeviceList = new List<TaxboxDevice>
        {
            new TaxboxDevice { TypeName = "黑盘", TaxBoxType=TaxboxType.Usb_2_0, Pid= 0x7DC, Vid= 0x1432},
            new TaxboxDevice { TypeName = "白盘", TaxBoxType=TaxboxType.Usb_1_1, Pid= 0x3, Vid= 0x101D },
            new TaxboxDevice { TypeName = "税务UKey广东", TaxBoxType=TaxboxType.Usb_3_0, Pid= 0xff10, Vid= 0x3254},
            new TaxboxDevice { TypeName = "税务UKey北京", TaxBoxType=TaxboxType.Usb_3_0, Pid= 0xb00b, Vid= 0x1ea8},
            new TaxboxDevice { TypeName = "税务UKey广东1", TaxBoxType=TaxboxType.Usb_3_0, Pid= 0x1, Vid= 0xd449}
        };
        /// <summary>
        /// Opened when the watcher is constructed, but it delivers nothing to this class until
        /// StartWatch subscribes and enables it.
        /// </summary>
        private IDeviceNotifier deviceNotifier = DeviceNotifier.OpenDeviceNotifier();

        /// <summary>
        /// Null until a device is found or inserted, and null again after any watched device is
        /// removed. A non-null value without an Nsrsbh is treated as stale by GetActiviteDevice.
        /// </summary>
        private TaxboxDevice activiteDevice;
        private ChinaTaxClientApi chinaTaxClient = new ChinaTaxClientApi();

        /// <summary>
        /// 选择Taxbox 设备 通知 bool类型代表Insert 还是Remove
        /// </summary>
        public Action<bool, TaxboxDevice> TaxboxDeviceHandler;
        public TaxboxWatcher()
        {
        }

        /// <summary>
        /// Returns the instance Singleton&lt;TaxboxWatcher&gt; supplies. The constructor stays
        /// public, so separately created watchers keep their own notifier and active device.
        /// </summary>
        public static TaxboxWatcher GetInstance()
        {
            return Singleton<TaxboxWatcher>.getInstance();
        }

        public TaxboxDevice GetActiviteDevice()
        {
            lock (taxboxLock)
            {
                // A cached device is reused only when its Nsrsbh is non-empty; otherwise a fresh
                // scan replaces it. A null scan result is stored too, so the next call scans
                // again.
                if (activiteDevice != null && !string.IsNullOrEmpty(activiteDevice.Nsrsbh))
                {
                    return activiteDevice;
                }
                activiteDevice = FindTaxboxDevice();
                return activiteDevice;
            }
        }

        public void SetWatchDeviceList(List<TaxboxDevice> watchDeviceList)
        {
            // A null or empty list is ignored and the current list stays. Otherwise the caller's
            // list is kept by reference, so later changes to it change what is matched.
            if (watchDeviceList != null && watchDeviceList.Count > 0)
            {
                WatchDeviceList = watchDeviceList;
            }
        }

        /// <summary>
        /// 开始监听
        /// </summary>
        public void StartWatch()
        {
            // Each call adds another subscription, so calling StartWatch twice makes every event
            // handled twice. StopWatch removes only one subscription per call.
            deviceNotifier.OnDeviceNotify += OnDeviceNotify;
            deviceNotifier.Enabled = true;
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void StopWatch()
        {
            deviceNotifier.Enabled = false;
            deviceNotifier.OnDeviceNotify -= OnDeviceNotify;
        }

        /// <summary>
        /// 是否安装了税务控件
        /// </summary>
        /// <returns></returns>
        public bool IsInstallChinaTaxClient()
        {
            var versionResult = chinaTaxClient.getVersionApi();
            if (versionResult == null || Convert.ToDouble(versionResult.version) < Convert.ToDouble(chinaTaxClient.Apiversion))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// USB即插即用设备notify
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceNotify(object sender, DeviceNotifyEventArgs e)
        {
            if (e.Device == null)
            {
                return;
            }
            // Only arrival and remove-complete are acted on; every other event type falls through
            // to the default branch.
            switch (e.EventType)
            {
                case EventType.DeviceArrival:
                    OnInsertDeviceNotify(sender, e);
                    break;
                case EventType.DeviceRemoveComplete:
                    OnRemoveDeviceNotify(sender, e);
                    break;
                default:
                    break;
            }

        }

        private void OnInsertDeviceNotify(object sender, DeviceNotifyEventArgs e)
        {
            var deviceWatch = IsWatchDevice(e.Device.IdVendor, e.Device.IdProduct);
            if (deviceWatch == null)
            {
                return;
            }
            deviceWatch.ClassGuid = e.Device.ClassGuid.ToString();
            // The read result is ignored, so the device is stored and announced even when no
            // identifier could be read. In that case Nsrsbh is left as the watch entry had it.
            GetNsrsbhInfo(deviceWatch);
            // Stored before the handler runs, so a handler calling GetActiviteDevice gets this
            // device without a rescan when its Nsrsbh was filled.
            SetActiviteDevice(deviceWatch);
            TaxboxDeviceHandler?.Invoke(true, deviceWatch);
        }

        private void OnRemoveDeviceNotify(object sender, DeviceNotifyEventArgs e)
        {
            var deviceWatch = IsWatchDevice(e.Device.IdVendor, e.Device.IdProduct);
            if (deviceWatch == null)
            {
                return;
            }
            deviceWatch.ClassGuid = e.Device.ClassGuid.ToString();
            // Read without the retry; its outcome does not change what follows.
            GetNsrsbhInfo(deviceWatch, false);
            // Clears the active device whichever watched device was unplugged. With two plugged
            // in, removing either leaves none stored until the next insert or scan.
            SetActiviteDevice(null);
            TaxboxDeviceHandler?.Invoke(false, deviceWatch);
        }


        private void SetActiviteDevice(TaxboxType taxboxType, int Pid, int Vid, string ClassGuid, string nsrsbh)
        {
            lock (taxboxLock)
            {
                if (activiteDevice == null)
                {
                    activiteDevice = new TaxboxDevice();
                }
                activiteDevice.TaxBoxType = taxboxType;
                activiteDevice.Pid = Pid;
                activiteDevice.Vid = Vid;
                activiteDevice.Nsrsbh = nsrsbh;
                activiteDevice.ClassGuid = ClassGuid;
            }
        }

        /// <summary>
        /// Replaces the reference under the lock; null means no device is active.
        /// </summary>
        private void SetActiviteDevice(TaxboxDevice taxboxDevice)
        {
            lock (taxboxLock)
            {
                activiteDevice = taxboxDevice;
            }
        }

        /// <summary>
        /// 是否是监听的设备
        /// </summary>
        /// <param name="Vid"></param>
        /// <param name="Pid"></param>
        /// <returns></returns>
        private TaxboxDevice IsWatchDevice(int Vid, int Pid)
        {
            // Returns null for an unwatched device. For example, Vid 0x101D with Pid 0x3 matches
            // the second default entry.
            var device = WatchDeviceList.Where(x => x.Pid == Pid && x.Vid == Vid).FirstOrDefault();
            if (device != null)
            {
                device = device.Copy();
            }
            return device;
        }

        private bool GetNsrsbhInfo(TaxboxDevice device, bool isRetry = true)
        {
            // Returns true only when a read gives code 0, and only then writes the device's
            // fields. A failed read leaves the device as it was.
            if (device == null)
            {
                return false;
            }
            if (!IsInstallChinaTaxClient())
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "[TaxboxWatcher] : 税务安全证书应用客户端检查不通过");
                return false;
            }
            var readResult = chinaTaxClient.readCertInfoApi(1, 71);
            // The first argument switches from 1 to 0 when the first read returns a non-zero code.
            // A null first result skips this fallback.
            if (readResult != null && readResult.code != 0)
            {
                readResult = chinaTaxClient.readCertInfoApi(0, 71);
            }

            if (readResult == null || readResult.code != 0)
            {
                // When the failure message contains this exact text, the whole sequence runs once
                // more with isRetry false. One call therefore makes at most four client reads.
                if (readResult != null && readResult.msg != null && readResult.msg.Contains("打开设备失败-未插USBKEY(0xA7)") && isRetry)
                {
                    return GetNsrsbhInfo(device, false);
                }
                LogManager.WriteLogEx(LOGLEVEL.INFO, "[TaxboxWatcher] : 纳税人识别号获取失败，失败原因：" + readResult?.msg);
                return false;
            }

            // readCertInfoApi takes no device argument, so the value written here is whatever the
            // client reports, not one tied to the matched entry.
            device.Nsrmc = "";
            device.Nsrsbh = readResult.certInfo;
            device.Skpbh = "";
            return true;
        }

        private TaxboxDevice FindTaxboxDevice()
        {
            // The scan runs on a task while the caller blocks on this event with no timeout. The
            // finally block sets it even after an exception, so WaitOne returns once the task
            // ends.
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);
            TaxboxDevice taxboxDevice = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The loop does not stop at the first hit: every present device is read in
                    // turn and the last one found is returned. For example, with both of the first
                    // two default entries plugged in, the second entry's copy wins.
                    foreach (var device in WatchDeviceList)
                    {
                        var devs = WMI_USB.FindUsbDevices((UInt16)device.Vid, (UInt16)device.Pid);
                        if (devs != null && devs.Count>0)
                        {
                            taxboxDevice = device.Copy();
                            GetNsrsbhInfo(taxboxDevice);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The rethrow ends the loop, but the caller does not see the exception; it
                    // returns whatever taxboxDevice held at that point.
                    throw;
                }
                finally
                {
                    autoResetEvent.Set();
                }
               
            });
            autoResetEvent.WaitOne();
            return taxboxDevice;
        }

        /// <summary>
        /// Runs the same scan as FindTaxboxDevice but makes no client read. It neither takes
        /// taxboxLock nor changes activiteDevice, so the returned device gets no identifier from
        /// this class.
        /// </summary>
        public TaxboxDevice FindTaxboxDeviceNoNsrsbh()
        {
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);
            TaxboxDevice taxboxDevice = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (var device in WatchDeviceList)
                    {
                        var devs = WMI_USB.FindUsbDevices((UInt16)device.Vid, (UInt16)device.Pid);
                        if (devs != null && devs.Count > 0)
                        {
                            taxboxDevice = device.Copy();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    autoResetEvent.Set();
                }

            });
            autoResetEvent.WaitOne();
            return taxboxDevice;
        }
    }
}
