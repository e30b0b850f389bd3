/*
 * Keeps at most one WebSocket to the realtime address and sends the session token as a request
 * header during the handshake.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using PsrApi.Internals.ServiceClients;

namespace PsrApi.Internals
{
    /// <summary>
    /// The WebSocket on which the server pushes changes during a session.
    /// </summary>
    internal class PsrRealtime
    {
        private readonly Uri _address;
        private ClientWebSocket _socket;

        public PsrRealtime(Uri serverAddress)
        {
            _address = new UriBuilder(serverAddress) { Scheme = serverAddress.Scheme == "https" ? "wss" : "ws" }.Uri;
        }

        public bool IsConnected => _socket?.State == WebSocketState.Open;

        public async Task Connect(IAuthenticationToken token)
        {
            // Any earlier socket is disposed first, so calling Connect again replaces the
            // connection.
            CloseConnection();
            _socket = new ClientWebSocket();
            _socket.Options.SetRequestHeader(token.HeaderKey(), token.Serialize());
            await _socket.ConnectAsync(_address, CancellationToken.None);
        }

        public void CloseConnection()
        {
            // Disposes without a close handshake; nulling the field makes IsConnected false.
            _socket?.Dispose();
            _socket = null;
        }
    }
}
