using System;

namespace BradeLia_PipeEntities.Entities
{
    /// <summary>
    /// The handshake a command sends the desktop app on its main pipe: which service to use, what
    /// kind and how many entities follow, and the pipe they follow on.
    /// </summary>
    public class InitialMessage
    {
        public InitialMessage()
        {
        }

        public InitialMessage(string apiUrl, string entityType, int entitiesCount)
        {
            ApiUrl = apiUrl;
            EntityType = entityType;
            EntitiesCount = entitiesCount;
            PipeName = Guid.NewGuid();
        }

        public string ApiUrl { get; set; }

        public string EntityType { get; set; }

        public int EntitiesCount { get; set; }

        /// <summary> The name of the pipe the entities are sent on. </summary>
        public Guid PipeName { get; set; }
    }

    /// <summary> What the desktop app answers when a transfer is done. </summary>
    public class ResponseMessage
    {
        public int SuccessedMessages { get; set; }

        public int FailedMessages { get; set; }

        /// <summary> Milliseconds. </summary>
        public double TimeSpent { get; set; }
    }
}
