/*
 * Quit-confirmation dialog: btnYes quits the application, while btnNo and btnNo1 both close it
 * through Hind. TileButton.CanTouch is switched off when the dialog is shown and back on in Hind.
 */
using FairyGUI;
using FUIFramework;
using UnityEngine;

public class ExitView : UiBase
{

    public override string WinName { get { return "ExitView"; } }
    public override string PanelName { get { return "MainPanel"; } }

    protected override void OnInit()
    {
        base.OnInit();

        UiObjs["btnYes"].asButton.onClick.Add(() => {
             Application.Quit();
        }
        );
        UiObjs["btnNo"].asButton.onClick.Add(()=> {
            Hind();
        } );
        UiObjs["btnNo1"].asButton.onClick.Add(() => {
            Hind();
        });
    }

    protected override void OnShown()
    {
        base.OnShown();
        TileButton.CanTouch = false;
    }

  
    private void Hind()
    {
        HideImmediately();
        TileButton.CanTouch = true;
    }
}
