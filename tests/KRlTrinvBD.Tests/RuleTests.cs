namespace KRlTrinvBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    public class RuleTests
    {
        [Fact]
        public void OtherErrorsCarryTheExceptionTypeName()
        {
            // Before Set_Appserver the channel is null.
            KRlTrinv server = new KRlTrinv();
            string name = typeof(NullReferenceException).FullName;
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            Assert.StartsWith(name + "Object reference", ex.Message);
            ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.StartsWith(name + "  Object reference", ex.Message);
        }
    }
}
