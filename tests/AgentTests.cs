/*
 * Checks that a JobChannel starts with the INVALID handle, takes the value SetHandle gives, and
 * keeps the same AgentGuid object it was made with.
 */
using System;
using Agent;
using AgentInterface;
using Xunit;

public class AgentTests
{
	[Fact]
	public void JobChannelHandleIsInvalidUntilSetAndKeepsItsJob()
	{
		AgentGuid Job = new AgentGuid(Guid.NewGuid());
		JobChannel Channel = new JobChannel(Job, "Log", "Job/Log", EChannelFlags.Write);

		Assert.Equal(Constants.INVALID, Channel.Handle);
		Channel.SetHandle(7);
		Assert.Equal(7, Channel.Handle);
		Assert.Same(Job, Channel.JobGuid);
	}
}
