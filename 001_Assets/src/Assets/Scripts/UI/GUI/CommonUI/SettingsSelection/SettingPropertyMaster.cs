/*
 * Binds a component to one property of the Settings class, chosen by name in the inspector, and
 * exposes it through ISettingsProperty to the widgets on the same GameObject. Awake resolves the
 * name against the reflected property list and fetches the matching SettingUiInterfaceLayerItem.
 * Every ISettingsProperty member then reads or writes through that item. Because binding happens
 * in Awake, widgets that read it in their Start find it ready.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public interface ISettingsProperty
    {
        string Title { get;}
        string[] SelectionList { get; }
        string SelectionName { get; }

        int Value { get; set; }
    }

    public class SettingPropertyMaster : MonoBehaviour, ISettingsProperty
    {
        [SerializeField]
       [StringInList(typeof(SettingsConstIds))]
        private string _propertyId = "";

        /// <summary>
        /// Reflected once and shared by all instances; holds the public properties of Settings,
        /// matched below by exact, case-sensitive name.
        /// </summary>
        private static readonly List<PropertyInfo> PropertyInfos = typeof(Settings).GetProperties().ToList();
        private PropertyInfo _propertyInfo;

        private SettingUiInterfaceLayerSource.SettingUiInterfaceLayerItem _settingUiInterfaceLayerItem;

        public void Awake()
        {
            Init();
        }

        public void Init()
        {
            // An empty id or None leaves the item null, and the members below throw until a valid
            // id is set and Init runs again.
            if (string.IsNullOrEmpty(_propertyId) || _propertyId.Equals(SettingsConstIds.None))
            {
                LogManager.Trace("SettingsProperty[" + gameObject.name + ": Missing propertyId [" + _propertyId + "]");
                return;
            }

            _propertyInfo = PropertyInfos.ToList().Find(x => x.Name.Equals(_propertyId));

            if (_propertyInfo == null)
            {
                LogManager.Trace("SettingsProperty[" + gameObject.name + ": Can't find propertyId [" + _propertyId + "]");
                return;
            }

            _settingUiInterfaceLayerItem = SettingUiInterfaceLayerSource.GetSource(_propertyInfo.Name);
        }

        public string Title
        {
            get
            {
                return _settingUiInterfaceLayerItem.Title;
            }
        }

        public string[] SelectionList
        {
            get
            {
                return _settingUiInterfaceLayerItem.SelectionList.ToArray();
            }
        }

        public string SelectionName
        {
            get
            {
               // The stored value is used as an index, so it must lie within SelectionList; with a
               // two-entry list, value 1 gives the second name.
               return _settingUiInterfaceLayerItem.SelectionList[_settingUiInterfaceLayerItem.GetValue()];
            }
        }

        public int Value
        {
            get
            {
                return _settingUiInterfaceLayerItem.GetValue();
            }

            set
            {
               _settingUiInterfaceLayerItem.SetValue(value);
            }
        }

    }
    
    
}
