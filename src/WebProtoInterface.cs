/// <summary>
/// A request to the game's web server; HttpComponent.SendProto calls Send.
/// </summary>
public interface WebProto
{
    void Send(PridaVia.HttpSendDataCallBack callback);
}
