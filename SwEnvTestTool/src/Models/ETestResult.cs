/*
 * Three outcome levels for a test check: normal, warning or error.
 */
namespace SwEnvTestTool.Models
{
    public enum ETestResult
    {
        Normal,
        Waring,
        Error
    }
}
