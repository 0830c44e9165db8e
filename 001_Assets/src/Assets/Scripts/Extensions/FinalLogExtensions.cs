using System.Linq;

namespace Assets.Scripts.Extensions
{
    public static class FinalLogExtensions
    {
        /// <summary>
        /// Hardware type codes ("HH-SS") of each product, as the connected computers report them.
        /// </summary>
        private static readonly (int Product, string Codes)[] ProductHardwareTypes =
        {
            (FinalLog.PURSUIT_PRODUCT, "00-00"),
            (FinalLog.PREDATOR_PRODUCT, "01-01 02-02 xx-xx"),
            (FinalLog.PETREL_PRODUCT, "04-04 09-09 0B-0B 05-05 08-08 08-A5 08-A0 78-28 78-A2 7B-2C"),
            (FinalLog.NERD_PRODUCT, "06-06 0A-0A"),
            (FinalLog.PERDIX_PRODUCT, "07-07 0C-0C 0C-0D"),
            (FinalLog.PERDIX_AI_PRODUCT, "BB-0C BB-0D 0D-0D 0C-21 0C-22 72-2C 7C-21 7C-2D 7C-22"),
            (FinalLog.NERD_2_PRODUCT, "0E-0D 0E-0E 0E-21 0E-A0 0E-22 0E-A2 7E-2E 7E-21 7E-2A 7E-2D 7E-22 7E-A2"),
            (FinalLog.TERIC_PRODUCT, "0F-0F 10-10 0F-10 1F-0F 1F-0A 1F-10 1F-1A"),
            (FinalLog.PEREGRINE_PRODUCT, "15-12")
        };

        /// <summary>
        /// The FinalLog product of a hardware type, or UNKNOWN_PRODUCT for an empty or unknown one.
        /// </summary>
        public static int GetProductFromHardwareType(this string hardwareType)
        {
            return ProductHardwareTypes.Where(entry => !string.IsNullOrEmpty(hardwareType) && entry.Codes.Split(' ').Contains(hardwareType))
                .Select(entry => entry.Product).DefaultIfEmpty(FinalLog.UNKNOWN_PRODUCT).First();
        }

        public static string FriendlyProductName(this FinalLog finalLog)
        {
            return finalLog.ProductName;
        }
    }
}
