// Stand-in for the native phone functions plugin (AndroidNativeFunctions): a toast is logged to standard error.
using System;

public static class AndroidNativeFunctions
{
    public static void ShowToast(string message)
    {
        Console.Error.WriteLine("[Toast stand-in] " + message);
    }
}
