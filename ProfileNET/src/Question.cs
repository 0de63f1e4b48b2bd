namespace Profile.NET
{
	/// <summary>
	/// A question of the survey: its id, the id of the question that follows the chosen answer
	/// (-2 at the end) and the id of that answer.
	/// </summary>
    public class Question
    {
		public int id;
		public int next;
		public int answer;
    }
}
