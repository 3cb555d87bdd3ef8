/*
 * Converts positions between the 3D world, the screen and FairyGUI's root UI space, and shows a
 * short floating text tip. Screen y is flipped in both conversions because Unity screen points
 * count up from the bottom while FairyGUI global points count down from the top.
 */
using UnityEngine;
using FairyGUI;

public static class FGUIUtil
{

    public static Vector2 WorldToUIPos(Vector3 worldPos)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        screenPos.y = Screen.height - screenPos.y;
        return GRoot.inst.GlobalToLocal(screenPos);
    }

    public static Vector3 StagePosFairyGuiToWorld(Vector2 guiPos)
    {
        Vector2 tmp = GRoot.inst.LocalToGlobal(guiPos);
        tmp.y = Screen.height - tmp.y;
        return StageCamera.main.ScreenToWorldPoint(tmp);
    }

    /// <summary>
    /// 获取物体在当前渲染层里的位置
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="isCenter"></param>
    /// <returns></returns>
    public static Vector3 FGUIGetGlobalPosByChildObj(GObject obj, bool isCenter = true)
    {
        // Starts from the object's centre when isCenter is set. It then adds the xy of the object
        // and of each ancestor below GRoot, taking off the pivot offset where the pivot acts as
        // anchor, so the result is in GRoot's coordinates.
        Vector2 pos = isCenter ? obj.size / 2 : Vector2.zero;
        if (obj.parent != null)
        {
            while (obj.parent != GRoot.inst)
            {
                pos += obj.xy;
                if (obj.pivotAsAnchor)pos -= new Vector2(obj.width * obj.pivotX, obj.height * obj.pivotY);
                obj = obj.parent;
            }
            pos += obj.xy;    
            if (obj.pivotAsAnchor)pos -= new Vector2(obj.width * obj.pivotX, obj.height * obj.pivotY);
        }
        else
        {
            // An object with no parent falls back to FairyGUI's own LocalToGlobal of its origin.
            pos += obj.LocalToGlobal(Vector2.zero);
            obj = obj.parent;
        }
        return pos;
    }

    public static void ShowTip(string str)
    {
        GComponent tip = UIPackage.CreateObject("MainPanel", "TipView").asCom;

        // Width follows the root, and the Size relation keeps it following when the root is
        // resized.
        tip.SetSize(GRoot.inst.width, tip.scaleY);
        tip.AddRelation(GRoot.inst, RelationType.Size);

        var textField = tip.GetChild("txt").asTextField;
        textField.text = str;
        GRoot.inst.AddChild(tip);
        tip.position = new Vector3(0, GRoot.inst.height / 2, 0);
        // Rises 30 units over one second, then is disposed (which removes it and its relation to
        // GRoot), and its GameObject is destroyed half a second later.
        tip.TweenMoveY(GRoot.inst.height / 2 - 30, 1).OnComplete(()=>
        {
            tip.Dispose();
            GameObject.Destroy(tip.displayObject.gameObject,0.5f);
        });
    }
}
