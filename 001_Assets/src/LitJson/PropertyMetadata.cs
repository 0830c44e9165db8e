/*
 * Holds a reflected member, whether that member is a field, and its Type.
 */
using System;
using System.Reflection;

namespace LitJson
{
    // Internal struct
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
