namespace AREyeMao
{
	/// <summary>
	/// 商品说明: a picture from Resources when isLocal, else from its URL
	/// </summary>
	public class ProductExplain
	{
		public string title;
		public string desc;
		public string picture;
		public bool isLocal;
	}
}
