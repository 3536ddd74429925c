namespace Browser.Utils.AssemblyEx
{
    /// <summary>
    /// 动作扩展接口：插件中带 [ActionExtension] 的类实现它，由 ExtensionHost.InvokeAction 调用
    /// </summary>
    public interface IActionExtension
    {
        ActionResult Execute(object argument);
    }
}
