/*
 * Declares a delegate that takes a byte array, a length and a string, and returns bytes.
 */
using System.Net.Sockets;

namespace Mivolix.TCP
{
    public delegate byte[] MyDataDelegate(byte[] data, int dataLength, string from);
}
