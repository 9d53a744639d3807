/*
 * Four MessagePack-keyed counters that all start at zero in a new instance.
 */
using MessagePack;

namespace S
{
	[MessagePackObject(false)]
	public class QuestStats {
		
		[Key(0)]
		public int BuyItem;
		
		[Key(1)]
		public int BuyNewShip;
		
		[Key(2)]
		public int BuyEmblem;

		[Key(3)]
		public int UpgradeShip;

		public QuestStats() {
		}
	}

}
