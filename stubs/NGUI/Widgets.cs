// Stand-in for NGUI's widgets: they keep the values the scripts give them; nothing is drawn.
// A click is delivered as NGUI does it, by the message "OnClick" sent to the clicked object.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
}

/// <summary>
/// Scrolling is drawing and touch work of NGUI's; its position needs no update here.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public void UpdatePosition()
    {
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
