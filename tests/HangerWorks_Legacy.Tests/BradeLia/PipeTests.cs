/*
 * The test makes two round trips over named pipes. First, InitialMessage.Serialize writes its XML
 * to a server the test hosts under a unique pipe name. That text is read up to the closing root
 * tag and deserialized for comparison. Second, PipeHelper.Deserialize, given no pipe name,
 * connects to the pipe named after ResponseMessage, where the test serves one serialized response.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using BradeLia_PipeEntities.Entities;
using ValleDex;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class PipeTests
    {
        /// <summary> Reads what a client writes up to the end of its XML document (the client may not close the pipe here). </summary>
        private static string readDocument(Stream pipe, string rootName)
        {
            var text = new StringBuilder();
            var buffer = new byte[4096];
            // Reading to the end of the stream would block while the client keeps the pipe open.
            // The loop stops once the closing tag has arrived, or when a read returns 0 because
            // the client closed the pipe.
            while (!text.ToString().Contains("</" + rootName + ">"))
            {
                int count = pipe.Read(buffer, 0, buffer.Length);
                if (count == 0) break;
                text.Append(Encoding.UTF8.GetString(buffer, 0, count));
            }
            return text.ToString().TrimStart('\uFEFF');
        }

        [Fact]
        public void HandshakeGoesToTheServerAndItsAnswerComesBack()
        {
            // The GUID keeps this pipe name from colliding with any other pipe on the machine.
            string mainPipe = "hwl-main-" + Guid.NewGuid().ToString("N");
            var sent = new InitialMessage("http://127.0.0.1:1/", "Spool", 3);
            using (var server = new NamedPipeServerStream(mainPipe, PipeDirection.InOut))
            {
                // The server waits for its client on a worker task, because Serialize on the test
                // thread is the client that connects and writes.
                Task<string> received = Task.Run(() =>
                {
                    server.WaitForConnection();
                    return readDocument(server, nameof(InitialMessage));
                });
                sent.Serialize(mainPipe);
                Assert.True(received.Wait(TimeSpan.FromSeconds(20)));
                var message = (InitialMessage)new XmlSerializer(typeof(InitialMessage)).Deserialize(new StringReader(received.Result));
                Assert.Equal("Spool", message.EntityType);
                Assert.Equal(3, message.EntitiesCount);
                // PipeName is not passed to the constructor, so the test only checks that the sent
                // value survives the trip.
                Assert.Equal(sent.PipeName, message.PipeName);
            }

            // the answer is read from the pipe named after its type unless another is given
            var server2 = new NamedPipeServerStream(nameof(ResponseMessage) + "Pipe", PipeDirection.InOut);
            // Disposing the server after writing closes the pipe, which ends the stream the
            // reading side consumes.
            Task answer = Task.Run(() =>
            {
                server2.WaitForConnection();
                new XmlSerializer(typeof(ResponseMessage)).Serialize(server2, new ResponseMessage { SuccessedMessages = 2, FailedMessages = 1, TimeSpent = 83250 });
                server2.Dispose();
            });
            // Deserialize runs on a task so that the 20-second wait can bound it if no server ever
            // answers.
            Task<ResponseMessage> response = Task.Run(() => PipeHelper.Deserialize<ResponseMessage>());
            Assert.True(response.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(2, response.Result.SuccessedMessages);
            Assert.Equal(1, response.Result.FailedMessages);
        }
    }
}
