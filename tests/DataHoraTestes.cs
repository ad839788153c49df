/*
 * Tests the network-time helpers against ServidorNtpLocal, which replies with this machine's
 * clock. The class fixture starts that server once and points DataHora.ServidorNtp at loopback
 * before any test runs. The tests compare DataHora, converted to the E. South America Standard
 * Time zone, and DataHora_SemFusoHorario, in machine local time, against the local clock within a
 * minute. They also check the fallback when no server answers and business-day arithmetic across a
 * weekend.
 */
using ValriRex.Utilitarios.Backend.Funcoes;
using ValriRex.Utilitarios.Backend.Stubs;

namespace ValriRex.Utilitarios.Backend.Testes
{
    /// <summary>
    /// Starts the NTP stand-in once for this class and points DataHora at it.
    /// </summary>
    public sealed class ServidorNtpFixture : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the server is already bound
        /// when ServidorNtp is pointed at it.
        /// </summary>
        private readonly ServidorNtpLocal _servidor = new ServidorNtpLocal();

        public ServidorNtpFixture()
        {
            DataHora.ServidorNtp = "127.0.0.1";
        }

        public void Dispose()
        {
            _servidor.Dispose();
        }
    }

    public class DataHoraTestes : IClassFixture<ServidorNtpFixture>
    {
        /// <summary>
        /// Looked up once per class; if the ID is not known on the machine, the static initializer
        /// throws and every test here fails.
        /// </summary>
        private static readonly TimeZoneInfo _zonaBr = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time");

        /// <summary>
        /// Weekend-only rule, with no holidays: Monday goes back 3 days to Friday, Sunday goes back
        /// 2, and any other day, Saturday included, goes back 1.
        /// </summary>
        private static int DiasAteOntemUtil(DayOfWeek dia) => dia switch { DayOfWeek.Monday => 3, DayOfWeek.Sunday => 2, _ => 1 };
        /// <summary>
        /// Friday goes forward 3 days to Monday, Saturday forward 2, and any other day, Sunday
        /// included, forward 1.
        /// </summary>
        private static int DiasAteAmanhaUtil(DayOfWeek dia) => dia switch { DayOfWeek.Friday => 3, DayOfWeek.Saturday => 2, _ => 1 };

        [Fact]
        public void DataHora_HoraDeRedeNoFusoDoBrasil()
        {
            DateTime agoraBr = TimeZoneInfo.ConvertTime(DateTime.UtcNow, _zonaBr);
            DateTime hoje = agoraBr.Date;

            // A one-minute window on each side absorbs the UDP round trip and the time between the
            // two clock reads.
            Assert.InRange(DataHora.DataHoraAtual(), agoraBr.AddMinutes(-1), agoraBr.AddMinutes(1));
            Assert.Equal(hoje, DataHora.DataAtual());
            // The "midnight" value is expected to be 23:59 of the same day, with no seconds.
            Assert.Equal(hoje.AddHours(23).AddMinutes(59), DataHora.DataAtualMeiaNoite());
            Assert.Equal(hoje.AddDays(-1), DataHora.DataOntem());
            Assert.Equal(hoje.AddDays(1), DataHora.DataAmanha());
            Assert.Equal(hoje.AddDays(-DiasAteOntemUtil(hoje.DayOfWeek)), DataHora.DataOntemUtil());
            Assert.Equal(hoje.AddDays(DiasAteAmanhaUtil(hoje.DayOfWeek)), DataHora.DataAmanhaUtil());
        }

        [Fact]
        public void DataHoraSemFusoHorario_HoraDeRedeNoFusoDaMaquina()
        {
            DateTime agora = DateTime.Now;
            DateTime hoje = agora.Date;

            Assert.InRange(DataHora_SemFusoHorario.DataHoraAtual(), agora.AddMinutes(-1), agora.AddMinutes(1));
            Assert.Equal(hoje, DataHora_SemFusoHorario.DataAtual());
            Assert.Equal(hoje.AddHours(23).AddMinutes(59), DataHora_SemFusoHorario.DataAtualMeiaNoite());
            Assert.Equal(hoje.AddDays(-1), DataHora_SemFusoHorario.DataOntem());
            Assert.Equal(hoje.AddDays(1), DataHora_SemFusoHorario.DataAmanha());
            Assert.Equal(hoje.AddDays(-DiasAteOntemUtil(hoje.DayOfWeek)), DataHora_SemFusoHorario.DataOntemUtil());
            Assert.Equal(hoje.AddDays(DiasAteAmanhaUtil(hoje.DayOfWeek)), DataHora_SemFusoHorario.DataAmanhaUtil());
        }

        [Fact]
        public void DataHora_SemServidorNtpUsaORelogioDaMaquina()
        {
            // Nothing answers NTP on 127.0.0.2: both classes fall back to this machine's clock.
            DataHora.ServidorNtp = "127.0.0.2";
            // ServidorNtp is static and shared by every test in the class, so the finally block
            // puts the loopback address back even when an assertion fails.
            try
            {
                DateTime agoraBr = TimeZoneInfo.ConvertTime(DateTime.UtcNow, _zonaBr);
                Assert.InRange(DataHora.DataHoraAtual(), agoraBr.AddMinutes(-1), agoraBr.AddMinutes(1));
                Assert.InRange(DataHora_SemFusoHorario.DataHoraAtual(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
            finally
            {
                DataHora.ServidorNtp = "127.0.0.1";
            }
        }

        [Fact]
        public void DiasUteis_PulamFimDeSemanaEFormatoJson()
        {
            DateTime sexta = new DateTime(2024, 6, 7);
            DateTime segunda = new DateTime(2024, 6, 10);

            // The Monday minus one business day is the Friday, skipping the weekend in between.
            Assert.Equal(sexta, DataHora.DiasUteisAtras(segunda, 1));
            Assert.Equal(segunda, DataHora.DiasUteisAdicionar(sexta, 1));
            Assert.Equal(segunda, DataHora.ProximoDiaUtil(sexta));
            // The day after the Friday is a Saturday, whose next business day is the Monday.
            Assert.Equal(segunda, DataHora.ProximoDiaUtil(new DateTime(2024, 6, 8)));
            Assert.Equal(sexta, DataHora.UltimoDiaUtil(segunda));
            // The day before the Monday is a Sunday, whose last business day is the Friday.
            Assert.Equal(sexta, DataHora.UltimoDiaUtil(new DateTime(2024, 6, 9)));
            Assert.False(DataHora.IsFeriado(segunda));
            // Six milliseconds appear as a seven-digit fraction, .0060000, with Z marking the UTC
            // kind.
            Assert.Equal("2024-01-02T03:04:05.0060000Z", new DateTime(2024, 1, 2, 3, 4, 5, 6, DateTimeKind.Utc).ToStringJsonFormat());
        }
    }
}
