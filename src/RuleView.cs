/*
 * A static rules panel that only closes: the close button and the "n13" graph both call Hind,
 * which hides immediately without the hide animation.
 */
using UnityEngine;
using FairyGUI;
using FUIFramework;

public class RuleView : UiBase {


    public override string WinName
    {
        get
        {
            return "RuleView";
        }
    }

    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        UiObjs["btnClose"].asButton.onClick.Add(()=> {
            Hind();
        });
        UiObjs["n13"].asGraph.onClick.Add(() => {
            Hind();
        });
    }

    protected override void OnShown()
    {
        base.OnShown();
    }
    void Hind()
    {
        HideImmediately();
    }
}
