/*
 * Keeps handlers per ushort key. Dispatching a key calls each handler registered for it in turn,
 * passing them all one payload.
 */
namespace PridaVia
{
    /// <summary>
    /// The general event bus. Dispatch is synchronous.
    /// </summary>
    public class CommonEvent : EventBase<CommonEvent.OnActionHandler>
    {
        public delegate void OnActionHandler(object userData);

        public void AddEventListener(ushort key, OnActionHandler handler)
        {
            Add(key, handler);
        }

        public void RemoveEventListenr(ushort key, OnActionHandler handler)
        {
            Remove(key, handler);
        }

        public void Dispatch(ushort key, object userData = null)
        {
            foreach (OnActionHandler handler in Handlers(key))
            {
                // Every handler gets the same userData object, so a change one handler makes to it
                // is seen by the handlers after it.
                handler(userData);
            }
        }
    }
}
