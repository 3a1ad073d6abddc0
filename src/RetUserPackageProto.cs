using PridaVia;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 用户背包
/// </summary>
public struct RetUserPackageProto
{
	public int goodsCount;
	
	public List<GoodsItem> goodsList;
	
	/// <summary>
	/// 解析协议
	/// </summary>
	/// <param name="value"></param>
	/// <param name="onComplete"></param>
	public static void GetEntity (string value, BaseAction<RetUserPackageProto> onComplete)
	{
		// goodsList stays null on a null or empty reply.
		RetUserPackageProto protoEntity = new RetUserPackageProto ();
		if (!string.IsNullOrEmpty (value)) {
			JsonData jd = JsonMapper.ToObject (value);
            // goodsData is indexed as an array, unlike the string-keyed replies elsewhere.
            JsonData jdGoods = jd["goodsData"];
			protoEntity.goodsCount = int.Parse (jd ["goodsCount"].ToString ());
			int bgIdx = 0;
            protoEntity.goodsList = new List<GoodsItem>();
            // goodsCount must not exceed the goodsData length, or indexing throws.
            for (int i = 0; i < protoEntity.goodsCount ; i++) {
				GoodsItem item = new GoodsItem ();
				item = JsonMapper.ToObject<GoodsItem> (jdGoods[i].ToJson ());
                // Type-1 goods (backgrounds) get a running index in list order; other goods keep
                // 0.
                if (item.goodsType == 1)
                {
                    // For example, types 1,2,1 give indexes 0, 0 (unset), 1.
                    item.goodsIndex = bgIdx++;
                }
                protoEntity.goodsList.Add (item);
			}
		}
		onComplete?.Invoke (protoEntity);
	}
	
	/// <summary> 商店物品 </summary>
    [System.Serializable]
	public struct GoodsItem
	{
		/// <summary> 商品ID </summary>
		public int goodsId;
		/// <summary> 商品类型 </summary>
		public int goodsType;
		/// <summary> 商品名称 </summary>
		public string goodsName;
		/// <summary> 商品描述 </summary>
		public string goodsDesc;
		/// <summary> 缩略图 </summary>
		public string goodsThumb;
		/// <summary> 商品大图 </summary>
		public string goodsImg;
		/// <summary> 是否已拥有 </summary>
		public bool goodsOwned;
        /// <summary> 背景是第几个 </summary>
        public int goodsIndex;
    }
}
