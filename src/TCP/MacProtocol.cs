/*
 * Declares MacProtocol, whose only member is a private HostHandler field.
 */
using ZK2000_Armflash.Network;

namespace ZK2000_Armflash.TCP
{
    class MacProtocol
    {
        private HostHandler hostHandler;
    }
}
