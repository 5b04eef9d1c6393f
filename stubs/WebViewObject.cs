// Stand-in for the web-view plug-in (a renderer): records the page, visibility and margins that the
// host's show prints.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url;
	public bool visibility;
	public string margins;
	Action<string> callback;

	public void Init (Action<string> cb)
	{
		callback = cb;
	}

	public void LoadURL (string url)
	{
		this.url = url;
	}

	public void SetVisibility (bool v)
	{
		visibility = v;
	}

	public void EvaluateJS (string js)
	{
	}

	public void SetMargins (int left, int top, int right, int bottom)
	{
		margins = left + "," + top + "," + right + "," + bottom;
	}
}
