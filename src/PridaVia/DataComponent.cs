/*
 * Owns the game's five data stores. Cache, Level, User and Setting are created in OnAwake, Sys
 * only in OnStart, and ShutDown disposes all five. Code that reads Sys, such as CacheComponent's
 * remote path building, therefore needs this component's Start to have run.
 */
namespace PridaVia
{
    public class DataComponent : ADBaseComponent
    {
        public ushort ChannelId;
        public string AppVersion;
        public ushort InnerVersion;
        public CacheData Cache { get; private set; }

        public LevelData Level { get; private set; }

        public SysData Sys { get; private set; }

        public UserData User { get; private set; }

        public SettingData Setting { get; private set; }

        protected override void OnAwake()
        {
            base.OnAwake();
            Cache = new CacheData();
            Level = new LevelData();
            User = new UserData();
            Setting = new SettingData();
        }

        protected override void OnStart()
        {
            base.OnStart();
            Sys = new SysData();
        }

        public override void ShutDown()
        {
            Cache.Dispose();
            Level.Dispose();
            Sys.Dispose();
            User.Dispose();
            Setting.Dispose();
        }
    }
}
