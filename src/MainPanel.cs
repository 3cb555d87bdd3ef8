using FairyGUI;
using FUIFramework;
using UnityEngine;

/// <summary>
/// Panel主界面的辅助类
/// </summary>
public class MainPanel : PanelBase
{
    /// <summary>
    /// 第一个入口的窗体
    /// </summary>
    public override string FirstWinName { get { return "LoadingView"; } }
    /// <summary>
    /// 是否释放/销毁掉Panel
    /// </summary>
    public override bool IsUnLoad { get { return false; } }
    /// <summary>
    /// 包的名称
    /// </summary>
    public override string PackageName { get { return "MainPanel"; } }
    /// <summary>
    /// 资源分组
    /// </summary>
    public override string[] AssetsGroup { get { return new string[] { "FGUI/MainPanel" }; } }
}
