/*
 * One locker row: a Tag naming its group and the condition that opens it, either a player level or
 * a submarine upgrade level, chosen by LockerType.
 */
using System;

namespace DraviBex.SharedLogic.Modules {
    [Serializable]
    public class LockerDef {
        public int PlayerLevel;
        public string Message;
        public LockerType LockerType;
        public string Tag;

        public string SubmarineId;
        public int SubmarineLevel;

        //Used for premiums
        public string UnlockedWithSubmarinePurchase;
    }
}
