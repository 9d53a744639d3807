/*
 * Unity component that holds shop test definitions and passes Unity's after-deserialization
 * callback on to them.
 */
using DraviBex.SharedLogic;
using UnityEngine;

public class PremiumShopDefinitionsContainer : MonoBehaviour, ISerializationCallbackReceiver
{
    [SerializeField]
    public PremiumShopTestDefinitions SharedLogicDefs;
    
    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // Throws if the serialized field is null.
        SharedLogicDefs.OnAfterDeserialize();
    }
}
