using UnityEngine;

public partial class MonoBehaviourEx
{
    /// <summary>The window that holds this object: the nearest ViewController on it or a parent.</summary>
    public ViewController ViewController
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var view = t.GetComponent<ViewController>();
                if (view != null)
                    return view;
            }
            return null;
        }
    }
}
