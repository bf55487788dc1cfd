// Stand-in for 2D Toolkit (tk2d): text meshes and sprites keep their values; tk2dUIItem.SimulateClick raises OnClick
// and then sends SendMessageOnClickMethodName to sendMessageTarget, as a click does in the real toolkit.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
    public void ForceBuild() { }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = string.Empty;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public void ForceBuild() { }
}

public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorViewPort;
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = string.Empty;
    public bool isHoverEnabled;

    public event Action OnClick;
    public event Action OnHoverOver;
    public event Action OnHoverOut;

    public void SimulateClick()
    {
        if (OnClick != null) OnClick();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName)) sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
    }
}
