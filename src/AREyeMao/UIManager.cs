using UnityEngine;
using System.Collections.Generic;

namespace AREyeMao
{
	/// <summary>
	/// 界面管理: makes views from their layouts under "UI Root" and keeps them in the order opened.
	/// </summary>
	public class UIManager
	{
		private static UIManager _Instance;
		private List<UIView> Views = new List<UIView> ();

		public static UIManager Instance
		{
			get
			{
				if (_Instance == null) {
					_Instance = new UIManager ();
				}
				return _Instance;
			}
		}

		public UIView CreateView (string name)
		{
			GameObject prefab = Resources.Load ("Prefab/" + name, typeof(GameObject)) as GameObject;
			GameObject viewObj = GameObject.Instantiate (prefab) as GameObject;
			viewObj.name = name;
			GameObject uiRoot = GameObject.Find ("UI Root");
			if (null != uiRoot) {
				viewObj.transform.SetParent (uiRoot.transform, false);
			}
			UIView view = viewObj.GetComponent<UIView> ();
			Views.Add (view);
			return view;
		}

		public void RemoveView (UIView view)
		{
			Views.Remove (view);
		}

		/// <summary>
		/// The newest view still open.
		/// </summary>
		public bool IsTopView (UIView view)
		{
			return Views.Count > 0 && Views [Views.Count - 1] == view;
		}
	}
}
