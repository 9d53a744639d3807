/*
 * A MessagePack base for stored items. The union attributes let a serialized Item be read back as
 * its concrete subtype, and the keyed fields give each item a serial number, class and def id.
 */
using MessagePack;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;

namespace S
{
    /// <summary>
    /// Union tags 0, 1 and 2 are written with each item. Changing them breaks reading of items
    /// saved earlier.
    /// </summary>
    [Union(0, typeof(SubmarineItem))]
    [Union(1, typeof(SubmarineBlueprintItem))]
    [Union(2, typeof(ConsumableModuleItem))]
    [MessagePackObject(false)]
    public abstract class Item
    {
        [Description("Для отличия двух предмета одинакового класса и типа. Каждый предмет имет уникальный номер.")]
        [Key(0)]
        public int SerialId;
        [Description("Разные классы - разные правила \"установки\" и \"снятия\". Условно - это страница из дефов")]
        [Key(1)]
        public ItemClass ItemClass;
        [Description("Ссылка на поле Id в дефах")]
        [Key(2)]
        public string ItemId;
    }
}
