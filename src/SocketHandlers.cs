/*
 * Handlers for the heartbeat and game-server-config replies; each takes the raw proto buffer,
 * ignores it and only writes a line to the normal log.
 */
using PridaVia;

/// <summary>
/// 心跳返回 (proto 10006).
/// </summary>
public static class System_HeartbeatReturnHandler
{
    public static void OnSystem_HeartbeatReturn(byte[] buffer)
    {
        GameEntry.Log(LogCategory.NORMAL, "heartbeat");
    }
}

/// <summary>
/// 游戏服配置返回 (proto 10007).
/// </summary>
public static class System_GameServerConfigReturnHandler
{
    public static void OnSystem_GameServerConfigReturn(byte[] buffer)
    {
        GameEntry.Log(LogCategory.NORMAL, "game server config");
    }
}
