/*
 * Answers device questions for layout and quality choices, using Unity platform and system info
 * plus Android calls made through JNI. Tablet status and API level are each looked up once on
 * first read and then cached in static fields. IsSmallScreen builds on IsTablet and IsDesktop.
 */
using System;
using UnityEngine;

public static class DeviceInfo {
  private static bool? _isTablet = null;
  /// <summary>
  /// -1 means not yet read. The getter never stores a negative value, so the lookup runs only once.
  /// </summary>
  private static int _apiLevel = -1;

  public static bool IsDesktop {
    get {
      return (Application.platform == RuntimePlatform.WindowsPlayer ||
              Application.platform == RuntimePlatform.WindowsEditor ||
              Application.platform == RuntimePlatform.LinuxPlayer ||
              Application.platform == RuntimePlatform.OSXEditor ||
              Application.platform == RuntimePlatform.OSXPlayer ||
              Application.platform == RuntimePlatform.OSXDashboardPlayer);
    }
  }

  public static bool IsPowerfulDevice {
    get {
      // Needs more than one core, and also excludes one device model by its model string.
      return SystemInfo.processorCount > 1 && (SystemInfo.deviceModel != "Amazon Kindle Fire");
    }
  }
    
  public static bool IsSmallScreen {
    get { return !IsTablet && !IsDesktop; }
  }

  public static bool IsTablet {
    get {
      if(_isTablet == null) {
        try {
          _isTablet = IsAndroidTablet();
        } catch(Exception) {
          _isTablet = false;
        }
      }

      return _isTablet.Value;
    }
  }
  
  public static int ApiLevel {
    get {
      if (_apiLevel < 0) {
        try {
          IntPtr buildClass = AndroidJNI.FindClass("android/os/Build$VERSION");
          IntPtr sdkIntFieldID = AndroidJNI.GetStaticFieldID(buildClass, "SDK_INT", "I");
          _apiLevel = AndroidJNI.GetStaticIntField(buildClass, sdkIntFieldID);
        } catch(Exception e) {
          Debug.LogWarning(e);
          _apiLevel = int.MaxValue; // Max value for non-android, no really existing values for android
          Debug.LogWarning(_apiLevel);
        }
      }
        
      return _apiLevel;
    }
  }

  public static bool IsAndroidTablet() {
    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");

    AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager");

    AndroidJavaObject display =  windowManager.Call<AndroidJavaObject>("getDefaultDisplay");
    display.Call("getMetrics", metrics);

    int densityDpi = metrics.Get<int>("densityDpi");
    int heightPixels = metrics.Get<int>("heightPixels");
    int widthPixels = metrics.Get<int>("widthPixels");

    // Diagonal in inches is the pixel diagonal divided by density. For example, 1920x1200 at 320
    // dpi gives about 2264/320 ≈ 7.1, a tablet, while 1080x1920 at 480 dpi gives about 4.6, not
    // one.
    var diagonalInches = Mathf.Sqrt((Mathf.Pow(widthPixels, 2) + Mathf.Pow(heightPixels, 2)) / Mathf.Pow(densityDpi, 2));

    return diagonalInches >= 6;
  }
  
  public static bool Is3To4RatioOrBigger {
    get {
      // Short side over long side, whatever the orientation: 768/1024 = 0.75 passes, and 1080/1920
      // = 0.5625 fails.
      if (Screen.width <= Screen.height) {
        return Assets.Scripts.Tools.EnhancedMath.RoundUp(Screen.width / (float)Screen.height, 3) >= 0.75;
      } else {
        return Assets.Scripts.Tools.EnhancedMath.RoundUp(Screen.height / (float)Screen.width, 3) >= 0.75;
      }
    }
  }
  
  public static bool IsHighMemoryDevice {
    get {
      // Unity reports system memory in megabytes.
      return SystemInfo.systemMemorySize > 512;
    }
  }
}
