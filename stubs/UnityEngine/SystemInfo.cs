// Stand-in for UnityEngine.SystemInfo: the device id comes from the setting GAME_DEVICE_ID (default "standin-device-0001").
using System;

namespace UnityEngine
{
    /// <summary>Facts about the device.</summary>
    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Phone";

        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                return string.IsNullOrEmpty(id) ? "standin-device-0001" : id;
            }
        }
    }
}
