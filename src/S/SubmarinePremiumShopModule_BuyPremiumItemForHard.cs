/*
 * MessagePack arguments for BuyPremiumItemForHard, with premiumItemId at key 1.
 */
using MessagePack;

namespace S {
	
	[MessagePackObject(false)]
	public class SubmarinePremiumShopModule_BuyPremiumItemForHard
	{
		public SubmarinePremiumShopModule_BuyPremiumItemForHard() {}
		[Key(1)]
		public string premiumItemId { get; set; }
	}
}
