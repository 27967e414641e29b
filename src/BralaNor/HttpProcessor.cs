/*
 * Serves one connection. process reads the request line and headers byte by byte, then passes a
 * GET or POST to the HttpServer's handlers and flushes what they wrote. Input and output wrap the
 * same network stream in separate buffers. Any error, including a client that closes early, is
 * only logged. The socket is closed on every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace BralaNor
{
    /// <summary>
    /// Reads one request from a client of HttpServer and hands it to the server's handlers, which
    /// write the whole answer to outputStream.
    /// </summary>
    public class HttpProcessor
    {
        private TcpClient mSocket;
        private HttpServer mServer;
        private Stream mInputStream;
        private Dictionary<string, string> mHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public StreamWriter outputStream;
        public string http_method;
        public string http_url;

        public HttpProcessor(TcpClient socket, HttpServer server)
        {
            mSocket = socket;
            mServer = server;
        }

        //处理一个请求
        public void process()
        {
            try
            {
                mInputStream = new BufferedStream(mSocket.GetStream());
                outputStream = new StreamWriter(new BufferedStream(mSocket.GetStream()));
                string[] request = ReadLine().Split(' ');
                http_method = request[0].ToUpperInvariant();
                // A request line with no space makes request[1] throw, and the catch logs it.
                http_url = request[1];
                for (string line = ReadLine(); line.Length > 0; line = ReadLine())
                {
                    int colon = line.IndexOf(':');
                    // A header line with no colon gives IndexOf -1, so Substring throws and ends
                    // the request. A repeated header keeps its last value.
                    mHeaders[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                if (http_method == "GET")
                {
                    mServer.handleGETRequest(this);
                }
                else if (http_method == "POST")
                {
                    string length;
                    // Without Content-Length the body is empty; a value that isn't a number throws
                    // from int.Parse.
                    byte[] body = new byte[mHeaders.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                    // Read may return fewer bytes than asked for, so the loop keeps reading until
                    // the length is met. If the client stops sending first, the unread tail stays
                    // zero.
                    for (int read = 0; read < body.Length;)
                    {
                        int count = mInputStream.Read(body, read, body.Length - read);
                        if (count == 0)
                        {
                            break;
                        }
                        read += count;
                    }
                    mServer.handlePOSTRequest(this, new StreamReader(new MemoryStream(body)));
                }
                // StreamWriter.Flush also flushes the BufferedStream; without it the answer could
                // stay buffered when the socket closes. Methods other than GET and POST get no
                // handler and send nothing.
                outputStream.Flush();
            }
            catch (Exception e)
            {
                LogUtil.LogError("HttpProcessor: " + e.Message);
            }
            mSocket.Close();
        }

        private string ReadLine()
        {
            StringBuilder line = new StringBuilder();
            // Each byte becomes the char of the same code, so multi-byte UTF-8 arrives split into
            // separate chars. Every '\r' is dropped, and end of stream before '\n' throws.
            for (int c = mInputStream.ReadByte(); c != '\n'; c = mInputStream.ReadByte())
            {
                if (c < 0)
                {
                    throw new IOException("connection closed");
                }
                if (c != '\r')
                {
                    line.Append((char)c);
                }
            }
            return line.ToString();
        }
    }
}
