/*
 * A Selectable that holds a field's InputField, text, title, id and type, and passes its select
 * events to a callback set from outside.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DiveDetails
{
    public class InputFieldData : Selectable
    {
        public InputField InputField;
        public Text InputText;
        [StringInList(typeof(DiveLogDetailElementTitle))]
        public string Title;
        [StringInList(typeof(DiveLogDetailFieldIds))]
        public string FieldName;
        public ElementFieldType ElementFieldType;

        public System.Action<BaseEventData> OnSelectedCallback;

        public override void OnSelect(BaseEventData eventData)
        {
            // Does nothing when no callback is assigned.
            OnSelectedCallback?.Invoke(eventData);
        }
    }
}
