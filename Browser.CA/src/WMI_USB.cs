/*
 * Lists USB devices through WMI. Each Win32_USBControllerDevice association yields a device ID,
 * and the vendor and product numbers are parsed from the VID_xxxx&PID_xxxx part of that ID. A
 * second query on Win32_PnPEntity then fetches that entity's details into a DevInfoEntity. The
 * filtered EnumUsbDevices applies optional VID, PID and class GUID filters, where 0 or Guid.Empty
 * means no filter. The parameterless overload repeats the same walk without filters, and the
 * FindUsbDevices overloads only forward to the filtered one. Nothing is cached, so each call
 * queries WMI afresh.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

/// <summary>
/// Holds one Win32_PnPEntity's text properties, the VID and PID taken from its USB device ID, and
/// its parsed class GUID.
/// </summary>
public class DevInfoEntity
{
    public string PNPDeviceID { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string Service { get; set; }

    public string Status { get; set; }

    /// <summary>
    /// Parsed from the device ID string, not read from a WMI property.
    /// </summary>
    public ushort VendorID { get; set; }

    public ushort ProductID { get; set; }

    public Guid ClassGuid { get; set; }
}


public class WMI_USB
{

    /// <summary>
    /// 枚举USB设备
    /// </summary>
    /// <param name="VendorID">设备厂商VID，不需要则填0</param>
    /// <param name="ProductID">设备类型PID，不需要则填0</param>
    /// <param name="ClassGuid">设备类型GUID，不需要则填空</param>
    /// <returns>返回符合条件的设备信息列表</returns>
    public static List<DevInfoEntity> EnumUsbDevices(ushort VendorID, ushort ProductID, Guid ClassGuid)
    {
        List<DevInfoEntity> tmpLst = new List<DevInfoEntity>();

        ManagementObjectSearcher SearcherUsbControl =
              new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");

        ManagementObjectCollection USBControlCollection = SearcherUsbControl.Get();
        if (USBControlCollection != null)
        {
            foreach (ManagementBaseObject ControlObject in USBControlCollection)
            {
                // The text after the first '=' in the Dependent reference becomes USBId and is
                // later appended unchanged to the WQL WHERE clause, so it must already form a
                // valid literal there. Only the segment up to any second '=' is kept.
                string USBId = (((ManagementObject)(ControlObject))["Dependent"]
                      as string).Split(new char[] { '=' })[1];//USB的DeviceID
                //把16进制转化为10进制，例如0x80ee.
                Match MatValue = Regex.Match(USBId,
                 @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");
                // Only uppercase hex digits match, and IDs without a VID/PID pair are skipped
                // entirely.
                if (MatValue.Success)
                {
                    //定位VID在字符串的位置
                    ushort tmpVID = Convert.ToUInt16(MatValue.Value.Substring(4, 4), 16);

                    // For the match VID_80EE&PID_0021, characters 4–7 give 0x80EE = 33006 and
                    // characters 13–16 give 0x0021 = 33. VendorID 0 accepts any vendor, and the
                    // PID is parsed only after the vendor passes.
                    if (VendorID == 0 || VendorID == tmpVID)
                    {
                        //定位PID在字符串的位置
                        ushort tmpPID = Convert.ToUInt16(MatValue.Value.Substring(13, 4), 16);

                        // ProductID 0 likewise accepts any product.
                        if (ProductID == 0 || ProductID == tmpPID)
                        {
                            ManagementObjectCollection DevCollection = new
                                 ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID=" +
                                 USBId).Get();

                            if (DevCollection != null)
                            {
                                foreach (ManagementObject DevObject in DevCollection)
                                {
                                    // An entity without a ClassGuid is skipped.
                                    string tmpGuidStr = DevObject["ClassGuid"] as string;
                                    if (tmpGuidStr == null)
                                        continue;
                                    // new Guid throws on a malformed string, and that exception is
                                    // not caught here, so it ends the whole enumeration.
                                    Guid tmpGuid = new Guid(tmpGuidStr);

                                    // Guid.Empty, which also equals new Guid(), turns the class
                                    // check off.
                                    if (ClassGuid != Guid.Empty && ClassGuid != tmpGuid)
                                        continue;

                                    DevInfoEntity devInfo = new DevInfoEntity();
                                    devInfo.PNPDeviceID = DevObject["PNPDeviceID"] as string;
                                    devInfo.Name = DevObject["Name"] as string;
                                    devInfo.Description = DevObject["Description"] as string;
                                    devInfo.Service = DevObject["Service"] as string;
                                    devInfo.Status = DevObject["Status"] as string;
                                    devInfo.VendorID = tmpVID;
                                    devInfo.ProductID = tmpPID;
                                    devInfo.ClassGuid = tmpGuid;

                                    tmpLst.Add(devInfo); //增加到设备信息列表
                                }
                            }
                        }
                    }
                }
            }
        }
        // Returns an empty list rather than null when nothing matches.
        return tmpLst;
    }

    /// <summary>
    /// 枚举所有USB设备
    /// </summary>
    /// <returns>返回USB设备信息列表</returns>
    public static List<DevInfoEntity> EnumUsbDevices()
    {
        // Same walk as the filtered overload with every filter off, so it builds the same list as
        // EnumUsbDevices(0, 0, Guid.Empty). Both IDs are parsed up front because nothing is
        // filtered.
        List<DevInfoEntity> tmpLst = new List<DevInfoEntity>();

        ManagementObjectSearcher SearcherUsbControl =
              new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");

        ManagementObjectCollection USBControlCollection = SearcherUsbControl.Get();
        if (USBControlCollection != null)
        {
            foreach (ManagementBaseObject ControlObject in USBControlCollection)
            {
                string USBId = (((ManagementObject)(ControlObject))["Dependent"]
                      as string).Split(new char[] { '=' })[1];//USB的DeviceID
                //把16进制转化为10进制，例如0x80ee.
                Match MatValue = Regex.Match(USBId,
                 @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");
                if (MatValue.Success)
                {
                    //定位VID在字符串的位置
                    ushort tmpVID = Convert.ToUInt16(MatValue.Value.Substring(4, 4), 16);
                    //定位PID在字符串的位置
                    ushort tmpPID = Convert.ToUInt16(MatValue.Value.Substring(13, 4), 16);

                    ManagementObjectCollection DevCollection = new
                         ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID=" +
                         USBId).Get();

                    if (DevCollection != null)
                    {
                        foreach (ManagementObject DevObject in DevCollection)
                        {
                            string tmpGuidStr = DevObject["ClassGuid"] as string;
                            // Entities without a ClassGuid are dropped here too, so the list can
                            // be shorter than the number of matching USB IDs.
                            if (tmpGuidStr == null)
                                continue;
                            Guid tmpGuid = new Guid(tmpGuidStr);

                            DevInfoEntity devInfo = new DevInfoEntity();
                            devInfo.PNPDeviceID = DevObject["PNPDeviceID"] as string;
                            devInfo.Name = DevObject["Name"] as string;
                            devInfo.Description = DevObject["Description"] as string;
                            devInfo.Service = DevObject["Service"] as string;
                            devInfo.Status = DevObject["Status"] as string;
                            devInfo.VendorID = tmpVID;
                            devInfo.ProductID = tmpPID;
                            devInfo.ClassGuid = tmpGuid;

                            tmpLst.Add(devInfo); //增加到设备信息列表
                        }
                    }
                }
            }
        }
        return tmpLst;
    }

    /// <summary>
    /// 查找符合VID和PID条件的USB设备
    /// </summary>
    /// <param name="VendorID">设备厂商VID</param>
    /// <param name="ProductID">设备类型PID</param>
    /// <returns>返回找到的USB设备列表</returns>
    public static List<DevInfoEntity> FindUsbDevices(ushort VendorID, ushort ProductID)
    {
        // new Guid() equals Guid.Empty, so only VID and PID filter; passing 0 for either accepts
        // any value there.
        return EnumUsbDevices(VendorID, ProductID, new Guid());
    }

    public static List<DevInfoEntity> FindUsbDevices(Guid ClassGuid)
    {
        // Both IDs are 0, so only the class GUID filters; passing Guid.Empty returns every device
        // that has a ClassGuid.
        return EnumUsbDevices(0, 0, ClassGuid);
    }

}
