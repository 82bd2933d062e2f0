using System;

namespace selrorex {
    public static class UNotifications {
        public const int CityReady = 0;
        public const int EnergyRestored = 1;
        public const int FullEnergyRestored = 2;
        public const int MaxEnergyRestored = 3;
        public const int StockOffset = 100;

        public static void Send(int id, TimeSpan delay, string title, string message, int icon = 0) {
            DgLog.Log(string.Format("[UNotifications] (Send) id:{0}, delay: {1}, title: \"{2}\" message: \"{3}\", icon: {4}", id, delay.TotalSeconds, title, message, icon));
#if UNITY_ANDROID
            DgLog.Log("[UNotifications] Platform: Android");
            AUNotifications.Send(id, delay, title, message, icon);
#elif UNITY_IOS
            DgLog.Log("[UNotifications] Platform: iOS");
            UIOSNotifications.Send(id, delay, title, message, icon);
#else
			DgLog.Log ("[UNotifications] Wrong platform for Push Notifications!");
#endif
        }

        public static void Cancel(int id) {
            DgLog.Log(string.Format("[UNotifications] (Cancel) id:{0}", id));
#if UNITY_ANDROID
            DgLog.Log("[UNotifications] Platform: Android");
            AUNotifications.Cancel(id);
#elif UNITY_IOS
            DgLog.Log("[UNotifications] Platform: iOS");
            UIOSNotifications.Cancel(id);
#else
			DgLog.Log ("[UNotifications] Wrong platform for Push Notifications!");
#endif
        }

        public static void CancelAll() {
            DgLog.Log("[UNotifications] (CancelAll)");

#if UNITY_ANDROID
            DgLog.Log("[UNotifications] Platform: Android");
            AUNotifications.CancelAll();
#elif UNITY_IOS
            DgLog.Log("[UNotifications] Platform: iOS");
            UIOSNotifications.CancelAll();
#else
			DgLog.Log ("[UNotifications] Wrong platform for Push Notifications!");
#endif
        }
    }
}
