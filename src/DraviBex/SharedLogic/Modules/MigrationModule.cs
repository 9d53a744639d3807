/*
 * On user login, runs the catch-up methods of SubmarineQuests, SubmarinesModule and TutorialModule
 * in that fixed order. Each module is fetched from SharedLogic at call time, and this module keeps
 * no state of its own.
 */
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class MigrationModule : SharedLogicModule<EmptyState>
    {
        [SharedCommand]
        internal void OnUserLogin() {
            var sharedLogic = SharedLogic;
            sharedLogic.GetModule<SubmarineQuests>().IncrementQuestsIfMissing();
            sharedLogic.GetModule<SubmarinesModule>().GiveSlotsIfMissing();
            sharedLogic.GetModule<TutorialModule>().CompleteTutorialsMigration();
        }
    }
}
