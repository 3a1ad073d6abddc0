// Stand-in for the native USB plug-in bridge: there is no USB host to start or stop here.
public static class UsbHardwareInterface
{
    public static void Initialize()
    {
    }

    public static void DeInitialize()
    {
    }
}
