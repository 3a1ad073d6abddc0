/*
 * Holds static references to the components and drives the frame loop. RegisterBaseComponent
 * stores each component in order and sets the typed accessor that matches its type. Update
 * components join a separate list, and this object's Update calls OnUpdate on each of them. When
 * this object is destroyed, every registered base component is shut down in registration order and
 * both lists are emptied. Log and LogError wrap Unity's Debug log.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// Static access point to every component. Each component registers itself on wake, so the
    /// typed accessors are set at registration time, before any Start runs.
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        public static DataComponent Data { get; private set; }
        public static LocalizationComponent Localization { get; private set; }
        public static UIComponent UI { get; private set; }
        public static EventComponent Event { get; private set; }
        public static HttpComponent Http { get; private set; }
        public static AudioComponent Audio { get; private set; }
        public static PoolComponent Pool { get; private set; }
        public static ResourceComponent Resource { get; private set; }
        public static ProcedureComponent Procedure { get; private set; }
        public static DataTableComponent DataTable { get; private set; }
        public static TimeComponent Time { get; private set; }
        public static UsbComponent UsbComponent { get; private set; }
        public static BluetoothComponent Bluetooth { get; private set; }

        /// <summary>
        /// Initialised statically, because components can register before GameEntry's own Awake.
        /// </summary>
        private static LinkedList<ADBaseComponent> mBaseComponents = new LinkedList<ADBaseComponent>();
        private static LinkedList<IUpdateComponent> mUpdateComponents = new LinkedList<IUpdateComponent>();

        public static void RegisterBaseComponent(ADBaseComponent component)
        {
            mBaseComponents.AddLast(component);
            // The first matching type wins. A second component of the same type replaces the
            // accessor, but both stay in the list and both are shut down. A component of none of
            // these types is kept only for shutdown.
            if (component is DataComponent) Data = (DataComponent)component;
            else if (component is LocalizationComponent) Localization = (LocalizationComponent)component;
            else if (component is UIComponent) UI = (UIComponent)component;
            else if (component is EventComponent) Event = (EventComponent)component;
            else if (component is HttpComponent) Http = (HttpComponent)component;
            else if (component is AudioComponent) Audio = (AudioComponent)component;
            else if (component is PoolComponent) Pool = (PoolComponent)component;
            else if (component is ResourceComponent) Resource = (ResourceComponent)component;
            else if (component is ProcedureComponent) Procedure = (ProcedureComponent)component;
            else if (component is DataTableComponent) DataTable = (DataTableComponent)component;
            else if (component is TimeComponent) Time = (TimeComponent)component;
            else if (component is UsbComponent) UsbComponent = (UsbComponent)component;
            else if (component is BluetoothComponent) Bluetooth = (BluetoothComponent)component;
        }

        /// <summary>
        /// A component added twice is updated twice each frame, and RemoveUpdateComponent removes
        /// only its first occurrence.
        /// </summary>
        public static void RegisterUpdateComponent(IUpdateComponent component)
        {
            mUpdateComponents.AddLast(component);
        }

        public static void RemoveUpdateComponent(IUpdateComponent component)
        {
            mUpdateComponents.Remove(component);
        }

        public static void Log(LogCategory category, string message, params object[] args)
        {
            // Arguments are formatted only when some are given, so a message with braces and no
            // args is logged as it is; for example, Log(LogCategory.NORMAL, "x{0}", 5) logs
            // "[NORMAL] x5".
            Debug.Log("[" + category + "] " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }

        private void Update()
        {
            // A copy, because an update may register or remove components.
            foreach (IUpdateComponent component in new List<IUpdateComponent>(mUpdateComponents))
            {
                component.OnUpdate();
            }
        }

        private void OnDestroy()
        {
            // Shutdown follows registration order. The lists are static, so clearing them lets a
            // later GameEntry start from empty.
            foreach (ADBaseComponent component in mBaseComponents)
            {
                component.ShutDown();
            }
            mBaseComponents.Clear();
            mUpdateComponents.Clear();
        }
    }
}
