/*
 * Opens the Taobao item page for an id, and saves a picture by copying it into the persistent
 * Photos folder.
 */
using UnityEngine;
using System;
using BralaNor;

namespace AREyeMao
{
	/// <summary>
	/// 平台功能: the shop page and the photo album.
	/// </summary>
	public class SDKCommand : MonoBehaviour
	{
		private static int PhotoCount = 0;

		//打开淘宝商品详情
		public void OpenTaobaoDetailPage (string tbid)
		{
			Application.OpenURL ("https://item.taobao.com/item.htm?id=" + tbid);
		}

		//保存图片到相册
		public void SaveCaptureToPhoto (Action<bool> callback, string path)
		{
			bool success = false;
			try {
				// The name looks like IMG_<stamp>_1.png, with the extension taken from the source
				// path. Any copy error makes the callback get false.
				string photo = FileUtil.FilePersistentPath ("Photos", "IMG_" + DateUtil.TimeStamp13 () + "_" + (++PhotoCount) + System.IO.Path.GetExtension (path));
				System.IO.File.Copy (path, photo);
				success = true;
			} catch (Exception e) {
				LogUtil.LogError ("SaveCaptureToPhoto: " + e.Message);
			}
			callback (success);
		}
	}
}
