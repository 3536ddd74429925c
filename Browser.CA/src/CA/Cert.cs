/*
 * Two enums: load-source tags, including the IA value that IA attaches to its exceptions, and
 * device codes with fixed uint values.
 */
namespace Browser.CA
{
    public enum CALoadType
    {
        USB,
        RuntimeLoad,
        PathLoad,
        StaticLoad,
        File,
        SWWT,
        IA,
        None,
        Test
    }

    public enum DeviceType : uint
    {
        CAFile = 2,
        EKey = 10,
        SJWCard = 21
    }
}
