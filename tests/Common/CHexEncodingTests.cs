/*
 * Checks that CHexEncoding writes bytes as upper-case hex and reads hex of either case back into
 * the same bytes.
 */
using IXRIRIO.Common;
using Xunit;

namespace IXRIRIO.Tests.Common
{
    public class CHexEncodingTests
    {
        [Fact]
        public void bytesRoundTripThroughUpperCaseHex()
        {
            Assert.Equal("00AB7F", CHexEncoding.getString(new byte[] { 0x00, 0xAB, 0x7F }));
            Assert.Equal(new byte[] { 0x00, 0xAB, 0x7F }, CHexEncoding.getBytes("00ab7F"));
        }
    }
}
