/*
 * Paces key repeat for held navigation keys: the first repeat needs 0.5 s since the last step and
 * sets the caller's flag, after which 0.05 s is enough; the caller clears the flag on release.
 */
using System;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public static class KeyboardUtilities
    {
        public const float KeystrokeRepeatTime = 0.05f;

        public const float KeyboardDelayBeforeRepeating = 0.5f;

        public static bool IsKeystrokeDelayPassed(DateTime now, DateTime lastNavigation, ref bool isRepeatingNavigationKeyPress)
        {
            double totalSeconds = (now - lastNavigation).TotalSeconds;
            if (isRepeatingNavigationKeyPress && totalSeconds >= (double)KeystrokeRepeatTime)
            {
                return true;
            }
            if (totalSeconds >= KeyboardDelayBeforeRepeating)
            {
                isRepeatingNavigationKeyPress = true;
                return true;
            }
            return false;
        }
    }
}
