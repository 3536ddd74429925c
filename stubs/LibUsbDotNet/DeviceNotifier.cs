// A plain stand-in for LibUsbDotNet's device notifier: the members Browser.CA's TaxboxWatcher
// calls. There is no USB hot-plug source here, so no device ever arrives or leaves and
// OnDeviceNotify is never raised.
using System;
using LibUsbDotNet.DeviceNotify;

namespace LibUsbDotNet
{
    public static class DeviceNotifier
    {
        public static IDeviceNotifier OpenDeviceNotifier()
        {
            return new NoDeviceNotifier();
        }

        private class NoDeviceNotifier : IDeviceNotifier
        {
            public bool Enabled { get; set; } = true;

            public event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;
        }
    }
}

namespace LibUsbDotNet.DeviceNotify
{
    public interface IDeviceNotifier
    {
        bool Enabled { get; set; }

        event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;
    }

    public enum EventType
    {
        DeviceArrival,
        DeviceRemoveComplete
    }

    public class UsbDeviceNotifyInfo
    {
        public int IdVendor { get; set; }

        public int IdProduct { get; set; }

        public Guid ClassGuid { get; set; }
    }

    public class DeviceNotifyEventArgs : EventArgs
    {
        public UsbDeviceNotifyInfo Device { get; set; }

        public EventType EventType { get; set; }
    }
}
