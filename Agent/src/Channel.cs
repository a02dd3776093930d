/*
 * Holds the data describing a named channel (its short and full names, flags and a handle), with
 * JobChannel adding the GUID of the job the channel belongs to.
 */
namespace Agent
{
	using System;
	using System.Timers;
	using AgentInterface;

	public class Channel
	{
		private string Private_Name = "";
		private AgentInterface.EChannelFlags Private_Flags;
		/// <summary>
		/// A new channel has no handle: it stays at the INVALID constant until SetHandle or the
		/// Handle setter stores one.
		/// </summary>
		private int Private_Handle = AgentInterface.Constants.INVALID;
		private string Private_FullName = "";

		public string Name
		{
			get { return Private_Name; }
			set { Private_Name = value; }
		}
		public AgentInterface.EChannelFlags Flags
		{
			get { return Private_Flags; }
			set { Private_Flags = value; }
		}
		public int Handle
		{
			get { return Private_Handle; }
			set { Private_Handle = value; }
		}
		public string FullName
		{
			get { return Private_FullName; }
			set { Private_FullName = value; }
		}

		public Channel(string ChannelName, string FullChannelName, AgentInterface.EChannelFlags ChannelFlags)
		{
			Name = ChannelName;
			Flags = ChannelFlags;
			FullName = FullChannelName;
		}
		public void SetHandle(int NewHandle)
		{
			Handle = NewHandle;
		}
	};

	public class JobChannel : Channel
	{
		private AgentInterface.AgentGuid Private_JobGuid;
		public AgentInterface.AgentGuid JobGuid
		{
			get { return Private_JobGuid; }
			set { Private_JobGuid = value; }
		}
		/// <summary>
		/// The base constructor sets the names and flags first, then the job GUID is stored; the
		/// handle is left at INVALID.
		/// </summary>
		public JobChannel(AgentInterface.AgentGuid NewJobGuid, string ChannelName, string FullChannelName, AgentInterface.EChannelFlags ChannelFlags)
			: base(ChannelName, FullChannelName, ChannelFlags)
		{
			JobGuid = NewJobGuid;
		}

	};
}
