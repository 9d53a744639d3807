/*
 * Empty MessagePack object with only a constructor, matching the argument-free
 * MigrationModule.OnUserLogin.
 */
using DraviBex.ConcreteSharedLogic;
using DraviBex.ConcreteSharedLogic.Modules;
using UnityDI;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class MigrationModule_OnUserLogin
    {
        public MigrationModule_OnUserLogin() { }
    }
}
