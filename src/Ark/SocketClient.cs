/*
 * Wraps one client connection, TCP or WebSocket. The connect and the read loop run on a
 * thread-pool task, while a coroutine drains a concurrent queue of callbacks each frame, so
 * onOpen, onMsg and onClose run on the frame loop in the order they were queued. Run connects with
 * a timeout, queues onOpen, and reads until the peer closes or an error or cancel occurs; it then
 * shuts down and queues onClose, and seeing onClose ends the pump. SendMessage writes
 * synchronously under a lock from the calling thread. closeSocket marks the link as closed, so the
 * resulting end is not logged as a warning.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ark;

namespace Lib
{
	/// <summary>
	/// One text-message connection for ArkSocketClient: plain TCP (each message is a line ending
	/// in '\n') or a WebSocket (one text frame per message; wss when ssl). Reading runs on a
	/// background task; open, message and close callbacks are queued and run on the frame loop.
	/// </summary>
	public class SocketClient
	{
		readonly Action m_onOpen;
		readonly Action<string> m_onMsg;
		readonly Action m_onClose;
		readonly int m_bufferSize;
		readonly ConcurrentQueue<Action> m_events = new ConcurrentQueue<Action>();
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		readonly object m_sendLock = new object();
		TcpClient m_tcp;
		NetworkStream m_stream;
		ClientWebSocket m_ws;
		/// <summary>
		/// Written by the read task and read from other threads, hence volatile.
		/// </summary>
		volatile bool m_bConnected;
		volatile bool m_bClosed;
		bool m_bPumping = true;

		public bool isConnected { get { return m_bConnected && !m_bClosed; } }

		public bool isConnectTimeout { get; private set; }

		public SocketClient(string ip, int port, Action onOpen, Action<string> onMsg, Action onClose, int bufferSize = 1024, bool isWebSocket = false, bool ssl = false, int connectTimeoutMS = 3000, SocketProtocalVersion version = SocketProtocalVersion.ver1, bool noDelay = false)
		{
			m_onOpen = onOpen;
			m_onMsg = onMsg;
			m_onClose = onClose;
			// Buffers are at least 256 bytes, so a bufferSize of 100 becomes 256.
			m_bufferSize = Math.Max(bufferSize, 256);
			ArkUtility.StartAsync(Pump());
			// Run is pushed to a thread-pool task, so the constructor returns without waiting for
			// the connection.
			Task.Run(() => Run(ip, port, isWebSocket, ssl, connectTimeoutMS, noDelay));
		}

		async Task Run(string ip, int port, bool isWebSocket, bool ssl, int connectTimeoutMS, bool noDelay)
		{
			try
			{
				Task connect;
				if (isWebSocket)
				{
					m_ws = new ClientWebSocket();
					connect = m_ws.ConnectAsync(new Uri((ssl ? "wss://" : "ws://") + ip + ":" + port + "/"), m_cancel.Token);
				}
				else
				{
					m_tcp = new TcpClient();
					m_tcp.NoDelay = noDelay;
					connect = m_tcp.ConnectAsync(ip, port);
				}
				// Whichever task finishes first wins. If the delay wins, the connect is left
				// running, the timeout is flagged and the catch below takes over. A timeout of
				// zero or below waits without limit.
				if (await Task.WhenAny(connect, Task.Delay(connectTimeoutMS > 0 ? connectTimeoutMS : Timeout.Infinite)) != connect)
				{
					isConnectTimeout = true;
					throw new TimeoutException("connect " + ip + ":" + port);
				}
				// Awaiting the connect task, which has already finished, rethrows any connect
				// failure into the catch below.
				await connect;
				if (m_tcp != null)
				{
					m_stream = m_tcp.GetStream();
				}
				m_bConnected = true;
				m_events.Enqueue(m_onOpen);
				if (isWebSocket)
				{
					await ReadWebSocket();
				}
				else
				{
					await ReadTcp();
				}
			}
			catch (Exception e)
			{
				// A close asked for through closeSocket cancels the pending read, which then
				// throws; that expected failure is not logged.
				if (!m_bClosed)
				{
					ArkDebug.LogWarning("SocketClient " + ip + ":" + port + ": " + e.Message);
				}
			}
			// Reached after success, failure and timeout alike, so every client queues onClose
			// exactly once.
			Shutdown();
			m_events.Enqueue(m_onClose);
		}

		async Task ReadTcp()
		{
			byte[] buffer = new byte[m_bufferSize];
			StringBuilder pending = new StringBuilder();
			// The decoder keeps its state between reads, so a UTF-8 character split across two
			// reads is held until its remaining bytes arrive.
			Decoder decoder = Encoding.UTF8.GetDecoder();
			char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			while (!m_bClosed)
			{
				int n = await m_stream.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token);
				if (n <= 0)
				{
					return;
				}
				pending.Append(chars, 0, decoder.GetChars(buffer, 0, n, chars, 0));
				string text = pending.ToString();
				int end;
				// Each complete line is delivered without its '\n', and the text after the last
				// '\n' stays pending for the next read. Example: pending "a\nb" delivers "a" and
				// keeps "b".
				while ((end = text.IndexOf('\n')) >= 0)
				{
					Deliver(text.Substring(0, end));
					text = text.Substring(end + 1);
				}
				pending.Clear().Append(text);
			}
		}

		async Task ReadWebSocket()
		{
			byte[] buffer = new byte[m_bufferSize];
			StringBuilder message = new StringBuilder();
			Decoder decoder = Encoding.UTF8.GetDecoder();
			char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			while (!m_bClosed && m_ws.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r = await m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), m_cancel.Token);
				if (r.MessageType == WebSocketMessageType.Close)
				{
					return;
				}
				// The flush flag is true only on the last fragment of a message, so a character
				// split between fragments is still joined.
				message.Append(chars, 0, decoder.GetChars(buffer, 0, r.Count, chars, 0, r.EndOfMessage));
				if (r.EndOfMessage)
				{
					Deliver(message.ToString());
					message.Clear();
				}
			}
		}

		void Deliver(string body)
		{
			// Blank or whitespace-only messages are never queued.
			if (body.Trim().Length > 0)
			{
				m_events.Enqueue(() => m_onMsg(body));
			}
		}

		IEnumerator Pump()
		{
			while (m_bPumping)
			{
				Action evt;
				while (m_events.TryDequeue(out evt))
				{
					// The close callback is recognised by reference. After it is seen, the rest of
					// this frame's queue is still drained, and then the coroutine ends.
					if (evt == m_onClose)
					{
						m_bPumping = false;
					}
					// A callback that throws is logged, and the queue keeps draining.
					try
					{
						if (evt != null)
						{
							evt();
						}
					}
					catch (Exception e)
					{
						ArkDebug.LogError("SocketClient callback: " + e);
					}
				}
				yield return null;
			}
		}

		public void SendMessage(string body)
		{
			if (!isConnected)
			{
				return;
			}
			try
			{
				lock (m_sendLock)
				{
					if (m_ws != null)
					{
						// The WebSocket send is waited on synchronously, so SendMessage blocks the
						// caller until the frame is sent. The lock keeps two callers' sends from
						// overlapping.
						m_ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(body)), WebSocketMessageType.Text, true, m_cancel.Token).GetAwaiter().GetResult();
					}
					else
					{
						byte[] bytes = Encoding.UTF8.GetBytes(body + "\n");
						m_stream.Write(bytes, 0, bytes.Length);
					}
				}
			}
			catch (Exception e)
			{
				ArkDebug.LogWarning("SocketClient send: " + e.Message);
				// A failed send closes the link, which ends the read loop, so onClose follows.
				closeSocket();
			}
		}

		/// <summary>
		/// Closes the link; onClose still follows on the frame loop.
		/// </summary>
		public void closeSocket()
		{
			m_bClosed = true;
			Shutdown();
		}

		void Shutdown()
		{
			m_bConnected = false;
			try
			{
				// Cancelling the token and closing both transports makes a pending read return or
				// throw, which ends Run's read loop. Exceptions raised while closing are ignored.
				m_cancel.Cancel();
				if (m_tcp != null)
				{
					m_tcp.Close();
				}
				if (m_ws != null)
				{
					m_ws.Abort();
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
