namespace BradeLia_PipeEntities.Entities.Data
{
    /// <summary> A batch of data sent to the desktop app on a pipe of its own. </summary>
    public class BatchDataMessage
    {
    }
}
