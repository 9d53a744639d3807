using MessagePack;
using S;

namespace S
{
}
