/*
 * Draws a marker under each active touch, and under the held left mouse button, on a UI canvas.
 * Each frame Update reads SubTouchSystem.touches and takes a pooled copy of a template object for
 * each touch id. It returns the copy to the pool when the touch ends or effects are turned off.
 * Screen positions are scaled into the canvas reference resolution by a single uniform factor from
 * CalcAdjustParam.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class TapEffect : MonoBehaviour
{
	/// <summary>
    /// Win10 API呼び出しで必要な RECT構造体.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        /// <summary> 矩形の左上隅の x 座標.</summary>
        public int left;
        /// <summary> 矩形の左上隅の y 座標.</summary>
        public int top;
        /// <summary>矩形の右下隅の x 座標.</summary>
        public int right;
        /// <summary>矩形の左下隅の y 座標.</summary>
        public int bottom;

        // 幅.
        public int width { get { return this.right - this.left; } }
        // 高さ.
        public int height { get { return this.bottom - this.top; } }

        public override string ToString()
        {
            return string.Format("({0} {1} {2} {3})", left, top, right, bottom);
        }
    }

	[SerializeField] private GameObject m_EffectOrg;
	[SerializeField] private Canvas m_Canvas;
	[SerializeField] private UnityEngine.UI.CanvasScaler m_CanvasScaler;
	
	/// <summary>
	/// Hidden copies ready for reuse. m_DisplayList maps each live touch id to its shown copy, and
	/// the mouse uses id -1.
	/// </summary>
	private Queue<GameObject> m_ObjectPool = new Queue<GameObject>();
	private Dictionary<long, GameObject> m_DisplayList = new Dictionary<long, GameObject>();

    public bool enableEffect { get; set; } = true;

	#region MonoBehaviour
	private void Start()
	{
		m_EffectOrg.SetActive(false);
		
		// Two copies are made up front. GetObject creates more when the pool runs out, and no copy
		// is destroyed here.
		for (int i = 0; i < 2; i++)
		{
			GameObject obj = GameObject.Instantiate(m_EffectOrg, m_EffectOrg.transform.parent);
			this.m_ObjectPool.Enqueue(obj);
		}
	}
	
	private GameObject GetObject(long id)
	{
		GameObject obj;
		// An id already on screen keeps its object, so a touch keeps one marker for its whole life
		// and the Add below never sees a duplicate key.
		if(m_DisplayList.ContainsKey(id))
		{
			obj = m_DisplayList[id];
		}
		else
		{
			if(m_ObjectPool.Count > 0)
			{
				obj = m_ObjectPool.Dequeue();
			}
			else
			{
				obj = GameObject.Instantiate(m_EffectOrg, m_EffectOrg.transform.parent);
			}
			
			m_DisplayList.Add(id, obj);
			obj.SetActive(true);
		}
		
		return obj;
	}
	
	private void RemoveObject(long id)
	{
		if(m_DisplayList.ContainsKey(id))
		{
			var obj = m_DisplayList[id];
			m_DisplayList.Remove(id);
			
			obj.SetActive(false);
			m_ObjectPool.Enqueue(obj);
		}
	}
	
	private void Update()
	{
		var adjustParam = CalcAdjustParam();

        var touches = SubTouchSystem.touches;

        foreach (var t in touches)
		{
			GameObject obj = null;
			
			switch(t.phase)
			{
				case SubTouchSystem.TouchPhase.Began:
				case SubTouchSystem.TouchPhase.Moved:
				case SubTouchSystem.TouchPhase.Stationary:
					obj = this.GetObject(t.id);
				break;
				
				case SubTouchSystem.TouchPhase.Ended:
				case SubTouchSystem.TouchPhase.Canceled:
				case SubTouchSystem.TouchPhase.FunctionEnded:
					this.RemoveObject(t.id);
					obj = null;
				break;
			}
			
			if(enableEffect && obj != null)
			{
				var tf = obj.GetComponent<RectTransform>();
				tf.anchoredPosition = AdjustPosition(t.position, adjustParam);
			}
			else
			{
				// With enableEffect off this removes markers of touches still held. For ended
				// touches it repeats the removal above, which does nothing for an id no longer
				// listed.
				RemoveObject(t.id);
			}
		}
	
		//  スマホでのエミュレータ用
		if(touches.Length == 0 || !Input.touchSupported)
		{
			if(enableEffect && Input.GetMouseButton(0))
			{
				var obj = this.GetObject(-1);
				var tf = obj.GetComponent<RectTransform>();
				tf.anchoredPosition = AdjustPosition(Input.mousePosition, adjustParam);
			}
			else
			{
				RemoveObject(-1);
			}
		}
	}
	#endregion

	/// <summary>
	/// Both branches come to one factor for x and y: the larger of reference x over canvas width
	/// and reference y over canvas height. For a 1920x1080 reference on a 1600x1200 canvas, the
	/// first branch runs with k = 1.333, giving x = 1920 / 1600 = 1.2 and y = 1080 / 1200 × 1.333 =
	/// 1.2.
	/// </summary>
	private Vector3 CalcAdjustParam()
	{
		Vector3 adjustParam;
		
		float wRate = m_CanvasScaler.referenceResolution.x / m_CanvasScaler.referenceResolution.y;
		float sRate = m_Canvas.pixelRect.width / m_Canvas.pixelRect.height;

		// z stays 0, so the scaled position drops any depth.
		adjustParam.z = 0;
		
        if (wRate > sRate)
        {
            var k = wRate / sRate;
            adjustParam.x = 1.0f / m_Canvas.pixelRect.width * m_CanvasScaler.referenceResolution.x;
            adjustParam.y = 1.0f / m_Canvas.pixelRect.height * m_CanvasScaler.referenceResolution.y * k;
        }
        else
        {
            var k = sRate / wRate;
            adjustParam.x = 1.0f / m_Canvas.pixelRect.width * m_CanvasScaler.referenceResolution.x * k;
            adjustParam.y = 1.0f / m_Canvas.pixelRect.height * m_CanvasScaler.referenceResolution.y;
        }

        return adjustParam;
	}
	
	private Vector3 AdjustPosition(Vector3 pos, Vector3 param)
	{
		var r = pos;
		r.Scale(param);
		return r;
	}
}
