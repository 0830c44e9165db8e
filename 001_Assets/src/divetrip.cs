using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

[GeneratedCode("xsd", "4.6.1055.0")]
[Serializable]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
[XmlRoot(Namespace = "http://www.streit.cc/uddf/3.2/", IsNullable = false)]
public class divetrip
{

    private tripType[] tripField;

    [XmlElement("trip")]
    public tripType[] trip
    {
        get
        {
            return this.tripField;
        }
        set
        {
            this.tripField = value;
        }
    }
}
