/*
 * Sends and receives XML-serialized objects of one type over a client-side named pipe on the local
 * machine. One XmlSerializer per T is shared by all instances.
 */
using System;
using System.Threading.Tasks;
using System.IO.Pipes;
using System.Xml.Serialization;
using System.Threading;

namespace ValleDex
{
    public class PipeClient<T> where T : class
    {
        private static readonly XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        private readonly NamedPipeClientStream client;

        public PipeClient(string pipeName)
        {
            client = new NamedPipeClientStream(pipeName);
        }

        /// <summary>
        /// Skips connecting when already connected, so a second call does not reconnect.
        /// </summary>
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            if (!client.IsConnected)
                await client.ConnectAsync(cancellationToken);
        }
        public void Connect()
        {
            if (!client.IsConnected)
                client.Connect();
        }

        public T Deserialize()
        {
            return xmlSerializer.Deserialize(client) as T;
        }
        public void Serialize(object obj)
        {
            xmlSerializer.Serialize(client, obj);
            // Blocks until the server has read everything written, so the caller knows the object
            // left the pipe.
            client.WaitForPipeDrain();
        }
        public void Serialize(params object[] objects)
        {
            // An empty array returns without writing. Null entries are skipped, and the drain wait
            // happens once, after all objects are written.
            if (objects.Length == 0)
                return;

            foreach (var obj in objects)
                if (obj != null)
                    xmlSerializer.Serialize(client, obj);

            client.WaitForPipeDrain();
        }

        public void Close()
        {
            client.Close();
        }
    }
}
