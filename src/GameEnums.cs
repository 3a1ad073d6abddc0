/// <summary>
/// 协议类型: the user agreement or the privacy policy
/// </summary>
/// <summary>
/// 商品类型, as the goods' goodsType
/// </summary>
public class ShopType
{
    /// <summary>宠物</summary>
    public const int Spirit = 1;
    /// <summary>主页背景</summary>
    public const int HomeBG = 2;
}

public enum DealType
{
    Agreement,
    Privacy
}
