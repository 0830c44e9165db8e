using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Helpers
{
    /// <summary>
    /// Reads the results of the Java device layer into the app's result types.
    /// </summary>
    public static class AndroidJavaObjectExtensions
    {
        private static readonly MethodInfo GetField = typeof(AndroidJavaObject).GetMethod(nameof(AndroidJavaObject.Get));

        /// <summary>
        /// Each settable property of T is read from the Java object's field of the same name
        /// (Success, ErrorCode, ErrorMessage, Data ...).
        /// </summary>
        public static T ToCSharpDto<T>(this AndroidJavaObject javaObject) where T : new()
        {
            var dto = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && IsJavaValue(p.PropertyType)))
            {
                property.SetValue(dto, GetField.MakeGenericMethod(property.PropertyType).Invoke(javaObject, new object[] { property.Name }));
            }
            return dto;
        }

        private static bool IsJavaValue(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(byte[]);
        }
    }
}
