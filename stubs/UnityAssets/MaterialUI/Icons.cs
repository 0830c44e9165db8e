// Stand-in for the MaterialUI asset package's image data, icon set, colour palette and extension
// methods. An icon is named by its glyph; no font or sprite is loaded.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    [Serializable]
    public class VectorImageData
    {
        /// <summary>The icon font's glyph name, e.g. "info".</summary>
        public string glyphName;
    }

    [Serializable]
    public class ImageData
    {
        public ImageDataType imageDataType;
        public VectorImageData vectorImageData;

        public ImageData(VectorImageData vectorImageData)
        {
            imageDataType = ImageDataType.VectorImage;
            this.vectorImageData = vectorImageData;
        }
    }

    /// <summary>The icons of the material icon font that the scripts name.</summary>
    public enum MaterialIconEnum
    {
        ACCOUNT_CIRCLE,
        CHECK,
        DELETE,
        DONE,
        EMAIL,
        ERROR,
        FILE_UPLOAD,
        HELP,
        HOURGLASS_EMPTY,
        IMPORT_EXPORT,
        INFO,
        LEAK_REMOVE,
        PLAYLIST_ADD,
        SORT,
        UPDATE,
        WARNING,
        cloud,
        cloud_off
    }

    public static class MaterialIconHelper
    {
        public static ImageData GetIcon(MaterialIconEnum icon)
        {
            return new ImageData(new VectorImageData { glyphName = icon.ToString().ToLowerInvariant() });
        }
    }

    /// <summary>The material design palette colours the scripts use.</summary>
    public static class MaterialColor
    {
        public static Color teal500 { get { return Hex(0x009688); } }
        public static Color grey800 { get { return Hex(0x424242); } }
        public static Color iconDark { get { return new Color(0f, 0f, 0f, 0.54f); } }
        public static Color iconLight { get { return Color.white; } }
        public static Color textDark { get { return new Color(0f, 0f, 0f, 0.87f); } }
        public static Color textLight { get { return Color.white; } }

        private static readonly int[] _colors500 =
        {
            0xF44336, 0xE91E63, 0x9C27B0, 0x673AB7, 0x3F51B5, 0x2196F3, 0x03A9F4, 0x00BCD4, 0x009688,
            0x4CAF50, 0x8BC34A, 0xCDDC39, 0xFFEB3B, 0xFFC107, 0xFF9800, 0xFF5722, 0x795548, 0x9E9E9E, 0x607D8B
        };

        /// <summary>One of the palette's 500 shades, picked at random.</summary>
        public static Color Random500()
        {
            return Hex(_colors500[UnityEngine.Random.Range(0, _colors500.Length)]);
        }

        private static Color Hex(int rgb)
        {
            return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }
    }

    public static class MaterialUIExtensionMethods
    {
        /// <summary>Shows the image on a vector image; other graphics hold no image here.</summary>
        public static void SetImage(this Graphic graphic, ImageData imageData)
        {
            if (graphic is VectorImage vectorImage) vectorImage.vectorImageData = imageData?.vectorImageData;
        }

        /// <summary>Calls the action unless it is null.</summary>
        public static void InvokeIfNotNull(this System.Action action)
        {
            if (action != null) action();
        }

        /// <summary>The component T on the first descendant (depth first) named name, or null.</summary>
        public static T GetChildByName<T>(this GameObject gameObject, string name) where T : Component
        {
            return System.Linq.Enumerable.FirstOrDefault(gameObject.GetComponentsInChildren<T>(true),
                c => c.gameObject != gameObject && c.name == name);
        }

        public static T GetChildByName<T>(this Component component, string name) where T : Component
        {
            return component.gameObject.GetChildByName<T>(name);
        }

        /// <summary>Calls the action with the argument unless the action is null.</summary>
        public static void InvokeIfNotNull<T>(this System.Action<T> action, T argument)
        {
            if (action != null) action(argument);
        }

        public static Color WithAlpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>True when elements on this colour should be light: a dark, mostly opaque colour
        /// (seen over white where it is see-through).</summary>
        public static bool LightOrDarkElements(this Color color)
        {
            var luminance = 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
            return luminance * color.a + (1f - color.a) < 0.6f;
        }
    }
}
