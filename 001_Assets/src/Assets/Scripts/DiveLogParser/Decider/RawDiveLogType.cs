/*
 * Holds a log kind as one of seven string constants, which the discriminator sets and the decider
 * and metadata factory switch on.
 */
namespace Assets.Scripts.DiveLogParser.Decider {
	public class RawDiveLogType {
		public const string PNF_V7 = "PNF_V7";
		public const string PNF_V8 = "PNF_V8";
		public const string PNF_V9 = "PNF_V9";
		public const string PNF_V10 = "PNF_V10";
		public const string PNF_V11 = "PNF_V11";
		public const string PNF_V12 = "PNF_V12";
		public const string SELECTIVE = "SELECTIVE";

		public string Type { get; set; }
	}
}
