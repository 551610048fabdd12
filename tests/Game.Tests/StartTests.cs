using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void TheStartShowsTheSceneAndQuits()
	{
		Scenes.Boot("Success");
		StringWriter output = new StringWriter();

		Assert.True(Commands.Run("show", output));
		Assert.False(Commands.Run("quit", output));

		Assert.Contains("-- Success", output.ToString());
		Assert.Contains("button BackButton [NORMAL]", output.ToString());
	}
}
