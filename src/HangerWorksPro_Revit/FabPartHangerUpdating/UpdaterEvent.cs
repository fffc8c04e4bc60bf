namespace HangerWorksPro_Revit.FabPartHangerUpdating
{
	/// <summary>
	/// Values are alralor of two, so events can be combined as flags.
	/// </summary>
	internal enum UpdaterEvent
	{
		None = 0,
		Added = 1,
		Modified = 2,
		Deleted = 4
	}
}
