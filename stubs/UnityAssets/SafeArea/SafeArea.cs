// Stand-in for Crystal's SafeArea asset package (fits panels to the screen's safe area). Nothing is
// laid out: the component watches the screen and tells listeners when its orientation or size
// changes (and once at its first frame).
using System;
using UnityEngine;

namespace Crystal
{
    public class SafeArea : MonoBehaviour
    {
        public static event Action<DeviceOrientation> OnSafeAreaChange;

        private ScreenOrientation? _orientation;
        private int _width;
        private int _height;

        private void Update()
        {
            if (_orientation == Screen.orientation && _width == Screen.width && _height == Screen.height) return;
            _orientation = Screen.orientation;
            _width = Screen.width;
            _height = Screen.height;
            OnSafeAreaChange?.Invoke(ToDeviceOrientation(Screen.orientation));
        }

        private static DeviceOrientation ToDeviceOrientation(ScreenOrientation orientation)
        {
            switch (orientation)
            {
                case ScreenOrientation.Portrait: return DeviceOrientation.Portrait;
                case ScreenOrientation.PortraitUpsideDown: return DeviceOrientation.PortraitUpsideDown;
                case ScreenOrientation.LandscapeLeft: return DeviceOrientation.LandscapeLeft;
                case ScreenOrientation.LandscapeRight: return DeviceOrientation.LandscapeRight;
                default: return DeviceOrientation.Unknown;
            }
        }
    }
}
