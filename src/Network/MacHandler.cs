/*
 * Declares MacHandler, an empty class in the Network namespace.
 */
namespace ZK2000_Armflash.Network
{
    class MacHandler
    {
    }
}
