// Stand-in for Photon's StreamBuffer, which is not served: hands on to MemoryStream for Write and Read.
using System.IO;

namespace ExitGames.Client.Photon
{
    public class StreamBuffer : MemoryStream
    {
    }
}
