/*
 * SetAsyncImage names each cache file by the hex MD5 of its URL, so a given URL always maps to the
 * same file. A file already on disk is decoded at once; otherwise HTTP saves the download to that
 * path and decodes it when the request succeeds. Every route ends in SetTexture. SetTexture sets
 * the UI texture only for a non-null picture, but it always hands the result, even null, to the
 * callback.
 */
using UnityEngine;
using System;
using System.IO;
using BralaNor;

namespace AREyeMao
{
	/// <summary>
	/// 异步图片加载: pictures from a URL, kept in the cache folder "ImageCache", or from Resources.
	/// </summary>
	public class AsyncImageDownload : MonoBehaviour
	{
		private static AsyncImageDownload _Instance;

		public static AsyncImageDownload CreateSingleton ()
		{
			if (_Instance == null) {
				_Instance = new GameObject ("AsyncImageDownload").AddComponent<AsyncImageDownload> ();
			}
			return _Instance;
		}

		public void SetAsyncImage (string url, UITexture texture, Action<Texture2D> callback)
		{
			string path = FileUtil.FileTempCachePath ("ImageCache", Convert.ToHexString (System.Security.Cryptography.MD5.HashData (System.Text.Encoding.UTF8.GetBytes (url))));
			if (FileUtil.FileIsExists (path)) {
				LoadImage (path, texture, callback);
				return;
			}
			// The callback runs only after a successful download; on any other HTTPCode it is not
			// called at all.
			HTTP.Create ().SetUrl (url).SetSavePath (path).SetFinishedCallBack ((code, content, error) => {
				if (code == HTTPCode.REQUEST_OK) {
					LoadImage (path, texture, callback);
				} else {
					//不缓存失败的下载
					FileUtil.FileDelete (path);
				}
			}).DownloadFile ();
		}

		public void SetAsyncInAppImage (string path, UITexture texture, Action<Texture2D> callback)
		{
			SetTexture (Resources.Load (path, typeof(Texture2D)) as Texture2D, texture, callback);
		}

		private void LoadImage (string path, UITexture texture, Action<Texture2D> callback)
		{
			Texture2D image = new Texture2D (2, 2);
			// LoadImage swaps the 2x2 placeholder for the decoded picture at its real size. A file
			// that fails to decode gives the callback null and leaves the UI texture as it was.
			SetTexture (image.LoadImage (File.ReadAllBytes (path)) ? image : null, texture, callback);
		}

		private void SetTexture (Texture2D image, UITexture texture, Action<Texture2D> callback)
		{
			if (image != null && texture != null) {
				texture.mainTexture = image;
			}
			if (callback != null) {
				callback (image);
			}
		}
	}
}
