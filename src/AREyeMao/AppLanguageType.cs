/*
 * Exposes locale codes as writable static string fields whose values match their names.
 */
using UnityEngine;

namespace AREyeMao
{
	public class AppLanguageType 
	{
		public AppLanguageType()
		{
		}

		public static string en_US = "en_US";  // 英文
		public static string zh_CN = "zh_CN";  // 简体
		public static string zh_HK = "zh_HK";  // 繁体
		public static string zh_TW = "zh_TW";  // 繁体
	}
}
