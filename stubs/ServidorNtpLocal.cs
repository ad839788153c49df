// Stand-in NTP server, for tests and tries on a machine that can't reach a real one: it answers
// each NTP client request on UDP 127.0.0.1 port 123 with this machine's clock. Point
// DataHora.ServidorNtp at "127.0.0.1" to use it. Port 123 needs root (or CAP_NET_BIND_SERVICE).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace ValriRex.Utilitarios.Backend.Stubs
{
    public sealed class ServidorNtpLocal : IDisposable
    {
        private static readonly DateTime _inicioEraNtp = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly UdpClient _udpClient;

        public ServidorNtpLocal()
        {
            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123));
            Task.Run(ResponderAsync);
        }

        private async Task ResponderAsync()
        {
            try
            {
                while (true)
                {
                    UdpReceiveResult pedido = await _udpClient.ReceiveAsync();
                    if (pedido.Buffer.Length < 48)
                    {
                        continue;
                    }

                    // Server mode (4), version 3; the transmit timestamp goes in bytes 40 to 47:
                    // seconds since 1900 UTC, then the fraction of a second, both big-endian.
                    byte[] resposta = new byte[48];
                    resposta[0] = 0x1C;
                    resposta[1] = 1;
                    TimeSpan desdeEra = DateTime.UtcNow - _inicioEraNtp;
                    ulong segundos = (ulong)desdeEra.Ticks / TimeSpan.TicksPerSecond;
                    ulong fracao = ((ulong)desdeEra.Ticks % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond;
                    BinaryPrimitives.WriteUInt32BigEndian(resposta.AsSpan(40), (uint)segundos);
                    BinaryPrimitives.WriteUInt32BigEndian(resposta.AsSpan(44), (uint)fracao);

                    await _udpClient.SendAsync(resposta, pedido.RemoteEndPoint);
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
            {
                // Dispose closed the socket: the loop ends.
            }
        }

        public void Dispose()
        {
            _udpClient.Dispose();
        }
    }
}
