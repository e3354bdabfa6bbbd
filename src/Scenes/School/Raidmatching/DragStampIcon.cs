/*
 * Stamp-flavoured drag icon. It keeps the stamp id and sprite set by SetStampData, forwards the
 * callbacks to DragIcon.Initialize, and supplies a tween chain that scales the icon up to 1.3.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.UI;

namespace Scenes.School.Raidmatching
{
public class DragStampIcon : DragIcon
{
    [SerializeField]
    private Image _texture;

    /// <summary>
    /// Remains -1 until SetStampData is called.
    /// </summary>
    private int _id = -1;

    public int id { get { return _id; } }

    public void SetStampData(int id, Sprite texture)
    {
        _id = id;
        _texture.sprite = texture;
    }

    public void SetDragIcon(Action onStartDragCallBack = null, Action onEndDragCallBack = null, bool attach = false, bool uiFlg = false)
    {
        Initialize(onStartDragCallBack, onEndDragCallBack, attach, uiFlg);
    }

    protected override GoTweenChain CustomizeChain()
    {
        GoTweenChain chain = new GoTweenChain();
        chain.append(transform.scaleTo(0.1f, 1.3f));
        return chain;
    }
}
}
