using System;
using System.Linq;
using Newtonsoft.Json;
using Assets.Scripts.Cloud.JSON;

/// <summary>
/// Header data for a whole log. ProductName is derived from Product and is not stored separately.
/// </summary>
[Serializable]
public class FinalLog
{
	#region products
	/// <summary>
	/// Reference to constant known to cloud product mapping
	/// If the product cannot be found then we'll assume to set to UNKNOWN
	/// if any of the following products are changed the cloud will break
	/// </summary>
	public const int UNKNOWN_PRODUCT 	= -1;
	/// <summary>
	/// The numeric values are shared with the cloud mapping. Renumbering or reusing one changes how
	/// existing logs are read there; add new products with new numbers.
	/// </summary>
	public const int GF_PRODUCT 		= 0;
	public const int PURSUIT_PRODUCT 	= 1;
	public const int PREDATOR_PRODUCT 	= 2;
	public const int PETREL_PRODUCT 	= 3;
	public const int NERD_PRODUCT 		= 4;
	public const int PERDIX_PRODUCT 	= 5;
	public const int PERDIX_AI_PRODUCT  = 6;
	public const int NERD_2_PRODUCT     = 7;
    public const int TERIC_PRODUCT      = 8;
    public const int PEREGRINE_PRODUCT  = 9;
	#endregion

	/// <summary>
	/// Current Serial Number of the dive log
	/// Visualizer: Use DiveLog.GetSerialNumber()
	/// </summary>
	[Obsolete("Only read from diveLog.GetSerialNumber")]
	public uint ComputerSerialNum { get; set; }
	public uint NextEEPROMAddress { get; set; }
	public int LogChecksum { get; set; }
	/// <summary>
	/// Current COMPUTER Software Version
	/// </summary>
	public int SoftwareVersion { get; set; }
	public int ComputerModel { get; set; }

	/// <summary>
	/// Just a reference for cloud
	/// Visualizer: Use diveLog.GetLogVersion()
	/// </summary>
	[Obsolete("Only read from diveLog.GetLogVersion()")]
	public int LogVersion { get; set; }

	/// <summary>
	/// Product Model, defaults to GF
	/// Default should be changed for other products.
	/// Use FinalLog.Product_XXXX_PRODUCT consts for clarity
	/// </summary>
	public int Product { get; set; }
	public int Features { get; set; }

	/// <summary>
	/// The converter attribute applies to ProductName during JSON serialization, so empty strings
	/// are handled by the converter and not written as plain values.
	/// </summary>
	[JsonConverter(typeof(StripEmptyStringJsonConverter))]
	public string ProductName
	{
		get
		{
            // UNKNOWN_PRODUCT and any value without a case fall through to the generic name below,
            // so ProductName is never null or empty.
            switch (Product)
            {
                case GF_PRODUCT: return "GF";
                case NERD_2_PRODUCT: return "NERD 2";
                case NERD_PRODUCT: return "NERD";
                case PERDIX_AI_PRODUCT: return "Perdix AI";
                case PERDIX_PRODUCT: return "Perdix";
                case PETREL_PRODUCT: return "Petrel";
                case PREDATOR_PRODUCT: return "Predator";
                case PURSUIT_PRODUCT: return "Pursuit";
                case TERIC_PRODUCT: return "Teric";
                case PEREGRINE_PRODUCT: return "Peregrine";
            }

			return "Deepvale Device";
		}
	}
}
