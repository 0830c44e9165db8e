using System.Xml.Serialization;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.streit.cc/uddf/3.2/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.streit.cc/uddf/3.2/", IsNullable=false)]
public partial class uddf {
    
    private generator generatorField;
    
    private mediadata mediadataField;
    
    private maker makerField;
    
    private business businessField;
    
    private diver diverField;
    
    private divesite divesiteField;
    
    private tripType[] divetripField;
    
    private mixType[] gasdefinitionsField;
    
    private uddfDecomodel decomodelField;
    
    private repetitiongroupType[] profiledataField;
    
    private tablegeneration tablegenerationField;
    
    private divecomputercontrol divecomputercontrolField;
    
    private string versionField;
    
    public generator generator {
        get {
            return this.generatorField;
        }
        set {
            this.generatorField = value;
        }
    }
    
    public mediadata mediadata {
        get {
            return this.mediadataField;
        }
        set {
            this.mediadataField = value;
        }
    }
    
    public maker maker {
        get {
            return this.makerField;
        }
        set {
            this.makerField = value;
        }
    }
    
    public business business {
        get {
            return this.businessField;
        }
        set {
            this.businessField = value;
        }
    }
    
    public diver diver {
        get {
            return this.diverField;
        }
        set {
            this.diverField = value;
        }
    }
    
    public divesite divesite {
        get {
            return this.divesiteField;
        }
        set {
            this.divesiteField = value;
        }
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("trip", IsNullable=false)]
    public tripType[] divetrip {
        get {
            return this.divetripField;
        }
        set {
            this.divetripField = value;
        }
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("mix", IsNullable=false)]
    public mixType[] gasdefinitions {
        get {
            return this.gasdefinitionsField;
        }
        set {
            this.gasdefinitionsField = value;
        }
    }
    
    public uddfDecomodel decomodel {
        get {
            return this.decomodelField;
        }
        set {
            this.decomodelField = value;
        }
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("repetitiongroup", IsNullable=false)]
    public repetitiongroupType[] profiledata {
        get {
            return this.profiledataField;
        }
        set {
            this.profiledataField = value;
        }
    }
    
    public tablegeneration tablegeneration {
        get {
            return this.tablegenerationField;
        }
        set {
            this.tablegenerationField = value;
        }
    }
    
    public divecomputercontrol divecomputercontrol {
        get {
            return this.divecomputercontrolField;
        }
        set {
            this.divecomputercontrolField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.streit.cc/uddf/3.2/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class divecomputerdumpType {
    
    private linkType linkField;
    
    private System.DateTime datetimeField;
    
    private byte[] dcdumpField;
    
    public linkType link {
        get {
            return this.linkField;
        }
        set {
            this.linkField = value;
        }
    }
    
    public System.DateTime datetime {
        get {
            return this.datetimeField;
        }
        set {
            this.datetimeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] dcdump {
        get {
            return this.dcdumpField;
        }
        set {
            this.dcdumpField = value;
        }
    }
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.streit.cc/uddf/3.2/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class getdcdataType {
    
    private string getdcalldataField;
    
    private string getdcgeneratordataField;
    
    private string getdcownerdataField;
    
    private string getdcbuddydataField;
    
    private string getdcgasdefinitionsdataField;
    
    private string getdcdivesitedataField;
    
    private string getdcdivetripdataField;
    
    private string getdcprofiledataField;
    
    public string getdcalldata {
        get {
            return this.getdcalldataField;
        }
        set {
            this.getdcalldataField = value;
        }
    }
    
    public string getdcgeneratordata {
        get {
            return this.getdcgeneratordataField;
        }
        set {
            this.getdcgeneratordataField = value;
        }
    }
    
    public string getdcownerdata {
        get {
            return this.getdcownerdataField;
        }
        set {
            this.getdcownerdataField = value;
        }
    }
    
    public string getdcbuddydata {
        get {
            return this.getdcbuddydataField;
        }
        set {
            this.getdcbuddydataField = value;
        }
    }
    
    public string getdcgasdefinitionsdata {
        get {
            return this.getdcgasdefinitionsdataField;
        }
        set {
            this.getdcgasdefinitionsdataField = value;
        }
    }
    
    public string getdcdivesitedata {
        get {
            return this.getdcdivesitedataField;
        }
        set {
            this.getdcdivesitedataField = value;
        }
    }
    
    public string getdcdivetripdata {
        get {
            return this.getdcdivetripdataField;
        }
        set {
            this.getdcdivetripdataField = value;
        }
    }
    
    public string getdcprofiledata {
        get {
            return this.getdcprofiledataField;
        }
        set {
            this.getdcprofiledataField = value;
        }
    }
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.streit.cc/uddf/3.2/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class dcalarmtimeType {
    
    private string acknowledgeField;
    
    private float periodField;
    
    private bool periodFieldSpecified;
    
    private ushort alarmTypeField;
    
    public string acknowledge {
        get {
            return this.acknowledgeField;
        }
        set {
            this.acknowledgeField = value;
        }
    }
    
    public float period {
        get {
            return this.periodField;
        }
        set {
            this.periodField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool periodSpecified {
        get {
            return this.periodFieldSpecified;
        }
        set {
            this.periodFieldSpecified = value;
        }
    }
    
    public ushort alarmType {
        get {
            return this.alarmTypeField;
        }
        set {
            this.alarmTypeField = value;
        }
    }
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.streit.cc/uddf/3.2/")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class dcalarmType {
    
    private string acknowledgeField;
    
    private float periodField;
    
    private bool periodFieldSpecified;
    
    private ushort alarmTypeField;
    
    public string acknowledge {
        get {
            return this.acknowledgeField;
        }
        set {
            this.acknowledgeField = value;
        }
    }
    
    public float period {
        get {
            return this.periodField;
        }
        set {
            this.periodField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool periodSpecified {
        get {
            return this.periodFieldSpecified;
        }
        set {
            this.periodFieldSpecified = value;
        }
    }
    
    public ushort alarmType {
        get {
            return this.alarmTypeField;
        }
        set {
            this.alarmTypeField = value;
        }
    }
}
