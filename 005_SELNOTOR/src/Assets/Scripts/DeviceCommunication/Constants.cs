/*
 * Groups UUID strings as compile-time constants: one legacy service with one characteristic, plus
 * an up and a down service whose characteristics and descriptor differ from their service only in
 * the first block.
 */
namespace Assets.Scripts.DeviceCommunication
{
	public class Constants
	{
		public class BtleUuids
		{
			public const string SERVICE_LEGACY = "fe25c237-0ece-443c-b0aa-e02033e7029d";
			public const string CHARACTERISTIC_LEGACY = "27b7570b-359e-45a3-91bb-cf7e70049bd2";

			public const string SERVICE_PCHMP_UP = "9313B260-84D8-45D1-8CCB-BBB3B185AA28";
			public const string CHARACTERISTIC_PCHMP_UP = "9313B261-84D8-45D1-8CCB-BBB3B185AA28";
			public const string DESCRIPTOR_PCHMP_UP = "9313B262-84D8-45D1-8CCB-BBB3B185AA28";

			public const string SERVICE_PCHMP_DOWN = "32CFA260-C9B4-49E0-AFB9-2EF28947323B";
			public const string CHARACTERISTIC_PCHMP_DOWN = "32CFA261-C9B4-49E0-AFB9-2EF28947323B";
		}
	}
}
