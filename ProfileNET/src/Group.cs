namespace Profile.NET
{
	/// <summary>
	/// A user group offered by the groups server: its id and name.
	/// </summary>
    public class Group
    {
		public string id;
		public string Name;
    }
}
