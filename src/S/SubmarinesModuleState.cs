/*
 * Stores a player's submarine slots, the active slot index and an ads fatigue timestamp as a
 * MessagePack object. Its integer keys set each member's array position, so renumbering them
 * breaks reading earlier data.
 */
using DraviBex.SharedLogicBase;
using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class SubmarinesModuleState
    {
        /// <summary>
        /// Starts as an empty list, so a new state has zero slots rather than null.
        /// </summary>
        [MessagePack.Key(0), Description("Слоты подлодок. Кол-во их ограничено. В слоте может быть или подлодка, или он может быть пустым, тогда в нём null")]
        public List<SubmarineItem> Slots = new List<SubmarineItem>();

        [MessagePack.Key(1), Description("Индекс слота с выбранной подлодкой. Выбранная подлодка будет у игрока при входе в бой.")]
        public int ActiveSubmarineIndex;

        [MessagePack.Key(2), Description("Время последнего снятия усталости лодки за просмотр рекламы")]
        public long AdsFatigueTimestamp { get; set; }
    }
}
