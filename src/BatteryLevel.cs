using System.Runtime.InteropServices;
using UnityEngine;

public class BatteryLevel
{
    #if UNITY_IPHONE
    [DllImport("__Internal")]
    private static extern float _GetBatteryLevel();
    #endif

    public static float GetBatteryLevel()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            try
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    if(jc != null)
                    {
                        using(AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
                        {
                            if(activity != null)
                            {
                                using (AndroidJavaObject intentFilter = new AndroidJavaObject("android.content.IntentFilter", new object[]{"android.intent.action.BATTERY_CHANGED"})) {
                                    using (AndroidJavaObject batteryIntent = activity.Call<AndroidJavaObject> ("registerReceiver", new object[]{null, intentFilter})) {
                                        int level = batteryIntent.Call<int>("getIntExtra", new object[]{"level", -1});
                                        int scale = batteryIntent.Call<int>("getIntExtra", new object[]{"scale", -1});

                                        // Error checking that probably isn't needed but I added just in case.
                                        if(level == -1 || scale == -1) {
                                            return 50.0f;
                                        }
                                        return ((float)level / scale) * 100.0f;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(System.Exception)
            {

            }
        }
        return 100.0f;
    }

}
