using DG.Tweening;
using FairyGUI;
using FUIFramework;
using UnityEngine;

/// <summary>
/// 事件：示例界面
/// </summary>
public class ExampleView : UiBase
{
    /// <summary>
    /// 窗口名字
    /// </summary>
    public override string WinName { get { return "ExampleView"; } }
    /// <summary>
    /// Panel名字
    /// </summary>
    public override string PanelName { get { return "MainPanel"; } }
    /// <summary>
    /// Tion的名称组（会自动加载相关Tion）
    /// </summary>
    public override string[] TionNameArray { get { return new string[] { "t0" }; } }
    /// <summary>
    /// 初始化时
    /// </summary>
    protected override void OnInit()
    {
        // Only the base calls run; this view adds no init, show or hide logic of its own.
        base.OnInit();



    }
    /// <summary>
    /// 显示显示时
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();
 
 
    }
    /// <summary>
    /// 隐藏隐藏时
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

    }

}
