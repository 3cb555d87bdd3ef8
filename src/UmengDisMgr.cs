// The project's own analytics front: events counted once per player (through UMCheck) or every time, sent through AdControl.
public class UmengDisMgr
{
    static readonly UmengDisMgr instance = new UmengDisMgr();

    public static UmengDisMgr Instance { get { return instance; } }

    /// <summary>Sent only the first time for this id (or id and label) on this player.</summary>
    public void CountOnPeoples(string id, string label = null)
    {
        if (label == null)
        {
            if (!UMCheck.HaveSave(id))
                AdControl.Instance.SendEvent(id);
        }
        else if (!UMCheck.HaveSave(id, label))
        {
            AdControl.Instance.SendEvent(id, label);
        }
    }

    /// <summary>Sent every time.</summary>
    public void CountOnNumber(string id, string label = null)
    {
        if (label == null)
            AdControl.Instance.SendEvent(id);
        else
            AdControl.Instance.SendEvent(id, label);
    }
}
