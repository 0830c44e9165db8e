using System.Xml.Serialization;

// The UDDF 3.2 types that uddf, divetrip and the UDDF extensions use, beside the generated ones in
// uddf.cs, divetrip.cs and Accounts.cs (global namespace, XML namespace of UDDF 3.2). Only the
// members the callers read or write are here; elements XmlSerializer does not know are skipped on
// reading. Depths are metres, times seconds, temperatures kelvin and pressures pascal.

/// <summary>
/// The program that wrote the file.
/// </summary>
[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class generator
{
    public string name { get; set; }

    public generatorType type { get; set; }

    [XmlIgnore]
    public bool typeSpecified { get; set; }

    public manufacturerType manufacturer { get; set; }

    public string version { get; set; }

    public System.DateTime datetime { get; set; }

    [XmlIgnore]
    public bool datetimeSpecified { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum generatorType
{
    converter,
    divecomputer,
    logbook,
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class manufacturerType
{
    [XmlAttribute]
    public string id { get; set; }

    public string name { get; set; }

    public addressType address { get; set; }

    public contactType contact { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class addressType
{
    public string street { get; set; }

    public string city { get; set; }

    public string postcode { get; set; }

    public string country { get; set; }

    public string province { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class contactType
{
    [XmlElement("language")]
    public string[] language { get; set; }

    [XmlElement("phone")]
    public string[] phone { get; set; }

    [XmlElement("fax")]
    public string[] fax { get; set; }

    [XmlElement("email")]
    public string[] email { get; set; }

    [XmlElement("homepage")]
    public string[] homepage { get; set; }
}

/// <summary>
/// The diver who owns the log, with the equipment (dive computers) the dives were recorded on.
/// </summary>
[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class diver
{
    public personType owner { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class personType
{
    public equipmentType equipment { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class equipmentType
{
    [XmlElement("divecomputer")]
    public equipmentPieceType[] divecomputer { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class equipmentPieceType
{
    [XmlAttribute]
    public string id { get; set; }

    public string name { get; set; }

    public manufacturerType manufacturer { get; set; }

    public string model { get; set; }

    public string serialnumber { get; set; }
}

/// <summary>
/// Dives done one after another without a long surface interval.
/// </summary>
[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class repetitiongroupType
{
    [XmlAttribute]
    public string id { get; set; }

    [XmlElement("dive")]
    public diveType[] dive { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class diveType
{
    [XmlAttribute]
    public string id { get; set; }

    public informationbeforediveType informationbeforedive { get; set; }

    public applicationdataType applicationdata { get; set; }

    [XmlElement("tankdata")]
    public tankdataType[] tankdata { get; set; }

    [XmlArrayItem("waypoint", IsNullable = false)]
    public waypointType[] samples { get; set; }

    public informationafterdiveType informationafterdive { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class applicationdataType
{
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class informationbeforediveType
{
    public string divenumber { get; set; }

    public System.DateTime datetime { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class informationafterdiveType
{
    public float greatestdepth { get; set; }

    public float averagedepth { get; set; }

    [XmlIgnore]
    public bool averagedepthSpecified { get; set; }

    public float diveduration { get; set; }

    [XmlArrayItem("para", IsNullable = false)]
    public string[] notes { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class tankdataType
{
    public float tankpressurebegin { get; set; }

    [XmlIgnore]
    public bool tankpressurebeginSpecified { get; set; }
}

/// <summary>
/// One sample of the dive profile.
/// </summary>
[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class waypointType
{
    public float depth { get; set; }

    [XmlIgnore]
    public bool depthSpecified { get; set; }

    public float divetime { get; set; }

    [XmlIgnore]
    public bool divetimeSpecified { get; set; }

    [XmlElement("tankpressure")]
    public tankpressureType[] tankpressure { get; set; }

    public float temperature { get; set; }

    [XmlIgnore]
    public bool temperatureSpecified { get; set; }
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class tankpressureType
{
    [XmlText]
    public float Value { get; set; }
}

// The sections of a UDDF file that the app neither writes nor reads.

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class mediadata
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class maker
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class business
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class divesite
{
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class tripType
{
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class mixType
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class uddfDecomodel
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class tablegeneration
{
}

[XmlType(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public class divecomputercontrol
{
}

[XmlType(Namespace = "http://www.streit.cc/uddf/3.2/")]
public class linkType
{
}

// The callers import the classes above under these names; they stay in the global namespace with
// the generated ones, so every caller sees one set.
namespace UDDF
{
}

namespace TELRELORXmlDeserializer.UDDF
{
}

namespace DiveCAN
{
}
