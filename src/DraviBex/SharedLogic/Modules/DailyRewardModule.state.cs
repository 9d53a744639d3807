using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
}
