using MessagePack;

namespace S
{
    /// <summary>
    /// One blueprint in storage. Keys below 3 are taken by Item.
    /// </summary>
    [MessagePackObject(false)]
    public class SubmarineBlueprintItem : Item
    {
        [Key(3)]
        public SubmarineBlueprintType Type;

        [Key(4)]
        public int Tier;
    }
}
