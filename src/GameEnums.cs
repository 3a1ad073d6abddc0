/// <summary>
/// 协议类型: the user agreement or the privacy policy
/// </summary>
public enum DealType
{
    Agreement,
    Privacy
}
