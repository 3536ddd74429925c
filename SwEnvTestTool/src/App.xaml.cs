using System.Windows;

namespace SwEnvTestTool
{
    public partial class App : Application
    {
    }
}
