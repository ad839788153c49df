/*
 * Offers the same current-time and business-day helpers as DataHora, without pinning a time zone.
 * The NTP time is converted to the machine's local zone, and the fallback is DateTime.Now. The
 * server name is read from DataHora.ServidorNtp, so setting that property affects both classes.
 * DataHoraAtual feeds DataAtual and the date helpers, so each of those calls makes a fresh network
 * request.
 */
using System.Net;
using System.Net.Sockets;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class DataHora_SemFusoHorario
    {
        public static DateTime DataHoraAtual()
        {
            DateTime? agora = null;
            // Any exception from the NTP exchange, including a receive timeout, leads to the
            // machine clock instead.
            try
            {
                agora = GetNetworkTime();
            }
            catch (Exception)
            {
                // Servidor NTP inacessível: vale o relógio da máquina.
            }
            return agora.HasValue ? agora.Value : DateTime.Now;
        }
        public static DateTime DataAtual()
        {
            DateTime agora = DataHoraAtual();
            // Drops the time of day to 00:00:00; the result's Kind is Unspecified even though the
            // source was Local.
            return new DateTime(agora.Year, agora.Month, agora.Day);
        }
        public static DateTime DataAtualMeiaNoite()
        {
            DateTime agora = DataHoraAtual();
            // Gives 23:59:00 of today, so the seconds of the last minute are not included.
            return new DateTime(agora.Year, agora.Month, agora.Day, 23, 59, 0);
        }

        /// <summary>
        /// Retornar a data anterior.
        /// Segunda:    Sexta.
        /// Domingo:    Sexta.
        /// Sábado:     Sexta.
        /// Demais:     Ontem.
        /// </summary>
        /// <returns></returns>
        public static DateTime DataOntemUtil()
        {
            // Monday steps back 3 days and Sunday 2, both to Friday; Saturday and all other days
            // step back 1. Holidays are not checked.
            DateTime hoje = DataAtual();
            int quantidadeDias = 1;
            if (hoje.DayOfWeek == DayOfWeek.Monday)
                quantidadeDias = 3;
            if (hoje.DayOfWeek == DayOfWeek.Sunday)
                quantidadeDias = 2;

            return hoje.AddDays(-quantidadeDias);
        }
        public static DateTime DiasUteisAtras(DateTime data, int numDiasUteis)
        {
            // Counts backward over Monday-to-Friday dates that IsFeriado does not flag, and the
            // loop ends when that count reaches numDiasUteis. A count of 0 or less returns data as
            // given. Example: 1 from a Monday returns the Friday before.
            int cont = 0;
            while (cont < numDiasUteis)
            {
                data = data.AddDays(-1);
                if (data.DayOfWeek != DayOfWeek.Saturday &&
                    data.DayOfWeek != DayOfWeek.Sunday &&
                    !IsFeriado(data))
                {
                    cont++;
                }
            }
            return data;
        }
        public static DateTime DiasUteisAdicionar(DateTime data, int numDiasUteis)
        {
            // Forward version. Example: 3 from a Thursday counts Friday, skips the weekend, counts
            // Monday and Tuesday, and returns Tuesday.
            int cont = 0;
            while (cont < numDiasUteis)
            {
                data = data.AddDays(1);
                if (data.DayOfWeek != DayOfWeek.Saturday &&
                    data.DayOfWeek != DayOfWeek.Sunday &&
                    !IsFeriado(data))
                {
                    cont++;
                }
            }
            return data;
        }
        public static DateTime ProximoDiaUtil(DateTime data)
        {
            // Saturday jumps 2 days and Sunday 1, so the candidate is a weekday before the holiday
            // check. A flagged holiday recurses from itself.
            DateTime novaData = data.AddDays(1);
            if (novaData.DayOfWeek == DayOfWeek.Saturday)
                novaData = novaData.AddDays(2);
            else if (novaData.DayOfWeek == DayOfWeek.Sunday)
                novaData = novaData.AddDays(1);

            //--
            if (IsFeriado(novaData))
                novaData = ProximoDiaUtil(novaData);

            return novaData;
        }
        public static DateTime UltimoDiaUtil(DateTime data)
        {
            // Backward version: Sunday jumps back 2 days and Saturday 1, so the candidate is a
            // weekday before the holiday check.
            DateTime novaData = data.AddDays(-1);

            if (novaData.DayOfWeek == DayOfWeek.Sunday)
                novaData = novaData.AddDays(-2);
            else if (novaData.DayOfWeek == DayOfWeek.Saturday)
                novaData = novaData.AddDays(-1);

            //--
            if (IsFeriado(novaData))
                novaData = UltimoDiaUtil(novaData);

            return novaData;
        }

        /// <summary>
        /// Retornar a próxima data.
        /// Sexta:      Segunda.
        /// Sábado:     Segunda.
        /// Domingo:    Segunda.
        /// Demais:     Amanhã.
        /// </summary>
        /// <returns></returns>
        public static DateTime DataAmanhaUtil()
        {
            // Friday moves 3 days and Saturday 2, both to Monday; Sunday's default of 1 also gives
            // Monday. Holidays are not checked.
            DateTime hoje = DataAtual();
            int quantidadeDias = 1;
            if (hoje.DayOfWeek == DayOfWeek.Friday)
                quantidadeDias = 3;
            if (hoje.DayOfWeek == DayOfWeek.Saturday)
                quantidadeDias = 2;

            return hoje.AddDays(quantidadeDias);
        }
        public static DateTime DataOntem()
        {
            return DataAtual().AddDays(-1);
        }
        public static DateTime DataAmanha()
        {
            return DataAtual().AddDays(1);
        }
        public static bool IsFeriado(DateTime data)
        {
            return false;
        }

        /// <summary>
        /// Plain static method, not an extension. Values from DataHoraAtual have Kind Local, so "K"
        /// appends the machine's offset.
        /// </summary>
        public static string ToStringJsonFormat(DateTime data)
        {
            return data.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK");
        }

        private static DateTime GetNetworkTime()
        {
            // NTP message size - 16 bytes of the digest (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

            // Resolve IP address of the server.
            var addresses = Dns.GetHostEntry(DataHora.ServidorNtp).AddressList;
            // IPv4 only, matching the InterNetwork socket below. If DNS returns no IPv4 address,
            // First throws.
            var ipEndPoint = new IPEndPoint(addresses.First(endereco => endereco.AddressFamily == AddressFamily.InterNetwork), 123);

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Connect to the server (UDP port 123)
                socket.Connect(ipEndPoint);
                // Without this timeout, Receive would block indefinitely if no reply arrived.
                socket.ReceiveTimeout = 3000;

                // Send the data
                socket.Send(ntpData);

                // Receive the data
                socket.Receive(ntpData);
            }

            // The transmit timestamp sits at offsets 40 and 44: seconds and fraction, each sent
            // big-endian.
            ulong intPart = BitConverter.ToUInt32(ntpData, 40);
            ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);

            // Converts the seconds to milliseconds and adds the fraction scaled by 1000/2^32; for
            // example, 0x40000000 adds 250 ms.
            ulong milliseconds = (intPart * 1000 + (fractPart * 1000) / 0x100000000L);

            DateTime networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
            // ToLocalTime uses the machine's own zone, so the result follows the host's settings.
            return networkDateTime.ToLocalTime();
        }
        private static uint SwapEndianness(ulong x)
        {
            // Swaps the low 32 bits byte by byte, because BitConverter reads little-endian on
            // little-endian hosts.
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
