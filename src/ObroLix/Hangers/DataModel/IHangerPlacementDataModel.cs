namespace ObroLix.Hangers.DataModel
{
    /// <summary> The hanger placement the rule selection dialog answers: whether to place, and saving its rules. </summary>
    public interface IHangerPlacementDataModel
    {
        bool PlaceHangers { get; set; }

        void SerializeRulesToSettings();
    }
}
