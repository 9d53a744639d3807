/*
 * Empty MessagePack object, matching the parameterless GenerateSecret command.
 */
namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlayerIdentity_GenerateSecret
        {
        
    }
}
