namespace AREyeMao
{
	/// <summary>
	/// 商品
	/// </summary>
	public class Product
	{
		//淘宝商品ID
		public string tbid;
		//商品说明
		public ProductExplain[] explains;
	}
}
