/*
 * Checks how KRlTrinv handles a session that AppService has dropped for inactivity, using a host
 * with a one-second idle limit and a sleep past it before each call. EjecutarSQL is expected to
 * reconnect, replay the earlier login (the host's counter rises by one) and return the result.
 * Generic is expected to raise the inactivity message without a new login, and ProgramLogin is
 * expected to return 0 with an error text. A replayed login that the server refuses is expected to
 * surface as its own error text.
 */
namespace KRlTrinvBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Xunit;

    public class ReconnectTests : IClassFixture<IdleAppServerFixture>
    {
        /// <summary>
        /// The text that COMException messages end with after a dropped session.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly IdleAppServerFixture fixture;

        public ReconnectTests(IdleAppServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void WaitPastIdleLimit()
        {
            // Sleeps 1500 ms. The extra 500 ms makes sure that AppService's check of now minus the
            // last call against the one-second limit is true on the next call.
            Thread.Sleep(IdleAppServerFixture.IdleMilliseconds + 500);
        }

        [Fact]
        public void EjecutarSQLReconnectsAndReplaysTheLogin()
        {
            KRlTrinv server = this.fixture.Connect();
            int logins = this.fixture.Host.Logins;
            WaitPastIdleLimit();
            object dataOut; string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1", 2 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 2 }, dataOut);
            // One more login on the host shows that the earlier login was replayed before the
            // statement ran.
            Assert.Equal(logins + 1, this.fixture.Host.Logins);
        }

        [Fact]
        public void GenericOnADroppedSessionReportsInactivity()
        {
            KRlTrinv server = this.fixture.Connect();
            int logins = this.fixture.Host.Logins;
            WaitPastIdleLimit();
            object dataOut;
            COMException ex = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.EndsWith(Inactivity, ex.Message);
            // The unchanged login count shows that Generic did not reconnect and log in again.
            Assert.Equal(logins, this.fixture.Host.Logins);
        }

        [Fact]
        public void ProgramLoginOnADroppedSessionReturnsZero()
        {
            KRlTrinv server = this.fixture.Connect();
            WaitPastIdleLimit();
            object dataOut; string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // dataOut is expected to be the integer 0, not an array.
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void ARefusedReplayedLoginRaisesTheServersError()
        {
            // Logs in with an empty user, which AppService refuses. After the idle wait, the
            // replay of that same login is expected to raise exactly the server's error text.
            KRlTrinv server = this.fixture.Connect("");
            WaitPastIdleLimit();
            object dataOut; string error;
            COMException ex = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("Usuario no válido", ex.Message);
        }
    }
}
