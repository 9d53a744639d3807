using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using MessagePack;
using S;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// The tutorial's place, and the tutorials completed by id.
    /// </summary>
    [MessagePackObject]
    public class TutorialModuleState
    {
        [Key(0)]
        public int StepId;

        [Key(1)]
        public int ChapterId;

        [Key(2)]
        public bool FirstBattleFinished;

        [Key(3)]
        public bool IsFirstAfterBattleTutorial;

        /// <summary>
        /// May be null in an old profile; CompleteTutorialsMigration replaces that with an empty
        /// list.
        /// </summary>
        [Key(4)]
        public List<ConcreteTutorialState> CompletedTutorials = new List<ConcreteTutorialState>();
    }

    public class TutorialModule : SharedLogicModule<TutorialModuleState>
    {
        /// <summary>The record that a finished first battle stands for.</summary>
        public const string FirstBattleTutorialId = "FirstBattle";

        /// <summary>
        /// Ids compare exactly, case included.
        /// </summary>
        public bool IsTutorialCompleted(string tutorialType)
        {
            return State.CompletedTutorials.Exists(a => a.Id == tutorialType);
        }

        [SharedCommand("Шаг туториала")]
        internal void SetStep(int stepId)
        {
            State.StepId = stepId;
        }

        [SharedCommand("Глава туториала")]
        internal void SetChapter(int chapterId)
        {
            State.ChapterId = chapterId;
        }

        [SharedCommand("Первый бой пройден")]
        internal void SetFirstBattleFinished()
        {
            // Sets only the flag; the FirstBattle record comes from CompleteTutorialsMigration.
            State.FirstBattleFinished = true;
        }

        [SharedCommand]
        internal void SetIsFirstAfterBattleTutorial(bool value)
        {
            State.IsFirstAfterBattleTutorial = value;
        }

        [SharedCommand("Отметить туториал пройденным")]
        internal void CompleteTutorialByIdSL(string tutorialType)
        {
            // Never adds an id twice, so completing again does nothing.
            if (!IsTutorialCompleted(tutorialType))
            {
                State.CompletedTutorials.Add(new ConcreteTutorialState { Id = tutorialType });
            }
        }

        [SharedCommand("Сбросить туториал")]
        internal void ResetTutorialByIdSL(string tutorialType)
        {
            // Removes every record with this id; an id never completed changes nothing.
            State.CompletedTutorials.RemoveAll(a => a.Id == tutorialType);
        }

        /// <summary>
        /// A profile saved before tutorials were recorded by id gets the list, and the record of the
        /// first battle when it had finished it.
        /// </summary>
        internal void CompleteTutorialsMigration()
        {
            // Must come first: IsTutorialCompleted would throw on a null list.
            if (State.CompletedTutorials == null)
            {
                State.CompletedTutorials = new List<ConcreteTutorialState>();
            }

            // Running the migration again adds nothing more.
            if (State.FirstBattleFinished)
            {
                CompleteTutorialByIdSL(FirstBattleTutorialId);
            }
        }
    }
}
