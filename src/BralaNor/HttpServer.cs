/*
 * Accepts TCP connections on a port and starts a new thread per client that runs an HttpProcessor
 * given this server; subclasses supply the GET and POST handlers, which take that processor.
 * listen blocks the calling thread while the loop runs.
 */
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace BralaNor
{
    public abstract class HttpServer
    {
        protected int port;//服务端口
        TcpListener listener;//TCP监听者，负责处理实际的TCP连接
        bool is_active = true;//是否处于激活

        public HttpServer(int port)
        {
            this.port = port;
        }

        //HTTP请求监听
        public void listen()
        {
            listener = new TcpListener(port);//初始化TCP监听器(特定端口）
            listener.Start();
            while (is_active)
            {
                // Blocks until a client connects.
                TcpClient client = listener.AcceptTcpClient();//等待并返回一个TCP Client(BIO Blocking IO)
                HttpProcessor processor = new HttpProcessor(client, this);
                Thread thread = new Thread(new ThreadStart(processor.process));
                thread.Start();

                Thread.Sleep(1);//防止多个监听进程
            }
        }

        //GET请求回调
        public abstract void handleGETRequest(HttpProcessor p);

        //POST请求回调
        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }
}
