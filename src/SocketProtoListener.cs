/// <summary>
/// Registers the heartbeat-return and server-config-return handlers with the socket event hub under
/// two fixed ids, and RemoveProtoListener detaches the same handler from the same id, so an id or
/// handler change must be made in both methods.
/// </summary>
public sealed class SocketProtoListener {
    public static void AddProtoListener() {
        PridaVia.GameEntry.Event.SocketEvent.AddEventListener(10006, System_HeartbeatReturnHandler.OnSystem_HeartbeatReturn);
        PridaVia.GameEntry.Event.SocketEvent.AddEventListener(10007, System_GameServerConfigReturnHandler.OnSystem_GameServerConfigReturn);
    }
    public static void RemoveProtoListener() {
        PridaVia.GameEntry.Event.SocketEvent.RemoveEventListener(10006, System_HeartbeatReturnHandler.OnSystem_HeartbeatReturn);
        PridaVia.GameEntry.Event.SocketEvent.RemoveEventListener(10007, System_GameServerConfigReturnHandler.OnSystem_GameServerConfigReturn);
    }
}
