/*
 * Numbered backend families that the ApiMedium wrappers switch on to route calls.
 */
namespace Browser.ApiMedium
{
    public enum ServerType
    {
        CYRORIA = 1,
        OPEN = 2,
        BFIP = 3
    }
}
