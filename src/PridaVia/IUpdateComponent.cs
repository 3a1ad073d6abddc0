namespace PridaVia
{
    /// <summary>
    /// A component whose OnUpdate GameEntry calls every frame once it is registered.
    /// </summary>
    public interface IUpdateComponent
    {
        void OnUpdate();
    }
}
