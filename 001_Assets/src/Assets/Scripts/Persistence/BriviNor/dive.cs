using System.Collections.Generic;

namespace Assets.Scripts.Persistence.BriviNor
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class dive
    {
        private diveDiveLog diveLogField;

        private string diveInfoField;

        private sbyte versionField;

        private bool versionFieldSpecified;

        public diveDiveLog diveLog
        {
            get
            {
                return this.diveLogField;
            }
            set
            {
                this.diveLogField = value;
            }
        }

        public string diveInfo
        {
            get
            {
                return this.diveInfoField;
            }
            set
            {
                this.diveInfoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool versionSpecified
        {
            get
            {
                return this.versionFieldSpecified;
            }
            set
            {
                this.versionFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class diveDiveLog
    {
        private string numberField;
        private int gfMinField;
        private int gfMaxField;
        private int surfaceMinsField;
        private bool imperialUnitsField;
        private float startBatteryVoltageField;
        private int startCnsField;
        private string startDateField;
        private bool startO2SensorStatusField;
        private double startLowSetPointField;
        private double startHighSetPointField;
        private string computerFirmwareField;
        private float maxDepthField;
        private int maxTimeField;
        private List<bool> errorHistoryField;
        private float endBatteryVoltageField;
        private int endCnsField;
        private string endDateField;
        private bool endO2SensorStatusField;
        private double endLowSetPointField;
        private double endHighSetPointField;
        private string computerSerialField;
        private string computerSoftwareVersionField;
        private int computerModelField;
        private int logVersionField;
        private int decoModelField;
        private int vpmbConservatismField;
        private int startSurfacePressureField;
        private int endSurfacePressureField;
        private int sensorDisplayField;
        private int productField;
        private int featuresField;
        private diveDiveLogDiveLogRecord[] diveLogRecordsField;

        public string number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        public int gfMin
        {
            get
            {
                return this.gfMinField;
            }
            set
            {
                this.gfMinField = value;
            }
        }

        public int gfMax
        {
            get
            {
                return this.gfMaxField;
            }
            set
            {
                this.gfMaxField = value;
            }
        }

        public int surfaceMins
        {
            get
            {
                return this.surfaceMinsField;
            }
            set
            {
                this.surfaceMinsField = value;
            }
        }

        public bool imperialUnits
        {
            get
            {
                return this.imperialUnitsField;
            }
            set
            {
                this.imperialUnitsField = value;
            }
        }

        public float startBatteryVoltage
        {
            get
            {
                return this.startBatteryVoltageField;
            }
            set
            {
                this.startBatteryVoltageField = value;
            }
        }

        public int startCns
        {
            get
            {
                return this.startCnsField;
            }
            set
            {
                this.startCnsField = value;
            }
        }

        public string startDate
        {
            get
            {
                return this.startDateField;
            }
            set
            {
                this.startDateField = value;
            }
        }

        public bool startO2SensorStatus
        {
            get
            {
                return this.startO2SensorStatusField;
            }
            set
            {
                this.startO2SensorStatusField = value;
            }
        }

        public double startLowSetPoint
        {
            get
            {
                return this.startLowSetPointField;
            }
            set
            {
                this.startLowSetPointField = value;
            }
        }

        public double startHighSetPoint
        {
            get
            {
                return this.startHighSetPointField;
            }
            set
            {
                this.startHighSetPointField = value;
            }
        }

        public string computerFirmware
        {
            get
            {
                return this.computerFirmwareField;
            }
            set
            {
                this.computerFirmwareField = value;
            }
        }

        public float maxDepth
        {
            get
            {
                return this.maxDepthField;
            }
            set
            {
                this.maxDepthField = value;
            }
        }

        public int maxTime
        {
            get
            {
                return this.maxTimeField;
            }
            set
            {
                this.maxTimeField = value;
            }
        }

        public List<bool> errorHistory
        {
            get
            {
                return this.errorHistoryField;
            }
            set
            {
                this.errorHistoryField = value;
            }
        }

        public float endBatteryVoltage
        {
            get
            {
                return this.endBatteryVoltageField;
            }
            set
            {
                this.endBatteryVoltageField = value;
            }
        }

        public int endCns
        {
            get
            {
                return this.endCnsField;
            }
            set
            {
                this.endCnsField = value;
            }
        }

        public string endDate
        {
            get
            {
                return this.endDateField;
            }
            set
            {
                this.endDateField = value;
            }
        }

        public bool endO2SensorStatus
        {
            get
            {
                return this.endO2SensorStatusField;
            }
            set
            {
                this.endO2SensorStatusField = value;
            }
        }

        public double endLowSetPoint
        {
            get
            {
                return this.endLowSetPointField;
            }
            set
            {
                this.endLowSetPointField = value;
            }
        }

        public double endHighSetPoint
        {
            get
            {
                return this.endHighSetPointField;
            }
            set
            {
                this.endHighSetPointField = value;
            }
        }

        public string computerSerial
        {
            get
            {
                return this.computerSerialField;
            }
            set
            {
                this.computerSerialField = value;
            }
        }

        public string computerSoftwareVersion
        {
            get
            {
                return this.computerSoftwareVersionField;
            }
            set
            {
                this.computerSoftwareVersionField = value;
            }
        }

        public int computerModel
        {
            get
            {
                return this.computerModelField;
            }
            set
            {
                this.computerModelField = value;
            }
        }

        public int logVersion
        {
            get
            {
                return this.logVersionField;
            }
            set
            {
                this.logVersionField = value;
            }
        }

        public int decoModel
        {
            get
            {
                return this.decoModelField;
            }
            set
            {
                this.decoModelField = value;
            }
        }

        public int vpmbConservatism
        {
            get
            {
                return this.vpmbConservatismField;
            }
            set
            {
                this.vpmbConservatismField = value;
            }
        }

        public int startSurfacePressure
        {
            get
            {
                return this.startSurfacePressureField;
            }
            set
            {
                this.startSurfacePressureField = value;
            }
        }

        public int endSurfacePressure
        {
            get
            {
                return this.endSurfacePressureField;
            }
            set
            {
                this.endSurfacePressureField = value;
            }
        }

        public int sensorDisplay
        {
            get
            {
                return this.sensorDisplayField;
            }
            set
            {
                this.sensorDisplayField = value;
            }
        }

        public int product
        {
            get
            {
                return this.productField;
            }
            set
            {
                this.productField = value;
            }
        }

        public int features
        {
            get
            {
                return this.featuresField;
            }
            set
            {
                this.featuresField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("diveLogRecord", IsNullable = false)]
        public diveDiveLogDiveLogRecord[] diveLogRecords
        {
            get
            {
                return this.diveLogRecordsField;
            }
            set
            {
                this.diveLogRecordsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class diveDiveLogDiveLogRecord
    {
        private int currentTimeField;

        private float currentDepthField;

        private int firstStopDepthField;

        private int ttsMinsField;

        private float averagePPO2Field;

        private float fractionO2Field;

        private float fractionHeField;

        private int firstStopTimeField;

        private int currentNdlField;

        private string currentCircuitSettingField;

        private int waterTempField;

        private bool gasSwitchNeededField;

        private int externalPPO2Field;

        private int setPointTypeField;

        private int circuitSwitchTypeField;

        private float sensor1MillivoltsField;

        private float sensor2MillivoltsField;

        private float sensor3MillivoltsField;

        private float batteryVoltageField;

        private string tank0pressurePSIField;

        private string tank1pressurePSIField;

        private string gasTimeField;

        private string sacField;

        public int currentTime
        {
            get
            {
                return this.currentTimeField;
            }
            set
            {
                this.currentTimeField = value;
            }
        }

        public float currentDepth
        {
            get
            {
                return this.currentDepthField;
            }
            set
            {
                this.currentDepthField = value;
            }
        }

        public int firstStopDepth
        {
            get
            {
                return this.firstStopDepthField;
            }
            set
            {
                this.firstStopDepthField = value;
            }
        }

        public int ttsMins
        {
            get
            {
                return this.ttsMinsField;
            }
            set
            {
                this.ttsMinsField = value;
            }
        }

        public float averagePPO2
        {
            get
            {
                return this.averagePPO2Field;
            }
            set
            {
                this.averagePPO2Field = value;
            }
        }

        public float fractionO2
        {
            get
            {
                return this.fractionO2Field;
            }
            set
            {
                this.fractionO2Field = value;
            }
        }

        public float fractionHe
        {
            get
            {
                return this.fractionHeField;
            }
            set
            {
                this.fractionHeField = value;
            }
        }

        public int firstStopTime
        {
            get
            {
                return this.firstStopTimeField;
            }
            set
            {
                this.firstStopTimeField = value;
            }
        }

        public int currentNdl
        {
            get
            {
                return this.currentNdlField;
            }
            set
            {
                this.currentNdlField = value;
            }
        }

        public string currentCircuitSetting
        {
            get
            {
                return this.currentCircuitSettingField;
            }
            set
            {
                this.currentCircuitSettingField = value;
            }
        }

        public int waterTemp
        {
            get
            {
                return this.waterTempField;
            }
            set
            {
                this.waterTempField = value;
            }
        }

        public bool gasSwitchNeeded
        {
            get
            {
                return this.gasSwitchNeededField;
            }
            set
            {
                this.gasSwitchNeededField = value;
            }
        }

        public int externalPPO2
        {
            get
            {
                return this.externalPPO2Field;
            }
            set
            {
                this.externalPPO2Field = value;
            }
        }

        public int setPointType
        {
            get
            {
                return this.setPointTypeField;
            }
            set
            {
                this.setPointTypeField = value;
            }
        }

        public int circuitSwitchType
        {
            get
            {
                return this.circuitSwitchTypeField;
            }
            set
            {
                this.circuitSwitchTypeField = value;
            }
        }

        public float sensor1Millivolts
        {
            get
            {
                return this.sensor1MillivoltsField;
            }
            set
            {
                this.sensor1MillivoltsField = value;
            }
        }

        public float sensor2Millivolts
        {
            get
            {
                return this.sensor2MillivoltsField;
            }
            set
            {
                this.sensor2MillivoltsField = value;
            }
        }

        public float sensor3Millivolts
        {
            get
            {
                return this.sensor3MillivoltsField;
            }
            set
            {
                this.sensor3MillivoltsField = value;
            }
        }

        public float batteryVoltage
        {
            get
            {
                return this.batteryVoltageField;
            }
            set
            {
                this.batteryVoltageField = value;
            }
        }

        public string tank0pressurePSI
        {
            get
            {
                return this.tank0pressurePSIField;
            }
            set
            {
                this.tank0pressurePSIField = value;
            }
        }

        public string tank1pressurePSI
        {
            get
            {
                return this.tank1pressurePSIField;
            }
            set
            {
                this.tank1pressurePSIField = value;
            }
        }

        public string gasTime
        {
            get
            {
                return this.gasTimeField;
            }
            set
            {
                this.gasTimeField = value;
            }
        }

        public string sac
        {
            get
            {
                return this.sacField;
            }
            set
            {
                this.sacField = value;
            }
        }
    }
}
