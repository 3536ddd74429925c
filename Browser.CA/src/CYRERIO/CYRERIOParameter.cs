/*
 * Two enums: DevKeyType, a flags enum with bit values 1, 2 and 4, and WindowsVersionType, which
 * numbers Windows versions 0 through 5.
 */
using System;

namespace Browser.CYRERIO
{
    [Flags]
    public enum DevKeyType
    {
        DEV = 0x1,
        DRV = 0X2,
        BOTH = 0x4
    }

    public enum WindowsVersionType
    {
        WINDOWS_UNDEFINED = 0x00000000,
        WINDOWS_UNSUPPORTED = 0x00000001,
        WINDOWS_2K = 0x00000002,
        WINDOWS_XP = 0x00000003,
        WINDOWS_VISTA = 0x00000004,
        WINDOWS_7 = 0x00000005
    }
}
