/*
 * Kinds of editable field; None is listed first, so it is the default value.
 */
using UnityEngine;

namespace Assets.Scripts.UI.DiveDetails
{
    public enum ElementFieldType
    {
        None,

        InputField,
        TextArea,
        DropDown,
        Toggle,
        Number
    }
}
