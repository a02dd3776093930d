namespace AgentInterface
{
	using System;

	/// <summary>
	/// The flags a channel is opened with.
	/// </summary>
	[Flags]
	public enum EChannelFlags
	{
		None = 0,
		Read = 1,
		Write = 2,
	};

	/// <summary>
	/// Values shared by the Agent and its clients.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// The handle of a channel that isn't open.
		/// </summary>
		public const int INVALID = -1;
	};

	/// <summary>
	/// A job's identity.
	/// </summary>
	public class AgentGuid
	{
		private Guid Private_Value;

		public Guid Value
		{
			get { return Private_Value; }
		}

		public AgentGuid(Guid NewValue)
		{
			Private_Value = NewValue;
		}
	};
}
