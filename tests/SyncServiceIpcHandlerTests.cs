/*
 * Checks that when no sync service is listening, Connect throws and the handler reports
 * disconnected through both IsConnected and VerifyConnection.
 */
using System;
using Xunit;

namespace WeldaNix.Tests
{
    public class SyncServiceIpcHandlerTests
    {
        [Fact]
        public void Connect_WithNoService_ThrowsAndLeavesItDisconnected()
        {
            var handler = new SyncServiceIpcHandler();

            Assert.ThrowsAny<Exception>(() => handler.Connect());
            Assert.False(handler.IsConnected);
            Assert.False(handler.VerifyConnection());
        }
    }
}
