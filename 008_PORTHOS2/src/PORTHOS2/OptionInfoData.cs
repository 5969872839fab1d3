/*
 * Holds four counters for one rule as filled by FOP_OptionInfoDecoder. The copy constructor
 * duplicates all four, and the default constructor sets them to zero.
 */
namespace PORTHOS2
{
	public class OptionInfoData
	{
		public uint count { get; set; }
		public uint countTime { get; set; }
		public uint countStopTime { get; set; }
		public uint crowdDegree { get; set; }
		public OptionInfoData( OptionInfoData optInfo )
		{
			this.count = optInfo.count;
			this.countTime = optInfo.countTime;
			this.countStopTime = optInfo.countStopTime;
			this.crowdDegree = optInfo.crowdDegree;
		}
		public OptionInfoData()
		{
			this.count = 0;
			this.countTime = 0;
			this.countStopTime = 0;
			this.crowdDegree = 0;
		}
	}
}
