[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum informationbeforediveTypeApparatus {
    [System.Xml.Serialization.XmlEnumAttribute("open-scuba")]
    openscuba,
    
    rebreather,
    
    [System.Xml.Serialization.XmlEnumAttribute("surface-supplied")]
    surfacesupplied,
    
    chamber,
    
    experimental,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum informationbeforediveTypePlatform {
    [System.Xml.Serialization.XmlEnumAttribute("beach-shore")]
    beachshore,
    
    pier,
    
    [System.Xml.Serialization.XmlEnumAttribute("small-boat")]
    smallboat,
    
    [System.Xml.Serialization.XmlEnumAttribute("charter-boat")]
    charterboat,
    
    [System.Xml.Serialization.XmlEnumAttribute("live-aboard")]
    liveaboard,
    
    barge,
    
    landside,
    
    [System.Xml.Serialization.XmlEnumAttribute("hyperbaric-facility")]
    hyperbaricfacility,
    
    other,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum informationbeforediveTypePurpose {
    
    sightseeing,
    
    learning,
    
    teaching,
    
    research,
    
    [System.Xml.Serialization.XmlEnumAttribute("photography-videography")]
    photographyvideography,
    
    spearfishing,
    
    proficiency,
    
    work,
    
    other,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum personalTypeSmoking {
    
    [System.Xml.Serialization.XmlEnumAttribute("0")]
    Item0,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-3")]
    Item03,
    
    [System.Xml.Serialization.XmlEnumAttribute("4-10")]
    Item410,
    
    [System.Xml.Serialization.XmlEnumAttribute("11-20")]
    Item1120,
    
    [System.Xml.Serialization.XmlEnumAttribute("21-40")]
    Item2140,
    
    [System.Xml.Serialization.XmlEnumAttribute("40+")]
    Item40,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum siteTypeEnvironment {
    
    [System.Xml.Serialization.XmlEnumAttribute("unknown ")]
    unknown,
    
    [System.Xml.Serialization.XmlEnumAttribute("ocean-sea")]
    oceansea,
    
    [System.Xml.Serialization.XmlEnumAttribute("lake-quarry")]
    lakequarry,
    
    [System.Xml.Serialization.XmlEnumAttribute("river-spring")]
    riverspring,
    
    [System.Xml.Serialization.XmlEnumAttribute("cave-cavern")]
    cavecavern,
    
    pool,
    
    [System.Xml.Serialization.XmlEnumAttribute("hyperbaric-chamber")]
    hyperbaricchamber,
    
    [System.Xml.Serialization.XmlEnumAttribute("under-ice")]
    underice,
    
    other,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum speciesTypeAbundanceOccurence {
    
    [System.Xml.Serialization.XmlEnumAttribute("not-ascertainable")]
    notascertainable,
    
    [System.Xml.Serialization.XmlEnumAttribute("single-individual")]
    singleindividual,
    
    [System.Xml.Serialization.XmlEnumAttribute("loose-association")]
    looseassociation,
    
    swarm,
    
    colony,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum speciesTypeDominance {
    
    undetermined,
    
    [System.Xml.Serialization.XmlEnumAttribute("less-than-1/20")]
    lessthan120,
    
    [System.Xml.Serialization.XmlEnumAttribute("1/20-up-to-1/4")]
    Item120upto14,
    
    [System.Xml.Serialization.XmlEnumAttribute("1/4-up-to-1/2")]
    Item14upto12,
    
    [System.Xml.Serialization.XmlEnumAttribute("1/2-up-to-3/4")]
    Item12upto34,
    
    [System.Xml.Serialization.XmlEnumAttribute("greater-than-3/4")]
    greaterthan34,
    
    [System.Xml.Serialization.XmlEnumAttribute("single-individual")]
    singleindividual,
}

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.streit.cc/uddf/3.2/")]
public enum suitTypeSuittype {
    
    [System.Xml.Serialization.XmlEnumAttribute("dive-skin")]
    diveskin,
    
    [System.Xml.Serialization.XmlEnumAttribute("wet-suit")]
    wetsuit,
    
    [System.Xml.Serialization.XmlEnumAttribute("dry-suit")]
    drysuit,
    
    [System.Xml.Serialization.XmlEnumAttribute("hot-water-suit")]
    hotwatersuit,
    
    other,
}
