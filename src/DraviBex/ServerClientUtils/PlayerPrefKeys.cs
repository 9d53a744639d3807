/*
 * Holds the storage key name for the player id.
 */
namespace DraviBex.ServerClientUtils
{
	public class PlayerPrefKeys
	{
		public const string PlayerIdKey = "PlayerId";
	}
}
