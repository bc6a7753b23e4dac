/*
 * Runs a TcpHost and TcpUser over loopback in one process, with Pump calling Update on both until
 * a condition holds. Payloads are SavingStream bytes that the on_data_get handlers cast back to
 * strings through ReadingStream. The tests cover exchange both ways, a 4 MiB message, idle
 * connections kept by pings, a size limit, and users leaving.
 */
using PriraVio.IO;
using PriraVio.Utility;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace PriraVio.Tests
{
    public class TcpTests
    {
        static int FreePort()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped so the host can bind
            // it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static byte[] Message(string text)
        {
            SavingStream stream = new SavingStream();
            stream += text;
            return stream.ToArray();
        }

        /// <summary>Updates both sides until done, for 5 seconds at most</summary>
        static void Pump(TcpHost host, TcpUser user, Func<bool> done)
        {
            // 500 rounds with 10 ms sleeps cap the wait near 5 seconds, and the final assert fails
            // if done never held. A null user updates the host alone.
            for (int i = 0; i < 500 && !done(); i++)
            {
                host.Update();
                user?.Update();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Fact]
        public void HostAndUserExchangeMessages()
        {
            int port = FreePort();
            using TcpHost host = new TcpHost(IPAddress.Loopback, port);
            using TcpUser user = new TcpUser(IPAddress.Loopback, port);
            string at_host = null, at_user = null;
            TcpConnection connection = null;
            host.on_new_connection += added => connection = added;
            host.on_data_get += stream => at_host = (string)stream;
            user.on_data_get += stream => at_user = (string)stream;
            // The user sends only after on_connected, so the first Pump covers both connecting and
            // delivery.
            user.on_connected += () => user.Send(Message("to host"));
            Pump(host, user, () => at_host != null);
            host.Send(Message("to user"));
            Pump(host, user, () => at_user != null);
            Assert.Equal("to host", at_host);
            Assert.Equal("to user", at_user);
            Assert.NotNull(connection);

            // A large message waits on the host's socket, then is read on a thread with a small stack
            string large = new string('x', 4 << 20);
            user.Send(Message(large));
            for (int i = 0; i < 50; i++)
            {
                user.Update();
                Thread.Sleep(10);
            }
            // 256 * 1024 bytes is this thread's maximum stack size. The equality waits for the
            // whole 4 MiB string to arrive as one message.
            Thread updates = new Thread(() => Pump(host, user, () => at_host == large), 256 * 1024);
            updates.Start();
            updates.Join();
        }

        [Fact]
        public void PingsKeepTheConnectionWithoutMessages()
        {
            int port = FreePort();
            using TcpHost host = new TcpHost(IPAddress.Loopback, port);
            using TcpUser user = new TcpUser(IPAddress.Loopback, port);
            int messages = 0;
            host.on_data_get += stream => messages++;
            user.on_data_get += stream => messages++;
            // 2.5 seconds without Send: messages must stay 0, so pings never reach on_data_get,
            // and the host still counts one user.
            DateTime end = DateTime.Now.AddSeconds(2.5);
            Pump(host, user, () => DateTime.Now > end);
            Assert.Equal(0, messages);
            Assert.Equal(1, host.Users);
            Assert.True(user.Connected);
        }

        [Fact]
        public void OversizedMessageAndLeavingUserAreDropped()
        {
            int port = FreePort();
            using TcpHost host = new TcpHost(IPAddress.Loopback, port);
            // Each new connection accepts at most 8 bytes, and the 17-byte text alone is past
            // that.
            host.on_new_connection += added => added.max_data_size = 8;
            using (TcpUser user = new TcpUser(IPAddress.Loopback, port))
            {
                user.on_connected += () => user.Send(Message("longer than eight"));
                // Users first reaches 1 on connect, then 0 once the oversized message arrives.
                Pump(host, user, () => host.Users == 1);
                Pump(host, user, () => host.Users == 0);
            }
            using (TcpUser user = new TcpUser(IPAddress.Loopback, port))
                Pump(host, user, () => host.Users == 1);
            // The second user has left through Dispose, and the host is updated alone until it
            // counts no users.
            Pump(host, null, () => host.Users == 0);
        }

        [Fact]
        public void LocalAddressIsAnAddress()
        {
            Assert.True(IPAddress.TryParse(TcpHost.GetLocalAddress(), out _));
        }
    }
}
