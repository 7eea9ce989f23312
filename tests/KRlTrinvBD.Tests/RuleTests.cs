/*
 * Checks how KRlTrinv turns failures into COMException and how it shapes arguments before sending
 * them. A fault raised by AppService is expected to arrive as its text alone, with no retry. Other
 * exceptions are expected to carry their full type name in front of the message. DBNull and single
 * values are expected to be wrapped into arrays, while a value that cannot be cast fails with
 * InvalidCastException.
 */
namespace KRlTrinvBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    public class RuleTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture fixture;

        public RuleTests(AppServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AServerFaultCarriesItsTextAloneAndIsNotRetried()
        {
            KRlTrinv server = this.fixture.Connect();
            int logins = this.fixture.Host.Logins, recsOut;
            object parameters = "", ownerData = "";
            // No packet is stored under "nadie", so AppService's packet lookup throws a
            // FaultException with this text.
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetRecords("nadie", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Proveedor desconocido: nadie", ex.Message);
            Assert.Equal(logins, this.fixture.Host.Logins);
        }

        [Fact]
        public void OtherErrorsCarryTheExceptionTypeName()
        {
            // Before Set_Appserver the channel is null.
            KRlTrinv server = new KRlTrinv();
            string name = typeof(NullReferenceException).FullName;
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            // With no channel set, the message is expected to be the type name followed directly
            // by the exception's text.
            Assert.StartsWith(name + "Object reference", ex.Message);
            ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            // Here two spaces are expected between the type name and the text.
            Assert.StartsWith(name + "  Object reference", ex.Message);
        }

        [Fact]
        public void InputsAreNormalisedBeforeTheyAreSent()
        {
            KRlTrinv server = this.fixture.Connect();
            int errorCount, recsOut; object ownerData = "";
            // Stores a packet under "clientes" so that the AS_GetRecords below finds the provider.
            server.AS_ApplyUpdates("clientes", new byte[] { 9 }, -1, out errorCount, ref ownerData);
            object parameters = DBNull.Value;
            server.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            // DBNull params are expected to arrive as one empty string, so Describe gives "{''}",
            // and params to come back as "".
            Assert.Equal("clientes{''}", ownerData);
            Assert.Equal("", parameters);

            object dataOut;
            // DBNull for Generic is expected to become the one-element array {""}, whose length is
            // 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal("clientes{''}", server.AS_DataRequest("clientes", DBNull.Value));

            // A plain string where an array is expected is not wrapped, and fails with an
            // InvalidCastException named in the message.
            COMException ex = Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("P1", "", "A", "ana", out dataOut));
            Assert.StartsWith(typeof(InvalidCastException).FullName, ex.Message);
        }
    }
}
