/*
 * Payloads for three daily reward commands. Only ClaimRewards carries an argument, a flag asking
 * for the bonus.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class DailyRewardModule_ResetRewards
    {
    }
    
    [MessagePackObject(false)]
    public class DailyRewardModule_ClaimRewards
    {
        [Key(1)]
        public Boolean withBonus { get; set; }
    }
    
    [MessagePackObject(false)]
    public class DailyRewardModule_Refresh
    {
    }
}
