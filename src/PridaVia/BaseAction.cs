/*
 * Callback delegates taking zero, one or two arguments and returning nothing.
 */
namespace PridaVia
{
    public delegate void BaseAction();

    public delegate void BaseAction<T>(T arg);

    public delegate void BaseAction<T1, T2>(T1 arg1, T2 arg2);
}
