/*
 * Frames messages over one socket as a 4-byte length from BitConverter followed by the payload,
 * and reads them back through a polled two-state machine. Each Update call drops finished send
 * tasks, pings after a second without sending, reads a header when Idle or payload bytes when
 * Reading, and closes the socket after five seconds without receiving anything. A zero length is a
 * ping and a negative one closes the connection. Each finished payload is delivered once to
 * on_data_get.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using PriraVio.IO;

namespace PriraVio.Utility
{
	public class TcpConnection
	{
		public enum State
		{
			Idle,
			Reading
		}

		public System.Net.Sockets.Socket Socket { get; private set; }
		public bool Connected { get { return Socket.Connected; } }
		/// <summary>
		/// True once every queued send task has completed and been pruned by Update.
		/// </summary>
		public bool Complete { get { return tasks.Count == 0; } }
		public int max_data_size = int.MaxValue;
		const int ping_expiration_seconds = 5;
		const int ping_seconds = 1;
		const int min_read_size = 1024;

		State state;
		GrowArray<byte> data;
		int data_length;
		DateTime last_ping;
		DateTime last_pinged;
		GrowArray<Task<int>> tasks;

		public TcpConnection(System.Net.Sockets.Socket socket, Action<ReadingStream> on_data_get)
		{
			Socket = socket;
			state = State.Idle;
			this.on_data_get += on_data_get;
			data = new GrowArray<byte>();
			last_ping = DateTime.Now;
			last_pinged = DateTime.Now;
			tasks = new GrowArray<Task<int>>();
		}

		#region // host
		public void Ping()
		{
			Send(new byte[0]);
		}
		public void Send(byte[] data)
		{
			if (!Socket.Connected)
				return;
			tasks.Add(Socket.SendAsync(new System.ArraySegment<byte>(BitConverter.GetBytes(data.Length)), SocketFlags.None));
			tasks.Add(Socket.SendAsync(new System.ArraySegment<byte>(data), SocketFlags.None));
			last_pinged = DateTime.Now;
		}

		public async Task SendDestroy()
		{
			// Sends length -1, which the receiver's UpdateIdle treats as a reason to close, and
			// waits at most one second.
			await Task.WhenAny(Socket.SendAsync(new System.ArraySegment<byte>(BitConverter.GetBytes(-1)), SocketFlags.None), Task.Delay(1000));
		}
		#endregion

		public void Update()
		{
			if (!Socket.Connected)
				return;
			for(int i = tasks.Count - 1; i >= 0; i--)
			{
				if (tasks[i].IsCompleted)
					tasks.RemoveAt(i);
			}
			if((DateTime.Now - last_pinged).TotalSeconds > ping_seconds)
				Ping();
			switch(state)
			{
				case State.Idle: UpdateIdle(); break;
				case State.Reading: UpdateRead(); break;
			}
			if((DateTime.Now - last_ping).TotalSeconds > ping_expiration_seconds)
			{
				Socket.Close();
			}
		}
		private void UpdateIdle()
		{
			if (Socket.Available < 4)
				return;
			last_ping = DateTime.Now;
			Span<byte> new_data = stackalloc byte[4];
			Socket.Receive(new_data);
			data_length = BitConverter.ToInt32(new_data);
			if (data_length < 0)
			{
				Socket.Close();
				return;
			}
			if (data_length == 0)
				return;
			if (data_length > max_data_size)
			{
				Socket.Close();
				return;
			}
			data.Clear();
			state = State.Reading;
			UpdateRead();
		}
		private void UpdateRead()
		{
			// Waits until the rest of the payload is buffered, or at least 1024 bytes are, so
			// large messages arrive in chunks. For example, 3000 bytes remaining with 1500
			// available reads 1500 and waits for the rest.
			if (Socket.Available < data_length && Socket.Available < min_read_size)
				return;
			last_ping = DateTime.Now;
			int read_length = data_length < Socket.Available ? data_length : Socket.Available;
			data_length -= read_length;
			Span<byte> new_data = new byte[read_length];
			Socket.Receive(new_data);
			data.Add(new_data);
			if (data_length > 0)
				return;
			ReadingStream stream = new ReadingStream(data.ToArray());
			state = State.Idle;
			on_data_get(stream);
		}

		public event Action<ReadingStream> on_data_get;
	}
}
