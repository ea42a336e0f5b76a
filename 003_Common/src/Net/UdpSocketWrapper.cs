/*
 * Wraps a UDP datagram socket that is created lazily, with the constructor's address family, on
 * first use by any member. Timeouts, connect, send and receive pass straight through to that
 * socket. Close and Dispose both close it.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Common.Net
{
  public class UdpSocketWrapper : IUdpSocketWrapper, IDisposable
  {
    private readonly Lazy<Socket> socket;

    private bool isDisposed;

    public UdpSocketWrapper(AddressFamily addressFamily)
    {
      socket = new Lazy<Socket>(() => new Socket(addressFamily, SocketType.Dgram, ProtocolType.Udp));
    }

    public AddressFamily AddressFamily { get; set; }
    public int ReceiveTimeout
    {
      get { return socket.Value.ReceiveTimeout; }
      set { socket.Value.ReceiveTimeout = value; }
    }

    public int SendTimeout
    {
      get { return socket.Value.SendTimeout; }
      set { socket.Value.SendTimeout = value; }
    }

    public void Connect(IPAddress address, int port)
    {
      socket.Value.Connect(address, port);
    }

    public int Send(byte[] buffer)
    {
      return socket.Value.Send(buffer);
    }

    public int Receive(byte[] buffer)
    {
      return socket.Value.Receive(buffer);
    }

    public void Close()
    {
      socket.Value.Close();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // isDisposed makes repeated Dispose calls no-ops, so only the first one closes the socket.
      if (!isDisposed)
      {
        if (disposing)
        {
          socket.Value.Close();
        }

        isDisposed = true;
      }
    }
  }
}
