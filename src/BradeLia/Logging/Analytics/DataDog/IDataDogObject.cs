namespace BradeLia.Logging.Analytics.DataDog
{
    /// <summary> An object sent to the log service as a JSON object of its members. </summary>
    public interface IDataDogObject
    {
    }
}
