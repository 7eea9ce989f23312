/*
 * Drives each public call of KRlTrinv against the AppServerHost opened by a shared
 * AppServerFixture, and checks that the answers match what AppService computes from the arguments
 * and the session's state. The fixture, with its host's packet map and login counter, is shared by
 * every test in this class, and xUnit runs those tests one after another. Most tests get a
 * logged-in KRlTrinv from Connect, and several assertions depend on the order of calls within one
 * session.
 */
namespace KRlTrinvBD.Tests
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using Xunit;

    public class JobTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture fixture;

        public JobTests(AppServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProgramLoginHandsBackTheServersAnswer()
        {
            KRlTrinv server = new KRlTrinv();
            server.Set_Appserver(this.fixture.Folder, AppServerFixture.Service);
            object dataOut; string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // AppService answers with the user and the incremented login counter, so the counter
            // read right after the login equals the number it returned.
            Assert.Equal(new object[] { "ana", this.fixture.Host.Logins }, dataOut);
            // An empty user makes AppService return 1 with its error text, and both are expected
            // back unchanged rather than raised as an exception.
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario no válido", error);
        }

        [Fact]
        public void AppServerCallsReachTheProviders()
        {
            KRlTrinv server = this.fixture.Connect();
            int errorCount, recsOut; object ownerData = "dueño";
            // AppService returns null and stores the three bytes as the "clientes" packet.
            // KRlTrinv is expected to hand back DBNull.Value, and the next AS_GetRecords reads
            // these bytes.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object parameters = 5;
            // The single value 5 is expected to reach AppService as a one-element array, which
            // Describe renders as "{'5'}" in OwnerData. Params is expected to come back as "".
            Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("clientes{'5'}", ownerData);
            Assert.Equal("", parameters);
            // The provider names arrive as one comma-joined string, so the test splits it before
            // looking for "clientes".
            Assert.Contains("clientes", ((string)server.AS_GetProviderNames()).Split(','));

            ownerData = "x";
            Assert.Equal("clientes{'x'}", server.AS_GetParams("clientes", ref ownerData));
            Assert.Equal("clientes{'a','b'}", server.AS_DataRequest("clientes", new object[] { "a", "b" }));
            // Row "fila", request type 2 and the owner data "x" from the previous call are quoted
            // in order: "{'fila','2','x'}".
            Assert.Equal("clientes{'fila','2','x'}", server.AS_RowRequest("clientes", "fila", 2, ref ownerData));
            parameters = "p";
            // AS_Execute returns nothing, so its result is checked through ownerData.
            server.AS_Execute("clientes", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("clientes{'DELETE','p'}", ownerData);
        }

        [Fact]
        public void InterfaceCallsReturnWhatTheServerComputed()
        {
            KRlTrinv server = this.fixture.Connect();
            object dataOut; string error;
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);

            DateTime before = DateTime.Now;
            DateTime date = server.BuscarFechaServidor();
            // The server reads DateTime.Now in this same process, so a second of slack on each
            // side is enough.
            Assert.InRange(date, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));

            server.ActualizarSalidas("NOM01");
            // The company is session state in AppService and must be set before
            // BuscarPathProgramaArreglo. The path is built as company/type/user/code?params, so
            // "07", "A", "ana", "P1" and "x=1" give "07/A/ana/P1?x=1". ActualizarSalidas only
            // stores the program code, which does not appear in the path.
            server.AsignaEmpresa(new object[] { "07" });
            server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "07/A/ana/P1?x=1", "07/A/ana/P2?x=1" }, dataOut);

            // Only non-empty entries are counted: "r1" and "r2" give 2.
            Assert.Equal(2, server.GenerarRMT(new object[] { "r1", "", "r2" }));

            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT * FROM t WHERE id = :id", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT * FROM t WHERE id = :id", 7 }, dataOut);
            Assert.Equal("", error);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KRlTrinv first = this.fixture.Connect();
            first.Dispose();
            object dataOut;
            // After Dispose, a call is expected to raise a COMException whose message starts with
            // the full name of ObjectDisposedException.
            COMException ex = Assert.Throws<COMException>(() => first.Generic(new object[] { "a" }, out dataOut));
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, ex.Message);
            // A fresh instance still works, which shows that disposing one client leaves the host
            // serving.
            KRlTrinv second = this.fixture.Connect();
            Assert.Equal(1, second.Generic(new object[] { "b" }, out dataOut));
        }

        [Fact]
        public void SetAppserverAgainLeavesOneConnectionOpen()
        {
            int port = new Uri(this.fixture.Folder).Port;
            // Counts established connections whose remote port is the host's port. These are the
            // client ends only, because the host's own ends have that port as their local port.
            Func<int> open = () => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
            int before = open();
            KRlTrinv server = this.fixture.Connect();
            server.Set_Appserver(this.fixture.Folder, AppServerFixture.Service);
            // After two more Set_Appserver calls, exactly one more connection than before may be
            // open, so each call must close the channel it replaces. The last channel has not
            // logged in, and Generic answers anyway.
            server.Set_Appserver(this.fixture.Folder, AppServerFixture.Service);
            object dataOut;
            Assert.Equal(1, server.Generic(new object[] { "a" }, out dataOut));
            Assert.Equal(before + 1, open());
        }
    }
}
